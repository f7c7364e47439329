/// <summary>
/// Magic crit chance. The slot mask swaps Weapon_Phy for Weapon_Mag compared with the physical
/// version.
/// </summary>
public class AttTemplate_Attack_Magic_Double_Percent : EquipmentAttTemplate
{
	public AttTemplate_Attack_Magic_Double_Percent()
	{
		this._weight = 10;
		// Guard_Weapon and Misc appear in both the physical and magic crit masks, so those
		// slots can roll either kind.
		this._supportEquipment = Equipment.EquipmentType.Weapon_Mag | Equipment.EquipmentType.Guard_Weapon | Equipment.EquipmentType.Misc;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_magic_double_percent");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        equipmentAtt._attFullDesc = "魔法暴击率 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Attack_Magic_Double_Percent;
        // The 5..15 range and the score of 10 per point match the physical crit chance template.
        att._value = this.GeneratorValue(equipmentLevel, 5.0f, 15.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 10.0f;
	}
}

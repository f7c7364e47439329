/// <summary>
/// Defines a physical crit damage stat for the same slot mask as the crit-rate template, rolled
/// with 1 and 60 instead of 5 and 15. Generator sets the value, FillEquipmentAtt renders it as a
/// percent, and GetGs scores it.
/// </summary>
public class AttTemplate_Attack_Double_Value : EquipmentAttTemplate
{
	public AttTemplate_Attack_Double_Value()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_phy_double_value");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        equipmentAtt._attFullDesc = "物理暴击伤害 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Attack_Double_Value;
        att._value = this.GeneratorValue(equipmentLevel, 1.0f, 60.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Scored at twice the value, so 40 gives 80, a lower factor than the ten used for crit
		// rate.
		return equipmentAtt._value * 2.0f;
	}
}

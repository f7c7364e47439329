/// <summary>
/// Defines a percentage stat shown as physical crit rate for Weapon_Phy, Misc and Guard_Weapon
/// slots. Generator rolls the value, FillEquipmentAtt builds display text from it, and GetGs scores
/// it, so Fill and GetGs need _value set first.
/// </summary>
public class AttTemplate_Attack_Double_Percent : EquipmentAttTemplate
{
	public AttTemplate_Attack_Double_Percent()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_phy_double_percent");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        // The "#" format prints nothing when the value is 0, unlike "f0" above, which prints "0".
        equipmentAtt._attFullDesc = "物理暴击率 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Attack_Double_Percent;
        att._value = this.GeneratorValue(equipmentLevel, 5.0f, 15.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 10.0f;
	}
}

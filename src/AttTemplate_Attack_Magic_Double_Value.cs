/// <summary>
/// Defines a magic crit damage stat for Weapon_Mag, Guard_Weapon and Misc slots, matching the
/// physical crit damage template except for mask, type and label. Generator rolls the value,
/// FillEquipmentAtt formats it as a percent, and GetGs doubles it.
/// </summary>
public class AttTemplate_Attack_Magic_Double_Value : EquipmentAttTemplate
{
	public AttTemplate_Attack_Magic_Double_Value()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Mag | Equipment.EquipmentType.Guard_Weapon | Equipment.EquipmentType.Misc;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		// Base runs first, so the three fields set below override anything it writes to them.
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_magic_double_value");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        equipmentAtt._attFullDesc = "魔法暴击伤害 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Attack_Magic_Double_Value;
        att._value = this.GeneratorValue(equipmentLevel, 1.0f, 60.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 2.0f;
	}
}

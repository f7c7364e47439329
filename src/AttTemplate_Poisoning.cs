/// <summary>
/// Poison damage on hit for physical weapons, misc and guard weapons. The value is an amount of
/// points, not a percent, and Generator passes 10 and 120 to GeneratorValue.
/// </summary>
public class AttTemplate_Poisoning : EquipmentAttTemplate
{
	public AttTemplate_Poisoning()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_poisoning");
		// No percent sign here, because the value is a damage amount.
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = "击中后3秒内受到毒素伤害 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Poisoning,
			_value = this.GeneratorValue(equipmentLevel, 10f, 120f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Two points per point, so 50 poison damage scores 100.
		return equipmentAtt._value * 2f;
	}
}

/// <summary>
/// Life steal as a percent of attacks, for physical weapons and misc at weight 5. Generator passes
/// 1 and 5 to GeneratorValue.
/// </summary>
public class AttTemplate_Steal_HP : EquipmentAttTemplate
{
	public AttTemplate_Steal_HP()
	{
		this._weight = 5;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_hp_steal");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = "攻击吸收血量 " + equipmentAtt._value.ToString("#") + " %";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Steal_HP,
			_value = this.GeneratorValue(equipmentLevel, 1f, 5f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Twelve points per percent, so a 4% roll scores 48.
		return equipmentAtt._value * 12f;
	}
}

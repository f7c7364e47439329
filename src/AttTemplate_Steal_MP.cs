/// <summary>
/// Mana steal as a percent of attacks, for physical weapons and misc at weight 2. Generator passes
/// 1 and 3 to GeneratorValue, where life steal passes 1 and 5.
/// </summary>
public class AttTemplate_Steal_MP : EquipmentAttTemplate
{
	public AttTemplate_Steal_MP()
	{
		this._weight = 2;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_mana_steal");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = "攻击吸收魔法 " + equipmentAtt._value.ToString("#") + " %";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Steal_MP,
			_value = this.GeneratorValue(equipmentLevel, 1f, 3f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Twelve points per percent, as for life steal: 3% scores 36.
		return equipmentAtt._value * 12f;
	}
}

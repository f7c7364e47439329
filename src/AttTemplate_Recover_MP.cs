/// <summary>
/// Mana restored when a battle ends, for armor and misc items at weight 10. Generator passes 1 and
/// 30 to GeneratorValue, and the value is shown as points.
/// </summary>
public class AttTemplate_Recover_MP : EquipmentAttTemplate
{
	public AttTemplate_Recover_MP()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Armor | Equipment.EquipmentType.Misc;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_mana_recover");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = "战斗结束回复魔法 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Recover_MP,
			_value = this.GeneratorValue(equipmentLevel, 1f, 30f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Two points per point, matching the HP recovery template: a roll of 15 scores 30.
		return equipmentAtt._value * 2f;
	}
}

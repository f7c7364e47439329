/// <summary>
/// Percentage maximum HP bonus for armor and necks. Generator passes 1 and 30 to GeneratorValue. It
/// reuses the flat HP label key but appends a percent sign.
/// </summary>
public class AttTemplate_Hp_Add_Percent : EquipmentAttTemplate
{
	public AttTemplate_Hp_Add_Percent()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Armor | Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_hp_add");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = "血量最大值增加 " + equipmentAtt._value.ToString("#") + " %";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Hp_Add_Percent,
			_value = this.GeneratorValue(equipmentLevel, 1f, 30f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Because of the +4, level 0 still scores value*1.2. For example, 10% at level 16 scores
		// 10*20*30/100 = 60.
		return equipmentAtt._value * (level + 4f) * 30f / 100f;
	}
}

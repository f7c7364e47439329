/// <summary>
/// Percentage maximum mana bonus for armor and necks. Generator passes 1 and 30 to GeneratorValue.
/// It is labeled with the same key as the flat mana bonus, plus a percent sign.
/// </summary>
public class AttTemplate_Mp_Add_Percent : EquipmentAttTemplate
{
	public AttTemplate_Mp_Add_Percent()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Armor | Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_mana_add");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = "魔法最大值增加 " + equipmentAtt._value.ToString("#") + " %";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Mp_Add_Percent,
			_value = this.GeneratorValue(equipmentLevel, 1f, 30f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Uses the same formula as the HP percent: 5% at level 6 scores 5*10*30/100 = 15.
		return equipmentAtt._value * (level + 4f) * 30f / 100f;
	}
}

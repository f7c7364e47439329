/// <summary>
/// Flat maximum HP bonus for every equipment type at weight 10. Generator passes 1 and 120 to
/// GeneratorValue, and FillEquipmentAtt writes localized short text and a fixed full line.
/// </summary>
public class AttTemplate_Hp_Add : EquipmentAttTemplate
{
	public AttTemplate_Hp_Add()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.All;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_hp_add");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = "血量最大值增加 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Hp_Add,
			_value = this.GeneratorValue(equipmentLevel, 1f, 120f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// One point per HP, half the rate the flat attack and defense templates use.
		return equipmentAtt._value * 1f;
	}
}

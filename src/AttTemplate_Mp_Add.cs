/// <summary>
/// Flat maximum mana bonus for every equipment type, mirroring the flat HP template. Generator
/// passes 1 and 120 to GeneratorValue, and GetGs scores one point per point.
/// </summary>
public class AttTemplate_Mp_Add : EquipmentAttTemplate
{
	public AttTemplate_Mp_Add()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.All;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_mana_add");
		// Both f0 and # round the value to a whole number for display.
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = "魔法最大值增加 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Mp_Add,
			_value = this.GeneratorValue(equipmentLevel, 1f, 120f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 1f;
	}
}

/// <summary>
/// Chance effect for shields and guard weapons at weight 0. Generator passes 5 and 10 to
/// GeneratorValue. The full text places the value between the localized attack prefix and the
/// attr_stone_end text.
/// </summary>
public class AttTemplate_Stone : EquipmentAttTemplate
{
	public AttTemplate_Stone()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Shield | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_stone");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = Localization.Get("attr_attack_pre") + equipmentAtt._value.ToString("#") + Localization.Get("attr_stone_end");
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Stone,
			_value = this.GeneratorValue(equipmentLevel, 5f, 10f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Twelve points per percent: a 7% roll scores 84.
		return equipmentAtt._value * 12f;
	}
}

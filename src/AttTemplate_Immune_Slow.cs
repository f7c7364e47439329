/// <summary>
/// Grants slow immunity on armor and misc items, with weight 1 and _minLevel 30. Generator stores a
/// fixed 1 that displays as a localized yes, and GetGs returns a constant 200.
/// </summary>
public class AttTemplate_Immune_Slow : EquipmentAttTemplate
{
	public AttTemplate_Immune_Slow()
	{
		this._weight = 1;
		this._supportEquipment = Equipment.EquipmentType.Armor | Equipment.EquipmentType.Misc;
		this._minLevel = 30;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_immune_slow");
		equipmentAtt._attExt = Localization.Get("common_YES");
		equipmentAtt._attFullDesc = "免疫减速";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Immune_Slow,
			_value = 1f
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return 200f;
	}
}

/// <summary>
/// Grants poison immunity on armor and misc items, with weight 1 and _minLevel 30. The value is
/// always 1 and shows as a localized yes. GetGs returns 300, the highest of the immunity templates.
/// </summary>
public class AttTemplate_Immune_Poisoning : EquipmentAttTemplate
{
	public AttTemplate_Immune_Poisoning()
	{
		this._weight = 1;
		this._supportEquipment = Equipment.EquipmentType.Armor | Equipment.EquipmentType.Misc;
		this._minLevel = 30;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_immune_poisoning");
		equipmentAtt._attExt = Localization.Get("common_YES");
		equipmentAtt._attFullDesc = "免疫中毒";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Immune_Poisoning,
			_value = 1f
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return 300f;
	}
}

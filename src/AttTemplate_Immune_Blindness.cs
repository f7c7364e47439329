/// <summary>
/// Grants blindness immunity on armor and misc items, with weight 1 and _minLevel 30. The stored
/// value is a fixed 1 whatever the level, so the tooltip shows a localized yes and GetGs returns a
/// flat 100.
/// </summary>
public class AttTemplate_Immune_Blindness : EquipmentAttTemplate
{
	public AttTemplate_Immune_Blindness()
	{
		this._weight = 1;
		this._supportEquipment = Equipment.EquipmentType.Armor | Equipment.EquipmentType.Misc;
		this._minLevel = 30;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_immune_blindness");
		equipmentAtt._attExt = Localization.Get("common_YES");
		equipmentAtt._attFullDesc = "免疫致盲";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Immune_Blindness,
			_value = 1f
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return 100f;
	}
}

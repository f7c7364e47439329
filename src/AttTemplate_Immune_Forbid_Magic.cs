/// <summary>
/// Grants immunity to magic sealing on armor and misc items, with weight 1 and _minLevel 30.
/// Generator stores 1 regardless of level, the short text is a localized yes, and GetGs returns a
/// constant 100.
/// </summary>
public class AttTemplate_Immune_Forbid_Magic : EquipmentAttTemplate
{
	public AttTemplate_Immune_Forbid_Magic()
	{
		this._weight = 1;
		this._supportEquipment = Equipment.EquipmentType.Armor | Equipment.EquipmentType.Misc;
		this._minLevel = 30;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_immune_forbid_magic");
		equipmentAtt._attExt = Localization.Get("common_YES");
		equipmentAtt._attFullDesc = "免疫封魔";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Immune_Forbid_Magic,
			_value = 1f
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return 100f;
	}
}

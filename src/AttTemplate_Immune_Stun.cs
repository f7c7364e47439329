/// <summary>
/// Grants stun immunity on armor and misc items, with weight 1 and _minLevel 30. Its value is a
/// fixed 1 shown as a localized yes, and it scores a flat 200 like slow immunity.
/// </summary>
public class AttTemplate_Immune_Stun : EquipmentAttTemplate
{
	public AttTemplate_Immune_Stun()
	{
		this._weight = 1;
		this._supportEquipment = Equipment.EquipmentType.Armor | Equipment.EquipmentType.Misc;
		this._minLevel = 30;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_immune_stun");
		equipmentAtt._attExt = Localization.Get("common_YES");
		equipmentAtt._attFullDesc = "免疫眩晕";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Immune_Stun,
			_value = 1f
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return 200f;
	}
}

/// <summary>
/// Flat physical defense bonus for armor only, at weight 10. Generator passes 1 and 120 to
/// GeneratorValue where the attack bonus passes 60, and FillEquipmentAtt writes localized and fixed
/// tooltip text.
/// </summary>
public class AttTemplate_Def_Add : EquipmentAttTemplate
{
	public AttTemplate_Def_Add()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Armor;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_phy_def_add");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = "物理防御增加 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Def_Add,
			_value = this.GeneratorValue(equipmentLevel, 1f, 120f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Two points per point, so a roll of 50 scores 100.
		return equipmentAtt._value * 2f;
	}
}

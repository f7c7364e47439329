/// <summary>
/// Defines a poison damage reduction percentage for Head, Body and Armor, with weight 5. Generator
/// rolls it with 1 and 20, FillEquipmentAtt formats a localized name and rounded percent, and GetGs
/// scores it.
/// </summary>
public class AttTemplate_Reduce_Poisoning : EquipmentAttTemplate
{
	public AttTemplate_Reduce_Poisoning()
	{
		this._weight = 5;
		this._supportEquipment = Equipment.EquipmentType.Head | Equipment.EquipmentType.Body | Equipment.EquipmentType.Armor;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_poisoning_reduce");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        equipmentAtt._attFullDesc = "毒素伤害减免 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Reduce_Poisoning;
        att._value = this.GeneratorValue(equipmentLevel, 1.0f, 20.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Three per point, well below the twenty used by the other reduction stats, so a roll of
		// 10 scores 30.
		return equipmentAtt._value * 3.0f;
	}
}

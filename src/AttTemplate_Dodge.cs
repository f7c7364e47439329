/// <summary>
/// Dodge chance. It has the broadest defensive slot mask, covering Head, Body, Armor and Shield.
/// </summary>
public class AttTemplate_Dodge : EquipmentAttTemplate
{
	public AttTemplate_Dodge()
	{
		// Weight 10 matches the crit and hit-rate templates and is twice that of the reduction and
		// speed templates.
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Head | Equipment.EquipmentType.Body | Equipment.EquipmentType.Armor | Equipment.EquipmentType.Shield;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_dodge");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        // Hard-coded label text, unlike _attDesc, which comes from Localization.Get.
        equipmentAtt._attFullDesc = "躲闪率增加 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Dodge;
        // Rolled with 5, 10 and true; star and equipmentType go unused here.
        att._value = this.GeneratorValue(equipmentLevel, 5.0f, 10.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// A roll of 8 scores 80, the same ten-per-point factor as block and hit rate.
		return equipmentAtt._value * 10.0f;
	}
}

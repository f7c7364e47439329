/// <summary>
/// Defines a block-rate percentage stat that only Shield slots accept. Generator rolls it from
/// equipmentLevel, FillEquipmentAtt writes the localized name, a rounded percent and a
/// fixed-language label, and GetGs scores ten per point.
/// </summary>
public class AttTemplate_Block : EquipmentAttTemplate
{
	public AttTemplate_Block()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Shield;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_block");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        equipmentAtt._attFullDesc = "格挡率 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Block;
        att._value = this.GeneratorValue(equipmentLevel, 10.0f, 20.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// A roll of 15 scores 150, the same factor as dodge and hit rate.
		return equipmentAtt._value * 10.0f;
	}
}

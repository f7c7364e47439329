/// <summary>
/// Defines a magic damage reduction percentage for Head, Body and Armor, with weight 5. Generator
/// rolls it with 1 and 8, FillEquipmentAtt formats it as a percent, and GetGs scores twenty per
/// point.
/// </summary>
public class AttTemplate_Reduce_Magic : EquipmentAttTemplate
{
	public AttTemplate_Reduce_Magic()
	{
		this._weight = 5;
		this._supportEquipment = Equipment.EquipmentType.Head | Equipment.EquipmentType.Body | Equipment.EquipmentType.Armor;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_magic_reduce");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        equipmentAtt._attFullDesc = "魔法伤害减免 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Reduce_Magic;
        att._value = this.GeneratorValue(equipmentLevel, 1.0f, 8.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// A roll of 6 scores 120; the physical reduction and speed templates share this factor.
		return equipmentAtt._value * 20.0f;
	}
}

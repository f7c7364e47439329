/// <summary>
/// Physical damage reduction for Head, Body and Armor. Its weight of 5 makes it less common than
/// weight-10 stats.
/// </summary>
public class AttTemplate_Reduce_Phy : EquipmentAttTemplate
{
	public AttTemplate_Reduce_Phy()
	{
		this._weight = 5;
		// Same mask as the magic and poison reduction templates.
		this._supportEquipment = Equipment.EquipmentType.Head | Equipment.EquipmentType.Body | Equipment.EquipmentType.Armor;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_phy_reduce");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        // Rounds to a whole number; a value of 0 prints as an empty number with "#".
        equipmentAtt._attFullDesc = "物理伤害减免 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Reduce_Phy;
        // Rolled with 1 and 5, lower than the 1 and 8 used for magic reduction; star and
        // equipmentType are not read.
        att._value = this.GeneratorValue(equipmentLevel, 1.0f, 5.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Twenty per point, so a roll of 4 scores 80.
		return equipmentAtt._value * 20.0f;
	}
}

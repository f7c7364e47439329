/// <summary>
/// Defines a flat attack and cast speed stat for Shield and Foot slots, shown as points rather than
/// a percent. Generator rolls it with 1 and 10, FillEquipmentAtt formats it, and GetGs scores it.
/// </summary>
public class AttTemplate_Speed : EquipmentAttTemplate
{
	public AttTemplate_Speed()
	{
		this._weight = 5;
		this._supportEquipment = Equipment.EquipmentType.Shield | Equipment.EquipmentType.Foot;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_speed");
        equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
        equipmentAtt._attFullDesc = "攻击/施法速度增加 " + equipmentAtt._value.ToString("#") + " 点";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Speed;
        att._value = this.GeneratorValue(equipmentLevel, 1.0f, 10.0f, true);
        return att;
    }
    public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Twenty per point, so a roll of 7 scores 140.
		return equipmentAtt._value * 20.0f;
	}
}

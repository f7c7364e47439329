/// <summary>
/// Hit rate for boots and rings. It is the only stat here that targets the Ring slot.
/// </summary>
public class AttTemplate_Attack_Rate : EquipmentAttTemplate
{
	public AttTemplate_Attack_Rate()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Foot | Equipment.EquipmentType.Ring;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_rate");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        // Both strings round the float to a whole number; for 0, "#" yields an empty number while
        // "f0" yields "0".
        equipmentAtt._attFullDesc = "命中率增加 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Attack_Rate;
        // The star and equipmentType parameters are not read; only equipmentLevel and the fixed 10
        // and 30 feed the roll.
        att._value = this.GeneratorValue(equipmentLevel, 10.0f, 30.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Ten points of score per unit, so a roll of 25 scores 250.
		return equipmentAtt._value * 10.0f;
	}
}

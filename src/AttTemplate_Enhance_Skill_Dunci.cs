/// <summary>
/// Defines a Neck-only stat that names a skill rather than carrying a rolled number. Generator sets
/// _value to 1, FillEquipmentAtt shows the localized skill name after a fixed bracketed prefix, and
/// GetGs turns that value into a flat score.
/// </summary>
public class AttTemplate_Enhance_Skill_Dunci : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Dunci()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
        equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_qishi_dunci");
        equipmentAtt._attFullDesc = "";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Dunci;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// With the 1 set by Generator, this scores 200.
		return equipmentAtt._value * 200.0f;
	}
}

/// <summary>
/// Defines a Neck-only skill-enhancement stat. Generator sets _type to Enhance_Skill_Shalu and
/// _value to 1, while FillEquipmentAtt shows the skill name from the key
/// skill_name_gongjianshou_zhiming and leaves the full description empty.
/// </summary>
public class AttTemplate_Enhance_Skill_Shalu : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Shalu()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
        equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_gongjianshou_zhiming");
        equipmentAtt._attFullDesc = "";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Shalu;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// The fixed value of 1 gives a score of 200.
		return equipmentAtt._value * 200.0f;
	}
}

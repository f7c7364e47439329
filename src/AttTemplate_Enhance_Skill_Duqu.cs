/// <summary>
/// Defines a Neck-only skill-enhancement stat with weight 0 and a fixed value of 1, like the other
/// Enhance_Skill templates. FillEquipmentAtt shows the localized skill name after a bracketed
/// prefix, plus a hard-coded full description.
/// </summary>
public class AttTemplate_Enhance_Skill_Duqu : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Duqu()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
        equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_siling_duqu");
        equipmentAtt._attFullDesc = "强化技能:毒躯";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Duqu;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Scores 200 for the fixed value of 1.
		return equipmentAtt._value * 200.0f;
	}
}

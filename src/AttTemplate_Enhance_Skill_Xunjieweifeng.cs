/// <summary>
/// Defines a Neck-only stat that enhances one skill, with weight 0 and a constant value of 1.
/// FillEquipmentAtt pairs the localized skill name with a hard-coded full description, and GetGs
/// returns a flat score.
/// </summary>
public class AttTemplate_Enhance_Skill_Xunjieweifeng : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Xunjieweifeng()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
        equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_xianzi_xunjie");
        equipmentAtt._attFullDesc = "强化技能:迅捷微风";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Xunjieweifeng;
        // Level, star and slot type do not affect the value.
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 200.0f;
	}
}

/// <summary>
/// Defines a Neck-only stat that enhances two skills at once, with a fixed value of 1 and a flat
/// score. FillEquipmentAtt lists both localized skill names in _attExt.
/// </summary>
public class AttTemplate_Enhance_Skill_Mifaqingxie : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Mifaqingxie()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
		// The two names share one bracketed prefix and are joined by a single space.
		equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_mifashi_chongji") + " " + Localization.Get("skill_name_mifashi_qingxie");
        equipmentAtt._attFullDesc = "强化技能:秘法冲击 秘法倾泻";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Mifaqingxie;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 200.0f;
	}
}

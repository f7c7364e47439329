/// <summary>
/// Defines a Neck-only stat tied to two skills, with _value fixed at 1 and weight 0.
/// FillEquipmentAtt shows both localized skill names after one bracketed prefix, and GetGs gives a
/// flat score.
/// </summary>
public class AttTemplate_Enhance_Skill_Wangnu : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Wangnu()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
		equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_gongzhu_wangnu") + " " + Localization.Get("skill_name_gongzhu_fuhuo");
        // The full description stays empty here, as in the Pomoji and Shalu templates.
        equipmentAtt._attFullDesc = "";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Wangnu;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 200.0f;
	}
}

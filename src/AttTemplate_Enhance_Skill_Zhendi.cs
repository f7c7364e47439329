/// <summary>
/// Defines a Neck-only skill-enhancement stat, fixed at value 1. Generator ignores its inputs,
/// FillEquipmentAtt sets the enhance label, the bracketed localized skill name and a hard-coded
/// description, and GetGs multiplies the value by 200.
/// </summary>
public class AttTemplate_Enhance_Skill_Zhendi : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Zhendi()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
        equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_yongzhe_zhendi");
        equipmentAtt._attFullDesc = "强化技能:震地斩";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Zhendi;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// With the generated 1, this returns 200.
		return equipmentAtt._value * 200.0f;
	}
}

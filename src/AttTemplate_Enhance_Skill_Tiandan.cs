/// <summary>
/// Defines a Neck-only stat that grants a skill enhancement rather than a rolled number. Generator
/// fixes _value at 1, FillEquipmentAtt sets the generic localized label, the prefixed skill name
/// and a hard-coded full description, and GetGs scores it.
/// </summary>
public class AttTemplate_Enhance_Skill_Tiandan : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Tiandan()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
        equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_shangjin_tiandan");
        equipmentAtt._attFullDesc = "强化技能:填弹";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Tiandan;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Value 1 scores 200.
		return equipmentAtt._value * 200.0f;
	}
}

/// <summary>
/// Defines a Neck-only skill-enhancement stat. Generator returns a new EquipmentAtt with value 1
/// regardless of level, star or slot, and FillEquipmentAtt labels it with the generic localized
/// enhance text plus the skill name.
/// </summary>
public class AttTemplate_Enhance_Skill_Lianji : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Lianji()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
        equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_daozei_lianji");
        equipmentAtt._attFullDesc = "强化技能:连击";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Lianji;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Two hundred per unit; with value 1, that is 200.
		return equipmentAtt._value * 200.0f;
	}
}

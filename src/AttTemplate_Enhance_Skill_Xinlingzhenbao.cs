/// <summary>
/// Defines a Neck-only skill-enhancement stat whose value is constant: Generator sets 1 regardless
/// of its arguments. FillEquipmentAtt writes the generic enhance label and the prefixed skill name,
/// leaving _attFullDesc empty.
/// </summary>
public class AttTemplate_Enhance_Skill_Xinlingzhenbao : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Xinlingzhenbao()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
        equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_mushi_zhenbao");
        equipmentAtt._attFullDesc = "";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Xinlingzhenbao;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Scores 200, the flat score shared by every Enhance_Skill template here.
		return equipmentAtt._value * 200.0f;
	}
}

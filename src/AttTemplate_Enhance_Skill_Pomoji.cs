/// <summary>
/// Defines a Neck-only stat naming two skills, fixed at value 1 and weight 0. FillEquipmentAtt
/// joins both localized names after one bracketed prefix and leaves _attFullDesc empty.
/// </summary>
public class AttTemplate_Enhance_Skill_Pomoji : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Pomoji()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
		equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_qumoshi_pomoji") + " " + Localization.Get("skill_name_qumoshi_mohua");
        equipmentAtt._attFullDesc = "";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Pomoji;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Scores 200 from the value of 1 set in Generator, whatever level is passed.
		return equipmentAtt._value * 200.0f;
	}
}

/// <summary>
/// Defines a Neck-only stat whose value is fixed at 1 and whose text is a skill name. Generator
/// ignores all its arguments, FillEquipmentAtt builds the prefixed localized name plus a hard-coded
/// description, and GetGs scales the value.
/// </summary>
public class AttTemplate_Enhance_Skill_Huoqiu : EquipmentAttTemplate
{
	public AttTemplate_Enhance_Skill_Huoqiu()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Neck;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_enhance_skill");
        equipmentAtt._attExt = "[FF8000FF]" + Localization.Get("skill_name_fashi_huoqiu");
        equipmentAtt._attFullDesc = "强化技能:火球术" ;
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Enhance_Skill_Huoqiu;
        att._value = 1.0f;
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// The fixed 1 yields a score of 200.
		return equipmentAtt._value * 200.0f;
	}
}

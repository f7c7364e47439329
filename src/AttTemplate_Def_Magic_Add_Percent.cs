/// <summary>
/// Defines a percent boost to base magic defence on Armor, rolled straight from equipmentLevel;
/// unlike the other stats, its score also scales with the level passed to GetGs.
/// </summary>
public class AttTemplate_Def_Magic_Add_Percent : EquipmentAttTemplate
{
	public AttTemplate_Def_Magic_Add_Percent()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.Armor;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_magic_def_enhance");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
        equipmentAtt._attFullDesc = "防具基础魔防增加 " + equipmentAtt._value.ToString("#") + " %";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Def_Magic_Add_Percent;
        // Integer Random.Range excludes its upper bound, so the +1 makes it inclusive: level 10
        // rolls 50 to 100.
        att._value = UnityEngine.Random.Range(equipmentLevel + 40, equipmentLevel + 90 + 1);
        att._value = UnityEngine.Mathf.Max(1, att._value);
        return att;
    }
    public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// A value of 60 at level 20 scores 60*20*6/100 = 72.
		return equipmentAtt._value * level * 6.0f / 100;
	}
}

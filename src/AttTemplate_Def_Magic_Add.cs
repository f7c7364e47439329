/// <summary>
/// Defines a flat magic-defence bonus for Armor, shown as a plain number rather than a percent.
/// Generator rolls it with 1 and 180, FillEquipmentAtt formats it, and GetGs scores two per point.
/// </summary>
public class AttTemplate_Def_Magic_Add : EquipmentAttTemplate
{
	public AttTemplate_Def_Magic_Add()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Armor;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_magic_def_add");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
        equipmentAtt._attFullDesc = "魔法防御增加 " + equipmentAtt._value.ToString("#") + " 点";
	}
    public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
    {
        EquipmentAtt att = new EquipmentAtt();
        att._type = EquipmentAtt.EquipmentAttType.Def_Magic_Add;
        att._value = this.GeneratorValue(equipmentLevel, 1.0f, 180.0f, true);
        return att;
    }

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// A roll of 90 scores 180; most percent stats here use larger factors.
		return equipmentAtt._value * 2.0f;
	}
}

/// <summary>
/// On-hit chance to block healing, for physical weapons, misc and guard weapons. Generator passes
/// 50 and 80 to GeneratorValue. Unlike most on-hit templates, its full text starts with a fixed
/// prefix rather than the localized attack prefix.
/// </summary>
public class AttTemplate_Noheal : EquipmentAttTemplate
{
	public AttTemplate_Noheal()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_noheal");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = "攻击时 " + equipmentAtt._value.ToString("#") + "% 防止治疗";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Noheal,
			_value = this.GeneratorValue(equipmentLevel, 50f, 80f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// One point per percent, so a 70% roll scores 70.
		return equipmentAtt._value * 1f;
	}
}

/// <summary>
/// On-hit slow chance for physical weapons, misc and guard weapons. Generator passes 30 and 50 to
/// GeneratorValue. The full tooltip places the rounded value between two localized strings, the
/// attack prefix and the attr_slow_end text.
/// </summary>
public class AttTemplate_Slow : EquipmentAttTemplate
{
	public AttTemplate_Slow()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_slow");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = Localization.Get("attr_attack_pre") + equipmentAtt._value.ToString("#") + Localization.Get("attr_slow_end");
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Slow,
			_value = this.GeneratorValue(equipmentLevel, 30f, 50f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// One point per percent, so a 40% roll scores 40.
		return equipmentAtt._value * 1f;
	}
}

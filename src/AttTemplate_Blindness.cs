/// <summary>
/// On-hit blindness chance for physical weapons, misc and guard weapons. GeneratorValue is called
/// with 50 and 80, and the result is shown as a percent after the localized attack prefix. GetGs
/// scores one point per percent.
/// </summary>
public class AttTemplate_Blindness : EquipmentAttTemplate
{
	public AttTemplate_Blindness()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_blindness");
		// The short display is the rounded value plus a percent sign, while the full line adds a
		// fixed suffix after the prefix.
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = Localization.Get("attr_attack_pre") + equipmentAtt._value.ToString("#") + "% 致盲";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Blindness,
			_value = this.GeneratorValue(equipmentLevel, 50f, 80f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 1f;
	}
}

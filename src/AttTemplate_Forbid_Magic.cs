/// <summary>
/// On-hit chance to seal magic, for physical weapons, misc and guard weapons. The value comes from
/// GeneratorValue with 15 and 30 and is shown as a percent after the localized attack prefix. GetGs
/// scores one point per percent.
/// </summary>
public class AttTemplate_Forbid_Magic : EquipmentAttTemplate
{
	public AttTemplate_Forbid_Magic()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_forbid_magic");
		// The short display is the rounded number plus a percent sign.
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = Localization.Get("attr_attack_pre") + equipmentAtt._value.ToString("#") + "% 导致封魔";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Forbid_Magic,
			_value = this.GeneratorValue(equipmentLevel, 15f, 30f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 1f;
	}
}

/// <summary>
/// Status effect on hit, rolled as a percentage. The tooltip uses the shared attack prefix.
/// </summary>
public class AttTemplate_Sleep : EquipmentAttTemplate
{
	public AttTemplate_Sleep()
	{
		// Weight 10 on physical weapons, misc and guard weapons, the same pool as the other on-hit
		// status templates.
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_sleep");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = Localization.Get("attr_attack_pre") + equipmentAtt._value.ToString("#") + "% 导致睡眠";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		// Passes 15 and 30 to GeneratorValue, the same pair as the magic-sealing template.
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Sleep,
			_value = this.GeneratorValue(equipmentLevel, 15f, 30f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Eight points per percent, well above the one point per percent of blindness or slow: a
		// 20% roll scores 160.
		return equipmentAtt._value * 8f;
	}
}

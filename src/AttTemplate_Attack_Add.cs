/// <summary>
/// Flat physical attack bonus for physical weapons, misc and their guard variants, at weight 10.
/// Generator passes 1 and 60 to the shared GeneratorValue. FillEquipmentAtt turns the rolled value
/// into localized short text plus a fixed full line, and GetGs scores it.
/// </summary>
public class AttTemplate_Attack_Add : EquipmentAttTemplate
{
	public AttTemplate_Attack_Add()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Misc | Equipment.EquipmentType.Guard_Weapon | Equipment.EquipmentType.Guard_Misc;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_phy_attack_add");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = "物理攻击增加 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Attack_Add,
			_value = this.GeneratorValue(equipmentLevel, 1f, 60f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Two points per point of attack, so a roll of 30 scores 60.
		return equipmentAtt._value * 2f;
	}
}

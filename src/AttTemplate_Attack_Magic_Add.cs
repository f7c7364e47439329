/// <summary>
/// Flat magic power bonus for magic weapons, misc and their guard variants, at weight 10. Generator
/// passes 1 and 60 to GeneratorValue, as the physical attack template does. FillEquipmentAtt writes
/// the tooltip text, and GetGs scores it.
/// </summary>
public class AttTemplate_Attack_Magic_Add : EquipmentAttTemplate
{
	public AttTemplate_Attack_Magic_Add()
	{
		this._weight = 10;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Mag | Equipment.EquipmentType.Misc | Equipment.EquipmentType.Guard_Weapon | Equipment.EquipmentType.Guard_Misc;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_magic_attack_add");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = "魔法强度增加 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Attack_Magic_Add,
			_value = this.GeneratorValue(equipmentLevel, 1f, 60f, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Two points per point, so a roll of 45 scores 90.
		return equipmentAtt._value * 2f;
	}
}

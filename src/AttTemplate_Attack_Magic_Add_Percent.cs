/*
 * Percentage boost to a magic weapon's base magic power, for magic and guard weapons at weight 2.
 * Generator rolls it from the item level, and GetGs weighs it by level.
 */
using System;
using UnityEngine;

public class AttTemplate_Attack_Magic_Add_Percent : EquipmentAttTemplate
{
	public AttTemplate_Attack_Magic_Add_Percent()
	{
		this._weight = 2;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Mag | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_magic_attack_enhance");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = "武器基础法强增加 " + equipmentAtt._value.ToString("#") + " %";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		EquipmentAtt equipmentAtt = new EquipmentAtt();
		equipmentAtt._type = EquipmentAtt.EquipmentAttType.Attack_Magic_Add_Percent;
		// Rolls level+40 to level+90 inclusive, the +1 offsetting Range's exclusive max: level 30
		// gives 70 to 120.
		equipmentAtt._value = UnityEngine.Random.Range(equipmentLevel + 40, equipmentLevel + 90 + 1);
		equipmentAtt._value = Mathf.Max(1f, equipmentAtt._value);
		return equipmentAtt;
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// Uses a factor of 6 where the physical version uses 8: 50% at level 20 scores 50*20*6/100
		// = 60.
		return equipmentAtt._value * level * 6f / 100f;
	}
}

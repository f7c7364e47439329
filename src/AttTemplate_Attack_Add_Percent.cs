/*
 * Percentage boost to a physical weapon's base attack, limited to physical and guard weapons at
 * weight 2. Generator rolls the percent from the item level, and GetGs weighs it by level.
 */
using System;
using UnityEngine;

public class AttTemplate_Attack_Add_Percent : EquipmentAttTemplate
{
	public AttTemplate_Attack_Add_Percent()
	{
		this._weight = 2;
		this._supportEquipment = Equipment.EquipmentType.Weapon_Phy | Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_phy_attack_enhance");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = "武器基础攻击增加 " + equipmentAtt._value.ToString("#") + " %";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		EquipmentAtt equipmentAtt = new EquipmentAtt();
		equipmentAtt._type = EquipmentAtt.EquipmentAttType.Attack_Add_Percent;
		// Range's int max is exclusive, so the +1 makes level+90 reachable: level 10 rolls 50 to
		// 100.
		equipmentAtt._value = UnityEngine.Random.Range(equipmentLevel + 40, equipmentLevel + 90 + 1);
		equipmentAtt._value = Mathf.Max(1f, equipmentAtt._value);
		return equipmentAtt;
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// The score grows with both percent and level: 60% at level 20 scores 60*20*8/100 = 96.
		return equipmentAtt._value * level * 8f / 100f;
	}
}

/*
 * Percentage boost to an armor piece's base defense, armor only at weight 2. Generator rolls it
 * from the item level the same way the weapon percent templates do, and GetGs weighs it by level.
 */
using System;
using UnityEngine;

public class AttTemplate_Def_Add_Percent : EquipmentAttTemplate
{
	public AttTemplate_Def_Add_Percent()
	{
		this._weight = 2;
		this._supportEquipment = Equipment.EquipmentType.Armor;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_phy_def_enhance");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = "防具基础防御增加 " + equipmentAtt._value.ToString("#") + " %";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		EquipmentAtt equipmentAtt = new EquipmentAtt();
		equipmentAtt._type = EquipmentAtt.EquipmentAttType.Def_Add_Percent;
		// Level 0 rolls 40 to 90, and each level shifts both ends up by one.
		equipmentAtt._value = UnityEngine.Random.Range(equipmentLevel + 40, equipmentLevel + 90 + 1);
		equipmentAtt._value = Mathf.Max(1f, equipmentAtt._value);
		return equipmentAtt;
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level)
	{
		// A 60% roll at level 25 scores 60*25*6/100 = 90.
		return equipmentAtt._value * level * 6f / 100f;
	}
}

/*
 * Flat agility bonus for every equipment type with weight 0. The tooltip is fixed text, and the
 * short _attExt stays empty.
 */
using System;
using UnityEngine;

public class AttTemplate_Dex_Add : EquipmentAttTemplate
{
	public AttTemplate_Dex_Add()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.All;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = "敏捷增加";
		equipmentAtt._attExt = string.Empty;
		equipmentAtt._attFullDesc = "敏捷增加 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		// Rolls 1 to level/10 using integer division: level 47 gives 1 to 4.
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Dex_Add,
			_value = UnityEngine.Random.Range(1, equipmentLevel / 10 + 1)
		};
	}
}

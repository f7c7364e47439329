/*
 * Flat strength bonus for every equipment type with weight 0. The tooltip is fixed text, and
 * _attExt stays empty.
 */
using System;
using UnityEngine;

public class AttTemplate_Str_Add : EquipmentAttTemplate
{
	public AttTemplate_Str_Add()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.All;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = "力量增加";
		equipmentAtt._attExt = string.Empty;
		equipmentAtt._attFullDesc = "力量增加 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		// Rolls 1 to level/10, since Range's int max is exclusive: level 100 gives 1 to 10.
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Str_Add,
			_value = UnityEngine.Random.Range(1, equipmentLevel / 10 + 1)
		};
	}
}

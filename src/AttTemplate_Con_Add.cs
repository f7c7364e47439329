/*
 * Flat vitality bonus usable on every equipment type with weight 0. FillEquipmentAtt writes fixed
 * text and leaves _attExt empty.
 */
using System;
using UnityEngine;

public class AttTemplate_Con_Add : EquipmentAttTemplate
{
	public AttTemplate_Con_Add()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.All;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = "活力增加";
		equipmentAtt._attExt = string.Empty;
		equipmentAtt._attFullDesc = "活力增加 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		// Integer Range excludes its max, so this rolls 1 to level/10: level 35 gives 1 to 3, and
		// under level 10 the result is 1.
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Con_Add,
			_value = UnityEngine.Random.Range(1, equipmentLevel / 10 + 1)
		};
	}
}

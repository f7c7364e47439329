/*
 * Flat bonus to all attributes, allowed on every equipment type with weight 0. FillEquipmentAtt
 * builds fixed tooltip text from whatever value Generator rolled.
 */
using System;
using UnityEngine;

public class AttTemplate_All_Add : EquipmentAttTemplate
{
	public AttTemplate_All_Add()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.All;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = "全属性增加";
		equipmentAtt._attExt = string.Empty;
		equipmentAtt._attFullDesc = "全属性增加 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		// Unity's integer Range excludes its max, so this rolls 1 to level/20: level 60 gives 1 to
		// 3, and below level 20 the result is 1.
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.All_Add,
			_value = UnityEngine.Random.Range(1, equipmentLevel / 20 + 1)
		};
	}
}

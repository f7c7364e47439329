/*
 * Flat intelligence bonus for every equipment type with weight 0. FillEquipmentAtt writes fixed
 * text and no short value.
 */
using System;
using UnityEngine;

public class AttTemplate_Int_Add : EquipmentAttTemplate
{
	public AttTemplate_Int_Add()
	{
		this._weight = 0;
		this._supportEquipment = Equipment.EquipmentType.All;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = "智力增加";
		equipmentAtt._attExt = string.Empty;
		equipmentAtt._attFullDesc = "智力增加 " + equipmentAtt._value.ToString("#") + " 点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		// Integer division floors the cap: at level 29 it is 29/10 = 2, so the roll is 1 or 2.
		return new EquipmentAtt
		{
			_type = EquipmentAtt.EquipmentAttType.Int_Add,
			_value = UnityEngine.Random.Range(1, equipmentLevel / 10 + 1)
		};
	}
}

using UnityEngine;

/// <summary>
/// One attribute of a unique item, on a child of its FixedEquipment prefab. A value of zero or
/// less is rolled at the item's level.
/// </summary>
public class FixedEquipmentAtt : MonoBehaviour {

	public EquipmentAtt.EquipmentAttType _type;
	public float _value;
}

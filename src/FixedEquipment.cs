using UnityEngine;

/// <summary>
/// Sits on a unique (six-star) item prefab; FixedEquipmentAtt children give its attributes.
/// EquipmentGenerator.GeneratorFixedEquipment turns it into an Equipment.
/// </summary>
public class FixedEquipment : MonoBehaviour {

	/// <summary>
	/// The id FixedEquipmentDB.FindById looks up (enemy drop ids, dream secret items).
	/// </summary>
	public int _id;
	public int _dropLevel;
	public Equipment.EquipmentType _type;
	/// <summary>
	/// Null means the icon is generated from type and level.
	/// </summary>
	public string _icon;
	/// <summary>
	/// Zero means the price is generated from level and star.
	/// </summary>
	public int _price;
	/// <summary>
	/// Localization key of the item's name.
	/// </summary>
	public string _name;

	public string GetDescName()
	{
		return Localization.Get(_name);
	}
}

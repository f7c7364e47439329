using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the unique item prefabs (each with a FixedEquipment), set in the inspector.
/// </summary>
public class FixedEquipmentDB : MonoBehaviour {

	public static FixedEquipmentDB Instance;

	public List<GameObject> _equipments = new List<GameObject>();

	public FixedEquipmentDB()
	{
		Instance = this;
	}

	/// <summary>
	/// Null when no prefab has that id.
	/// </summary>
	public GameObject FindById(int id)
	{
		foreach (GameObject equip in _equipments) {
			if (equip.GetComponent<FixedEquipment>()._id == id) {
				return equip;
			}
		}
		return null;
	}

	/// <summary>
	/// A random unique made for exactly this level when exact is set, otherwise a random unique
	/// whose drop level is at most this level; null when none fits.
	/// </summary>
	public GameObject FindByLevel(int level, bool exact)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (GameObject equip in _equipments) {
			int dropLevel = equip.GetComponent<FixedEquipment>()._dropLevel;
			if (exact ? dropLevel == level : dropLevel <= level) {
				found.Add(equip);
			}
		}
		if (found.Count == 0) {
			return null;
		}
		return found[Random.Range(0, found.Count)];
	}
}

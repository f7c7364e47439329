using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The chest of a dream floor. The dream fills its award when the floor is cleared and keeps its
/// opened state in the dream save.
/// </summary>
public class MapDreamChestControl : MonoBehaviour {
	public Vector2 _pos;
	public bool _is_opened;
	public List<Equipment> _award_equips = new List<Equipment>();
	public int _diamond;
	public float _gold;
	public int _expBook;
	public GuardianSpirit _guard;
	// Pictures of the closed and the opened chest.
	public GameObject _closed_show;
	public GameObject _opened_show;

	public MapDreamChestControl() {
	}

	void Start() {
	}

	void Update() {
	}

	public void SetState(bool opened) {
		_is_opened = opened;
		_closed_show.SetActive(!opened);
		_opened_show.SetActive(opened);
	}

	public void Open() {
		SetState(true);
	}
}

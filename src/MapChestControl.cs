using UnityEngine;

/// <summary>
/// A chest on the map, or an altar when _is_chest is off. The loader gives it its level and saved
/// id; an opened chest stays open and blocks its tile.
/// </summary>
public class MapChestControl : MonoBehaviour {
	public Vector2 _pos;
	// Saved map-state id, given by the loader.
	public string _index = string.Empty;
	public int _level = 1;
	public int _star = 1;
	public bool _is_chest = true;
	public bool _is_hidden;
	public bool _has_diamond;
	public bool _is_opened;
	// Pictures of the closed and the opened chest.
	public GameObject _closed_show;
	public GameObject _opened_show;

	public MapChestControl() {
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

	/// <summary>
	/// Opens the chest and records it, so the floor loads it opened.
	/// </summary>
	public void Open() {
		SetState(true);
		DataControl.Instance.SaveChestState(_index);
	}
}

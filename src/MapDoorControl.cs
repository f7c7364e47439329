using UnityEngine;

/// <summary>
/// A door on the map. A coloured door stops the player and opens on the bump; it then turns
/// colourless, which lets the player through, and stays open in the saved map state.
/// </summary>
public class MapDoorControl : MonoBehaviour {
	public enum DoorType {
		Colorless,
		Colored,
	}

	public Vector2 _pos;
	public DoorType _type = DoorType.Colored;
	// Saved map-state id of the door.
	public string _index = string.Empty;
	// Picture of the closed door.
	public GameObject _closed_show;

	public MapDoorControl() {
	}

	void Start() {
		if(DataControl.Instance.GetMapItemState(_index)) {
			SetOpened();
		}
	}

	void Update() {
	}

	public void Open() {
		SoundManager.Instance.PlaySound("opendoor");
		SetOpened();
		DataControl.Instance.SaveDoorState(_index);
	}

	void SetOpened() {
		_type = DoorType.Colorless;
		_closed_show.SetActive(false);
	}
}

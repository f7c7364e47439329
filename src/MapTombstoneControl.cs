using UnityEngine;

/// <summary>
/// The grave left where the party fell in hardcore mode; opening it returns what it holds.
/// </summary>
public class MapTombstoneControl : MonoBehaviour {
	public Tombstone _tombstone;

	public MapTombstoneControl() {
	}

	void Start() {
	}

	void Update() {
	}
}

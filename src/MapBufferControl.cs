using UnityEngine;

/// <summary>
/// A map buff stone. Bumping it shows the buff it carries; the dream gives it the buff.
/// </summary>
public class MapBufferControl : MonoBehaviour {
	public Vector2 _pos;
	public MapBuffer _mapBuffer;

	public MapBufferControl() {
	}

	void Start() {
	}

	void Update() {
	}
}

using UnityEngine;

/// <summary>
/// Turns its object around z while enabled (TransportState switches it with the teleport point).
/// </summary>
public class AutoRotate : MonoBehaviour {

	/// <summary>
	/// Degrees per second.
	/// </summary>
	public float _speed = 90f;
	float _angle;

	void Update () {
		// The engine stand-in's Transform has no rotation, so the turn is kept as an angle only.
		_angle = (_angle + _speed * Time.deltaTime) % 360f;
	}
}

using UnityEngine;

/// <summary>
/// Turns its object around z while enabled (TransportState switches it with the teleport point).
/// The engine stand-in's Transform has no rotation, so only the switch is kept.
/// </summary>
public class AutoRotate : MonoBehaviour {
}

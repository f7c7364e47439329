using UnityEngine;

/// <summary>
/// The turning ground of the teleport point: TransportState switches it on and off with the
/// point (enabled), which is all its callers use.
/// </summary>
public class AutoRotate : MonoBehaviour {
}

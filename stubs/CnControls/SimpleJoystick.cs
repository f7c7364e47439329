// Stand-in for CnControls' SimpleJoystick, written for this project from the game's callers (not the
// library's code). Only the two settings the game writes are held.
using UnityEngine;

namespace CnControls {
	public class SimpleJoystick : MonoBehaviour {
		public bool MoveBase = true;
		public bool SnapsToFinger = true;
	}
}

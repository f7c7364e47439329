// Stand-in for CnControls' CnInputManager, written for this project from the game's callers (not the
// library's code). Axes are set by the host's input commands through SetAxis.
using System.Collections.Generic;

namespace CnControls {
	public static class CnInputManager {
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static float GetAxis(string name) {
			float value;
			return axes.TryGetValue(name, out value) ? value : 0f;
		}

		// Harness: the axis reads this value until set again.
		public static void SetAxis(string name, float value) {
			axes[name] = value;
		}
	}
}

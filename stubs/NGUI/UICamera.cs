// Stand-in for NGUI's UICamera, written for this project from the game's callers (not the library's code).
// There is no pointer over any UI here.
using UnityEngine;

public class UICamera : MonoBehaviour {
	public class MouseOrTouch {
	}

	static MouseOrTouch[] mMouse = { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };

	public static Camera currentCamera;

	public static bool isOverUI {
		get { return false; }
	}

	public static MouseOrTouch GetMouse(int button) {
		return mMouse[button];
	}
}

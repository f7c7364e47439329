// Stand-in for NGUI's UIButtonColor and UIButton, written for this project from the game's callers (not the
// library's code).
using UnityEngine;

public class UIButtonColor : MonoBehaviour {
	public Color defaultColor = Color.white;
}

public class UIButton : UIButtonColor {
	public bool isEnabled = true;
}

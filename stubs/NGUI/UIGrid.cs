// Stand-in for NGUI's layout parts (UIGrid, UITable, UIScrollView, UIProgressBar), written for this project
// from the game's callers (not the library's code). Nothing is laid out; the flags are only held.
using UnityEngine;

public class UIGrid : MonoBehaviour {
	public bool repositionNow;
}

public class UITable : MonoBehaviour {
	public bool repositionNow;
}

public class UIProgressBar : MonoBehaviour {
	public float value;
}

public class UIScrollView : MonoBehaviour {
	public UIProgressBar verticalScrollBar;

	public void ResetPosition() {
	}
}

// Stand-in for NGUI's UIInput, written for this project from the game's callers (not the library's code).
// Setting value also shows it on the label, where the game reads typed text back.
using UnityEngine;

public class UIInput : MonoBehaviour {
	public UILabel label;
	public bool isSelected;
	[SerializeField] string mValue = "";

	public string value {
		get { return mValue; }
		set {
			mValue = value;
			if (label != null) {
				label.text = value;
			}
		}
	}
}

// Stand-in for NGUI's UISpriteAnimation, written for this project from the game's callers (not the library's
// code). No frames are played; the sprite it animates sits on the same object.
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour {
	public void ResetToBeginning() {
	}
}

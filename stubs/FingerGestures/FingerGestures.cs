// Stand-in for FingerGestures, written for this project from the game's callers (not the library's code).
// Swipes come from the host's input commands through RaiseSwipe.
using UnityEngine;

public class FingerGestures {
	// The callers use both spellings; each pair names the same value.
	public enum SwipeDirection {
		Left,
		Right,
		Up,
		Down,
		LEFT = Left,
		RIGHT = Right,
		UP = Up,
		DOWN = Down
	}

	public delegate void SwipeEventHandler(Vector2 startPos, SwipeDirection direction, float velocity);

	public static event SwipeEventHandler OnSwipe;

	// Harness: one swipe in that direction.
	public static void RaiseSwipe(SwipeDirection d) {
		if (OnSwipe != null) {
			OnSwipe(Vector2.zero, d, 0f);
		}
	}
}

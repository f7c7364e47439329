// Stand-in for NGUI's UITweener, TweenAlpha and TweenColor, written for this project from the game's callers
// (not the library's code). A tween sets its end value at once on the object's widget.
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
	public float duration;

	public static T Begin<T>(GameObject go, float duration) where T : UITweener {
		T comp = go.GetComponent<T>();
		if (comp == null) {
			comp = go.AddComponent<T>();
		}
		comp.duration = duration;
		return comp;
	}

	public void Play() {
		Apply();
	}

	protected abstract void Apply();
}

public class TweenAlpha : UITweener {
	float mTo;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.mTo = alpha;
		comp.Play();
		return comp;
	}

	protected override void Apply() {
		UIRect rect = GetComponent<UIRect>();
		if (rect != null) {
			rect.alpha = mTo;
		}
	}
}

public class TweenColor : UITweener {
	public Color to = Color.white;

	public static TweenColor Begin(GameObject go, float duration, Color color) {
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.to = color;
		comp.Play();
		return comp;
	}

	protected override void Apply() {
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) {
			widget.color = to;
		}
	}
}

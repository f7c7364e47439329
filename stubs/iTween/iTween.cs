// Stand-in for iTween, written for this project from the game's callers (not the library's code).
// A tween waits its delay and time on the simulated clock, then applies its end value, sends onupdate with
// the end value and then oncomplete through SendMessage. Easing and loops are not played.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType {
		easeInQuart,
		easeOutQuart,
		easeOutSine,
		easeInOutSine,
		easeOutCirc,
		linear,
		easeOutBounce,
		curveSCurve
	}

	enum Kind { Move, Scale, Value }

	Kind mKind;
	Hashtable mArgs;

	public static Hashtable Hash(params object[] args) {
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		Launch(target, Kind.Move, args);
	}

	public static void ScaleTo(GameObject target, Hashtable args) {
		Launch(target, Kind.Scale, args);
	}

	public static void ValueTo(GameObject target, Hashtable args) {
		Launch(target, Kind.Value, args);
	}

	static void Launch(GameObject target, Kind kind, Hashtable args) {
		iTween tween = target.AddComponent<iTween>();
		tween.mKind = kind;
		tween.mArgs = args;
	}

	void Start() {
		StartCoroutine(Run());
	}

	IEnumerator Run() {
		float wait = Number("delay", 0f) + Duration();
		if (wait > 0f) {
			yield return new WaitForSeconds(wait);
		}
		object end = ApplyEnd();
		if (mArgs.ContainsKey("onupdate")) {
			GameObject receiver = mArgs.ContainsKey("onupdatetarget") ? (GameObject)mArgs["onupdatetarget"] : gameObject;
			receiver.SendMessage((string)mArgs["onupdate"], end, SendMessageOptions.DontRequireReceiver);
		}
		if (mArgs.ContainsKey("oncomplete")) {
			gameObject.SendMessage((string)mArgs["oncomplete"], null, SendMessageOptions.DontRequireReceiver);
		}
		Destroy(this);
	}

	bool IsLocal() {
		return mArgs.ContainsKey("islocal") && (bool)mArgs["islocal"];
	}

	float Number(string key, float fallback) {
		return mArgs.ContainsKey(key) ? Convert.ToSingle(mArgs[key]) : fallback;
	}

	// "time" when given; for a move given a speed, distance over speed; else one second.
	float Duration() {
		if (mArgs.ContainsKey("time")) {
			return Number("time", 1f);
		}
		if (mKind == Kind.Move && mArgs.ContainsKey("speed")) {
			float speed = Number("speed", 0f);
			if (speed > 0f) {
				Vector3 from = IsLocal() ? transform.localPosition : transform.position;
				return (MoveEnd() - from).magnitude / speed;
			}
		}
		return 1f;
	}

	Vector3 MoveEnd() {
		Vector3 pos = IsLocal() ? transform.localPosition : transform.position;
		if (mArgs.ContainsKey("position")) {
			pos = (Vector3)mArgs["position"];
		}
		return Components(pos);
	}

	Vector3 Components(Vector3 v) {
		v.x = Number("x", v.x);
		v.y = Number("y", v.y);
		v.z = Number("z", v.z);
		return v;
	}

	object ApplyEnd() {
		switch (mKind) {
		case Kind.Move:
			Vector3 pos = MoveEnd();
			if (IsLocal()) {
				transform.localPosition = pos;
			} else {
				transform.position = pos;
			}
			return pos;
		case Kind.Scale:
			Vector3 scale = mArgs.ContainsKey("scale") ? (Vector3)mArgs["scale"] : transform.localScale;
			scale = Components(scale);
			transform.localScale = scale;
			return scale;
		default:
			return Number("to", 0f);
		}
	}
}

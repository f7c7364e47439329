/*
 * After _delay seconds, floats the object up 100 local units over 0.9 s while tinting it cyan and
 * then black, and destroys it about 1 s after the delay.
 */
using UnityEngine;
using System.Collections;

public class TransportEffect : MonoBehaviour {
	public float _delay;
	
	public TransportEffect() {
	}

	void Start() {
		StartCoroutine(Show());
	}

	IEnumerator Show() {
		yield return new WaitForSeconds(_delay);
		iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y + 100, "time", 0.9f, "islocal", true, "easetype", iTween.EaseType.easeInOutSine));
		TweenColor.Begin(gameObject, 0.3f, new Color(0, 1, 1));
		yield return new WaitForSeconds(0.5f);
		TweenColor.Begin(gameObject, 0.3f, Color.black);
		yield return new WaitForSeconds(0.5f);
		Destroy(gameObject);
	}

	void Update() {
	
	}
} 

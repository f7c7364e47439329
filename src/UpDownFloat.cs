/*
 * Bobs the object 10 local units up and back forever with an iTween ping-pong move started once in
 * Start.
 */
using UnityEngine;

public class UpDownFloat : MonoBehaviour {

	public UpDownFloat() {

	}
	void Start () {
		//移动
		iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y + 10, "islocal", true, "loopType", "pingPong", "easetype", iTween.EaseType.easeInOutSine));
	}

	void Update () {
	
	}
}

using UnityEngine;

public class GoldInControl : MonoBehaviour
{
	public GoldInControl(){
	}

	// Use this for initialization
	void Start ()
	{
		// Rises 40 local units over one second while fading to zero alpha over the same second.
		iTween.MoveTo(gameObject, iTween.Hash("y", 
		                                      transform.localPosition.y + 40, "islocal", true, "time", 1, "easetype", iTween.EaseType.curveSCurve));
		TweenAlpha.Begin(gameObject, 1, 0);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}

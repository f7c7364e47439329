using UnityEngine;

/// <summary>
/// A short message that floats up, fades and goes away after _show_duration seconds.
/// </summary>
public class TipControl : MonoBehaviour {

	public UILabel _tip_label;
	public float _show_duration = 2;

	// Use this for initialization
	void Start () {
		TweenAlpha.Begin(gameObject, _show_duration, 0);
		iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y + 100, "islocal", true, "time", _show_duration));
		Destroy(gameObject, _show_duration);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Setup(string text)
	{
		_tip_label.text = text;
	}
}

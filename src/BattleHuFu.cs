using UnityEngine;

/// <summary>
/// The name of a charm that just took effect, floating up over a fighter and fading out.
/// </summary>
public class BattleHuFu : MonoBehaviour {

	public UILabel _hufu_label;
	public float _show_duration = 2;
	
	public BattleHuFu(){
	}

	// Use this for initialization
	void Start () {
		UIWidget[] widgets = gameObject.GetComponentsInChildren<UIWidget>();
		foreach(var widget in widgets){
			TweenAlpha.Begin(widget.gameObject, _show_duration, 0);
		}
		iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y + 200, "islocal", true, "time", _show_duration));
		Destroy(gameObject, _show_duration);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Setup(string hufu_name){
		_hufu_label.text = hufu_name;
	}
}

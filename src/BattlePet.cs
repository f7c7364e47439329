/*
 * Shows a short-lived pet popup. Setup fills in the icon and an optional message. Start then fades
 * every child texture to transparent, can float the object 200 units up, and destroys it once
 * _show_duration has passed.
 */
using UnityEngine;

public class BattlePet : MonoBehaviour {

	public UITexture _pet_tex;
	public GameObject _pet_label;
	public float _show_duration = 4;
	
	bool _moveUp = true;
	
	public BattlePet(){
	}

	// Use this for initialization
	void Start () {
		UITexture[] texs = gameObject.GetComponentsInChildren<UITexture>();
		foreach(var tex in texs){
			TweenAlpha.Begin(tex.gameObject, _show_duration, 0);
		}
		if(_moveUp){
			iTween.MoveTo(gameObject, iTween.Hash("y", transform.localPosition.y + 200, "islocal", true, "time", _show_duration));
		}
		Destroy(gameObject, _show_duration);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Call this before Start runs, so that moveUp decides whether the popup rises. A null or empty
	/// message hides the label.
	/// </summary>
	public void Setup(string pet_iconname, bool moveUp, string message){
		_moveUp = moveUp;
		_pet_tex.mainTexture = Resources.Load("Pet/" + pet_iconname) as Texture2D;
		if(message != null && message.Length > 0){
			_pet_label.SetActive(true);
			_pet_label.GetComponent<UILabel>().text = message;
		}
		else{
			_pet_label.SetActive(false);
		}
	}
}

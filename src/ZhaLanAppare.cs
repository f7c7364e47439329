/*
 * Reveals a UITexture by tweening a value from 0 to 1 over half a second after a set delay, and
 * Hide tweens it back to 0; iTween calls OnValueChanged each step to grow or shrink the texture
 * vertically.
 */
using UnityEngine;

public class ZhaLanAppare : MonoBehaviour {

	UITexture _draw;
    /// <summary>
    /// Seconds StartAppare waits before calling Appare through Invoke by name.
    /// </summary>
    public float _delay = 1;

	// Use this for initialization
	void Start () {
		UITexture draw = GetComponent<UITexture>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void StartAppare()
    {
        Invoke("Appare", _delay);
    }

	void Appare()
	{
        _draw = GetComponent<UITexture>();
		if(_draw == null ) return;
		iTween.ValueTo (gameObject, iTween.Hash ("from", 0, "to", 1, "time", 0.5f, 
		                                         "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnValueChanged", "onupdatetarget", gameObject));
	}

	void OnValueChanged( float value )
	{
		if(_draw == null ) return;
		// At value 0.3 the y scale is 0.31, so it never reaches zero, and the uv rect samples the
		// band from 0.7 to 1.
		_draw.transform.localScale = new Vector3(1,value+0.01f,1);
		_draw.uvRect = new Rect(0, 1-value, 1, value);
	}

	public void Hide()
	{
		_draw = GetComponent<UITexture>();
		if(_draw == null ) return;
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.5f,
												 "easetype", iTween.EaseType.easeInOutSine, "onupdate", "OnValueChanged", "onupdatetarget", gameObject));
	}
}

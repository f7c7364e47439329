/*
 * Shows a pet icon with an optional message, then fades and shrinks it away. Setup loads the icon
 * from Resources and shows the label only for a non-empty message. Start runs Show, which waits
 * half a second, fades each child UITexture to zero alpha and scales the object to 0.7 over
 * _show_duration.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class BattleGuard : MonoBehaviour
{
    public UITexture _pet_tex;
    public GameObject _pet_label;
    public float _show_duration = 2f;
	void Start () {
        StartCoroutine(Show());
    }

    IEnumerator Show()
    {
        yield return new WaitForSeconds(0.5f);
        
        var texs = GetComponentsInChildren<UITexture>();

        foreach(var tex in texs)
        {
            TweenAlpha.Begin(tex.gameObject, _show_duration, 0);
        }

        iTween.ScaleTo(this.gameObject, iTween.Hash("x", 0.7f, "y", 0.7f, "islocal", true, "time", _show_duration, "easetype", iTween.EaseType.easeOutQuart));
        // Destroyed after the same delay, so it goes away as the fade and scale end.
        Destroy(gameObject, _show_duration);
    }

	// Update is called once per frame
	void Update () {
	
	}


    public void Setup(string pet_iconname, string message)
    {
        _pet_tex.mainTexture = Resources.Load<Texture2D>("GuardianSpirit/" + pet_iconname);
        if (message != null && message.Length > 0)
        {
            _pet_label.SetActive(true);
            _pet_label.GetComponent<UILabel>().text = message;
        }
        else
        {
            _pet_label.SetActive(false);
        }
    }
}

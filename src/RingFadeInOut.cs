/*
 * Pulses the first child of this object without end. Each four-second cycle grows it to 1.3 scale
 * while fading to alpha 0.2 over two seconds, then shrinks it back to 1 and fades it to full alpha
 * over the next two.
 */
using UnityEngine;
using System.Collections;

public class RingFadeInOut : MonoBehaviour {

	// Use this for initialization
    void Start()
    {
        Transform ring = this.transform.GetChild(0);
        if(ring != null)
        {
            StartCoroutine(TweenAlphaLoop(ring.gameObject));
        }
    }

    IEnumerator TweenAlphaLoop(GameObject go)
    {
        while (true)
        {
            iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(1.3f, 1.3f, 1f), "islocal", true, "time", 2, "easetype", iTween.EaseType.easeInOutSine));
            TweenAlpha.Begin(go, 2f, 0.2f);
            // Waiting the same two seconds as both tweens lets each half finish before the
            // opposite tween starts.
            yield return new WaitForSeconds(2f);
            iTween.ScaleTo(go, iTween.Hash("scale", new Vector3(1f, 1f, 1f), "islocal", true, "time", 2, "easetype", iTween.EaseType.easeInOutSine));

            TweenAlpha.Begin(go, 2f, 1f);
            yield return new WaitForSeconds(2f);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

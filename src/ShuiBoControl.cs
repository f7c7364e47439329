/*
 * Animates a drifting, fading sprite. After a random start delay it repeatedly slides left from
 * its start point, fades in and then out, and jumps back near the start for the next pass.
 */
using UnityEngine;
using System.Collections;

public class ShuiBoControl : MonoBehaviour {

    private Vector3 _init_pos;

	// Use this for initialization
	void Start () {
        _init_pos = transform.localPosition;
        StartCoroutine(ShowLoop());
	}

    IEnumerator ShowLoop()
    {
        // A random first delay of 0.3 to 5 seconds keeps several copies from moving in step.
        yield return new WaitForSeconds(Random.Range(0.3f, 5f));
        while (true)
        {
            // The target x is measured from _init_pos, 40 to 120 units to the left, and is reached
            // over 4 seconds.
            iTween.MoveTo(this.gameObject, iTween.Hash("x", _init_pos.x - Random.Range(40f, 120f), "time", 4,
                "islocal", true, "easetype", iTween.EaseType.linear));
            TweenAlpha.Begin(this.gameObject, 2f, 1f);
            yield return new WaitForSeconds(2f);
            TweenAlpha.Begin(this.gameObject, 2f, 0f);
            yield return new WaitForSeconds(Random.Range(2.2f, 4f));
            // The reset comes 4.2 to 6 seconds into the cycle, after the 4-second move, with
            // jitter of up to 10 units in x and 4 in y.
            transform.localPosition = _init_pos + new Vector3(Random.Range(-10f, 10f), Random.Range(-4f, 4f), 0f);
        }
    }
	
	// Update is called once per frame
	void Update () {

	}
}

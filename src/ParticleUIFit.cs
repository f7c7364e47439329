using UnityEngine;

public class ParticleUIFit : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// X shifts 580 units per unit of aspect ratio past 9:16. A 3:4 screen gives (0.75 -
		// 0.5625) * 580 = 108.75.
		float diff_factor = (((float)Screen.width / Screen.height) - 0.5625f) * 580;
		transform.localPosition = new Vector3(transform.localPosition.x + diff_factor, transform.localPosition.y, transform.localPosition.z);
	}
	
	// Update is called once per frame
	void Update () {
	}
}

using UnityEngine;

/// <summary>
/// Removes itself once the second pet has been obtained.
/// </summary>
public class SecondPetEventContent : EventContent {

	// Use this for initialization
	void Start () {
        if (DataControl.Instance.IsGotSecondPet())
        {
            // Shrinks the object almost to nothing so it stays in place but is not seen, since
            // only the component is destroyed, not the GameObject.
            transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            Destroy(this);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

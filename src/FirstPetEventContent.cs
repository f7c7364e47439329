/*
 * Removes this component in Start by first-pet state: _disable_when_has_got_pet removes it once
 * the pet is obtained, _enable_when_has_got_pet removes it until then.
 */
using UnityEngine;

public class FirstPetEventContent : EventContent {

    public bool _disable_when_has_got_pet;
    public bool _enable_when_has_got_pet;

    // Use this for initialization
    void Start () {
	    if(_disable_when_has_got_pet)
        {
            if(DataControl.Instance.IsGotFirstPet())
            {
                Destroy(this);
            }
        }
        if(_enable_when_has_got_pet)
        {
            if (!DataControl.Instance.IsGotFirstPet())
            {
                Destroy(this);
            }
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

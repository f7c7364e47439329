using UnityEngine;

public class FirstDreamEventContent : EventContent {

    // Use this for initialization
    void Start () {
        // Once the dream is open, this NPC is removed from the map.
        if(DataControl.Instance.IsOpenDream())
        {
            MapControl.Instance.RemoveNPC(this.gameObject);
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

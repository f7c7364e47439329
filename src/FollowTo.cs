using UnityEngine;

public class FollowTo : MonoBehaviour {
    public Transform _target;
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        if(_target != null)
        {
            // Only the world position is copied. With a null target, the object stays where it is.
            transform.position = _target.position;
        }
	}
}

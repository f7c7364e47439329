using UnityEngine;

public class EffectControl : MonoBehaviour
{
	public static EffectControl Instance;
	public GameObject _ball_obj;

	/// <summary>
	/// The static Instance is assigned in the constructor, so it points at the most recently
	/// constructed component.
	/// </summary>
	public EffectControl(){
		Instance = this;
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}

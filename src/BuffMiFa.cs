using UnityEngine;

/// <summary>
/// Effect of the Mifa_nengliang buffer; shows how many times it has been stacked.
/// </summary>
public class BuffMiFa : MonoBehaviour {

	public UILabel _value;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetValue(int level)
	{
		_value.text = level.ToString();
	}
}

using UnityEngine;

/// <summary>
/// 范围：全队减持续伤害，无法击杀目标。
/// 约束：混乱中无法被昏迷。
/// </summary>
public class HufuDebuffer : MonoBehaviour {
    /// <summary>
    /// Keys for amulet effects; key selects which of these _value and _duration apply to.
    /// </summary>
    public const string Sub_hp = "Sub_hp";
    public const string Stun = "Stun";

    public float _value;
    public float _duration;
    public string key;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

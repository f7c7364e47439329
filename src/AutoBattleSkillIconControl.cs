using UnityEngine;

/// <summary>
/// One place of a hero's auto-battle skill order. Index -1 with no icon is an empty place, 100 the
/// basic attack; a tap takes the skill out of the order.
/// </summary>
public class AutoBattleSkillIconControl : MonoBehaviour {

	public UITexture _icon;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Setup(int skill_index, Texture2D icon)
	{
		_icon.mainTexture = icon;
	}

	public void OnClickRemove()
	{
		TeamInfoControl.Instance.RemoveAutoBattleSkill(this);
	}
}

/*
 * Fills one skill row from a PetSkill: the icon is loaded from Resources under Pet/, then the
 * name.
 */
using UnityEngine;

public class PetSkillControl : MonoBehaviour {

	public UITexture _icon;
	public UILabel _name;
	public UILabel _desc;
	public UILabel _lv;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Setup(PetSkill skill){
		_icon.mainTexture = Resources.Load("Pet/" + skill.IconName) as Texture2D;
		_name.text = skill.SkillName;
		// Description and level labels are optional and are filled only when assigned.
		if(_desc != null)
			_desc.text = skill.Describe;
		if(_lv != null)
			_lv.text = Localization.Get("ui_level_high") + skill.Level;
	}
}

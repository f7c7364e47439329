/*
 * Fills one skill row of the team screen from a SkillBase and routes that row's button events to
 * TeamInfoControl.Instance. Setup stores the skill and its index, and the On* handlers pass those
 * stored values back, so Setup must run before any handler fires. A null skill turns the row into
 * the basic-attack entry.
 */
using UnityEngine;

public class SkillItemControl : MonoBehaviour {
	public UILabel _name;
	public UILabel _level;
	public UIWidget _upgrade_btn;
	public GameObject _can_upgrade_tip;
	public SkillBase _skill;
	public int _index;
	public UITexture _icon;
	public UILabel _type;
	// Use this for initialization
	private void Start () {
	
	} //end of Start

	private void Update () {
	} //end of Update
	
	/// <summary>
	/// Nothing in Setup re-enables the upgrade button, so once can_upgrade is false the row stays
	/// greyed and disabled even if Setup is called again with true.
	/// </summary>
	public void Setup(SkillBase skill, int index, bool can_upgrade){
		_skill = skill;
		_index = index;
		
		// The null case blanks the level, hides the type label and returns before the icon load,
		// so any earlier icon stays.
		if(_skill == null){
			_name.text = Localization.Get("ui_battle_basic_atk");
			_type.gameObject.SetActive(false);
			_level.text = string.Empty;
			return;
		}
		
		_name.text = _skill.GetName();
		// The displayed level adds the temporary bonus, e.g. _currentLevel 3 and _tempLevel 1 show
		// the localized prefix followed by 4.
		_level.text = Localization.Get("ui_level")+(_skill._currentLevel+_skill._tempLevel);
		if(!can_upgrade){
			_upgrade_btn.color = Color.gray;
			_upgrade_btn.GetComponent<UIButton>().defaultColor = Color.gray;
			_upgrade_btn.GetComponent<UIButton>().enabled = false;
			
			_can_upgrade_tip.SetActive(false);
		}
		_icon.mainTexture = Resources.Load<Texture2D>("Skills/"+_skill.GetIconName());
		
		// A cast type other than these four leaves _type's text and colour as they were.
		if(_skill._castType == SkillBase.SkillCastType.Manual){
			_type.text = Localization.Get("skill_type_manual");
			_type.color = new Color(0.50980395f,0.1764706f,0.1764706f);
		}else if(_skill._castType == SkillBase.SkillCastType.Passive){
			_type.text = Localization.Get("skill_type_passive");
			_type.color = new Color(0.14117648f,0.50980395f,0.14117648f);
		}else if(_skill._castType == SkillBase.SkillCastType.Active){
			_type.text = Localization.Get("skill_type_active");
			_type.color = new Color(0.7058824f,0.7058824f,0.14117648f);
		}else if(_skill._castType == SkillBase.SkillCastType.Start){
			_type.text = Localization.Get("skill_type_start");
			_type.color = new Color(0.5882353f,0.23529412f,0.5882353f);
		}
		
	} //end of Setup
	
	public void SetIcon(Texture2D tex){
		_icon.mainTexture = tex;
	} //end of SetIcon
	
	public void OnShowSkillInfo(){
		TeamInfoControl.Instance.ShowSkillInfo(_skill, _index);
	} //end of OnShowSkillInfo

	public void OnAddSkillLevel(){
		TeamInfoControl.Instance.AddSkillLevel(_index);
	} //end of OnAddSkillLevel
	
	public void OnAddToAutoCastList(){
		// Passes the item itself rather than _index, so the receiver can read both _skill and
		// _index.
		TeamInfoControl.Instance.AddSkillToAutoBattle(this);
	} //end of OnAddToAutoCastList
	
}

/*
 * Holds a character's skills and chooses which one to cast. _skillOrder (and _skillOrderP2 for
 * PvP) store indexes into _skillList, and SeekCurrentSkill walks the chosen order round-robin
 * through the _currentSkill cursor, which both order lists share. In random mode the order is
 * ignored. The auto-battle order can be saved as a "1|2|3" string and restored from one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillTree: MonoBehaviour {
	/// <summary>
	/// This cap is checked only in AddAutoBattleSkill.
	/// </summary>
	private const int _max_autobattle_skill_count = 5;
	
	private int _currentSkill = 0;
	public bool _randomSkill = false;
	public List<SkillBase> _skillList = new List<SkillBase>(); //全部技能列表，包含有技能id和技能参数信息
	public List<int> _skillOrder = new List<int>(); //组队技能顺序
	public List<int> _skillOrderP2 = new List<int>(); //组队技能顺序pvp
	
	public void Awake(){
	} //end of awake
	
	public void Start () {
	} //end of start
	
	/// <summary>
	/// Returns the first Start-type skill in list order that is active and affordable with
	/// currentMp, or null.
	/// </summary>
	public SkillBase FindStartSkill(float currentMp){
		
		for(int i=0; i<_skillList.Count; i++){
			SkillBase skill = _skillList[i];
			if(skill._castType == SkillBase.SkillCastType.Start && skill.isActive() && currentMp >= skill.GetCurrentManaCost()) return skill;
		}
		return null;
	} //end of FindStartSkill
	
	public SkillBase FindManualSkill(){
		for(int i=0; i<_skillList.Count; i++){
			SkillBase skill = _skillList[i];
			// A level sum above zero counts as learned; isActive is not checked here.
			if(skill._castType == SkillBase.SkillCastType.Manual && skill._currentLevel+skill._tempLevel>0) return skill;
		}
		return null;
	} //end of FindManualSkill
	
	public SkillBase SeekCurrentSkill(CharBase cur_hero, bool isP2 = false){
		if(_randomSkill){
			List<SkillBase> _active_skills = new List<SkillBase>();
			foreach(SkillBase skill in _skillList){
				if(skill._castType != SkillBase.SkillCastType.Passive){
					_active_skills.Add(skill);
				}
			} //end foreach
			
			// With n non-passive skills, null comes back with chance 2/(n+2): for n = 3,
			// Range(0,5) yields 0–4 and 0 or 1 give null, i.e. 2/5. With n = 0 the test always
			// passes, so the empty list is never indexed.
			if(Random.Range(0,_active_skills.Count+2) < 2) return null;
			
			return _active_skills[Random.Range(0,_active_skills.Count)];
		}
		
		List<int> _cur_skil_order = _skillOrder;
		if(isP2)_cur_skil_order = _skillOrderP2;
		
		if(_cur_skil_order.Count>0){
			// Wrapping before the read covers a list that shrank since the last call. Wrapping
			// after it sets up the next call. For example, with order [2,0] and a cursor of 1, the
			// call reads 0, the cursor reaches 2 and is reset to 0.
			if(_currentSkill>=_cur_skil_order.Count) _currentSkill = 0;
			int skillIndex = _cur_skil_order[_currentSkill++]; //ready to cast
			if(_currentSkill>=_cur_skil_order.Count) _currentSkill = 0;
			
			// The cursor has already advanced, so a bad, inactive or uncastable entry loses its
			// turn instead of being retried next call.
			if(skillIndex < 0 || skillIndex >= _skillList.Count) return null;
			
			SkillBase skill = _skillList[skillIndex];
			if(skill != null && skill.isActive()) {
				BattleActionControl.CantCastReason reason = BattleControl.Instance.CheckSkillCanCast(cur_hero, skill);
				if(reason != BattleActionControl.CantCastReason.None){
					return null;
				} else {
					return skill;
				}
			}
		}
		return null;
	} //end of SeekCurrentSkill
	
	public void ResetCurrentSkill(){
		_currentSkill = 0;
	}
	
	/// <summary>
	/// Returns the first skill whose _type matches, or null.
	/// </summary>
	private SkillBase FindSkill(SkillBase.SkillType type){
		foreach(SkillBase skill in _skillList){
			if(skill._type == type) return skill;
		}
		
		return null;
	} //end of FindSkill
	
	//组队技能设置
	public bool AddAutoBattleSkill(int skillindex){
		if(_skillOrder.Count>=_max_autobattle_skill_count) return false;
		
		_skillOrder.Add(skillindex);
		return true;
	} //end of AddAutoBattleSkill
	
	public void RemoveAutoBattleSkill(int index){
		if(_skillOrder.Count>index){
			_skillOrder.RemoveAt(index);
		}
	} //end of RemoveAutoBattleSkill
	
	//@return string  "1|2|3"
	public string GetAutoBattleSkillList(){
		string cfg = string.Empty;
		foreach(int id in _skillOrder){
			cfg += (id+"|");
		}
		// Drops the trailing separator: [1,2,3] builds "1|2|3|" and returns "1|2|3". An empty
		// order gives an empty string.
		if(cfg.Length>0)cfg = cfg.Substring(0,cfg.Length-1);
		return cfg;
	} //end of GetAutoBattleSkillList
	
	public void SetAutoBattleSetting(string skillids){
		_skillOrder.Clear();
		string[] skiids = skillids.Split('|');
		foreach(string skid in skiids){
			// Empty pieces are skipped, so an empty string just clears the order. A non-numeric
			// piece makes int.Parse throw after the earlier pieces have been added.
			if(!string.IsNullOrEmpty(skid)) _skillOrder.Add( int.Parse(skid) );
		}
	} //end of SetAutoBattleSetting
}

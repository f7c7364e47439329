/*
 * Pet item with a star grade, experience, a level, and skills keyed by skill type. Setting Level
 * spreads that level across the skills and reruns PetSkill.Setup on each. GeneratePet builds a
 * random pet. LoadPet and SavePet convert to and from JSON. AddExp and CheckLevelUp turn
 * experience into levels up to a cap that depends on stars.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pet : ItemBase{
	public int Star{get;set;}
	public int Exp{get;set;}
	int _level;
	public int Level{
		get{
			return _level;
		}
		set{
			_level = value;
			List<PetSkill> skillList = new List<PetSkill>(_skills.Values);
			for(int i=0;i<skillList.Count;i++){
				PetSkill skill = skillList[i];
				// Splits the pet level across skills in dictionary order, giving earlier skills
				// the remainder. Example: 4 skills at level 6 get (6+3)/4=2, 8/4=2, 7/4=1 and
				// 6/4=1, which sums to 6.
				skill.Level = (_level + skillList.Count - i - 1) / skillList.Count;
				skill.Setup();
			}
		}
	}
	/// <summary>
	/// Keyed by type, so a pet holds at most one skill of each type.
	/// </summary>
	Dictionary<PetSkill.SkillType, PetSkill> _skills = new Dictionary<PetSkill.SkillType, PetSkill>();
	public string _detailDesc = string.Empty;
	
	/// <summary>
	/// Returns 0 when the pet lacks that skill.
	/// </summary>
	public float GetSkillCurrentValue(PetSkill.SkillType skillType){
		if(_skills.ContainsKey(skillType))
			return _skills[skillType].GetCurrentValue();
		else
			return 0;
	}
	
	public static Pet GeneratePet(int star){
		Pet pet = new Pet();
		pet.Star = star;
		// Test mode draws 25 distinct types. SkillType has 25 members, so every type ends up
		// present. Level 250 then gives each skill (250+24-i)/25 = 10.
		if(DataControl.Instance._test_all_skill){
			for(int i=0; i<25; ++i){
				PetSkill skill = new PetSkill();
				int skillCount = System.Enum.GetNames(skill.Type.GetType()).Length;
				do
				{
					skill.Type = (PetSkill.SkillType)Random.Range(0, skillCount);
				}while(pet._skills.ContainsKey(skill.Type));
				skill.Star = star;
				pet._skills.Add(skill.Type, skill);
			}
			pet.Level = 250;
		}
		else{
			// Normal mode draws 4 distinct random types. The do-while redraws any type already
			// held.
			for(int i=0;i<4;++i){
				PetSkill skill = new PetSkill();
				int skillCount = System.Enum.GetNames(skill.Type.GetType()).Length;
				do
				{
					skill.Type = (PetSkill.SkillType)Random.Range(0, skillCount);
				}while(pet._skills.ContainsKey(skill.Type));
				skill.Star = star;
				pet._skills.Add(skill.Type, skill);
			}
			pet.Level = 1;
		}
		// Picks a random icon, name and description for the new pet.
		pet.Setup();
		return pet;
	}
	
	/// <summary>
	/// Missing fields keep their defaults. Skills are read before level so that the Level setter
	/// can spread the level over them. A repeated skill type makes Dictionary.Add throw.
	/// </summary>
	public static Pet LoadPet(JSONObject json){
		Pet pet = new Pet();
		if(json.HasField("exp")){
			pet.Exp = (int)json["exp"].n;
		}
		if(json.HasField("icon")){
			pet._iconName = json["icon"].str;
		}
		if(json.HasField("name")){
			pet._descname = json["name"].str;
		}
		if(json.HasField("desc")){
			pet._detailDesc = json["desc"].str;
		}
		if(json.HasField("star")){
			pet.Star = (int)json["star"].n;
		}
		if(json.HasField("locked")){
			// Stored as 1 or 0. Any other number loads as unlocked.
			pet._locked = ((int)json["locked"].n) == 1 ? true : false;
		}
		if(json.HasField("skills")){
			JSONObject skills = json["skills"];
			if(skills.Count > 0){
				for(int j=0;j < skills.Count; ++j){
					JSONObject skillJson = skills[j];
					PetSkill skill = new PetSkill();
					skill.Type = (PetSkill.SkillType)(int)skillJson["type"].n;
					skill.Star = (int)skillJson["star"].n;
					skill.Setup();
					pet._skills.Add(skill.Type, skill);
				}
			}
		}
		if(json.HasField("level")){
			pet.Level = (int)json["level"].n;
		}
		return pet;
	}
	
	/// <summary>
	/// Replaces all skills: 4, or 5 when star is 4 or more. Slots are filled first from
	/// fixed_skills in order, then by random picks from mixed_skills. Picks already held are
	/// removed from the caller's list. New skills keep level 0 and get no Setup until Level is set.
	/// </summary>
	public void SetFixSkill(List<PetSkill> fixed_skills, List<PetSkill> mixed_skills, int star){
		_skills.Clear();
		int skill_count = 4;
		if(star >= 4)
			skill_count = 5;
		for(int i = 0; i < skill_count; ++i){
			PetSkill skill = new PetSkill();
			if(i < fixed_skills.Count){
				skill.Type = fixed_skills[i].Type;
			}
			else if(mixed_skills.Count > 0){
				do
				{
					int randIndex = Random.Range(0, mixed_skills.Count);
					skill.Type = mixed_skills[randIndex].Type;
					//重复的skill就移除掉
					if(_skills.ContainsKey(skill.Type)){
						mixed_skills.RemoveAt(randIndex);
					}
					else{
						break;
					}
				}while(mixed_skills.Count > 0);
			}
			// Falls back to a random unused enum type when mixed_skills is empty. This includes
			// the case where the last removal emptied it and left a duplicate in skill.Type.
			if(i >= fixed_skills.Count && mixed_skills.Count == 0){
				int skillCount = System.Enum.GetNames(skill.Type.GetType()).Length;
				do
				{
					skill.Type = (PetSkill.SkillType)Random.Range(0, skillCount);
				}while(_skills.ContainsKey(skill.Type));
			}
			skill.Star = star;
			_skills.Add(skill.Type, skill);
		}
	}
	
	/// <summary>
	/// Skills are saved as type and star only. Their levels are rebuilt from the saved pet level on
	/// load.
	/// </summary>
	public static JSONObject SavePet(Pet pet){
		JSONObject json = new JSONObject();
		json.AddField("exp", pet.Exp);
		json.AddField("level", pet._level);
		json.AddField("icon", pet._iconName);
		json.AddField("name", pet._descname);
		json.AddField("desc", pet._detailDesc);
		json.AddField("star", pet.Star);
		json.AddField("locked", pet._locked ? 1 : 0);
		JSONObject skills = new JSONObject(JSONObject.Type.ARRAY);
		foreach(var sk in pet._skills){
			PetSkill skill = sk.Value;
			if(skill != null){
				JSONObject skillJson = new JSONObject();
				skillJson.AddField("type", (int)skill.Type);
				skillJson.AddField("star", skill.Star);
				skills.Add(skillJson);
			}
		}
		json.AddField("skills", skills);
		return json;
	}
	
	/// <summary>
	/// Returns false without adding experience when already at the cap. Otherwise it returns
	/// whether at least one level was gained.
	/// </summary>
	public bool AddExp(int exp){
		if(Level >= GetMaxLevel())
			return false;
		Exp += exp;
		return CheckLevelUp();
	}
	
	public int GetMaxLevel(){
		// Pets above 3 stars cap at level 50, all others at 40.
		return Star > 3 ? 50 : 40;
	}
	
	public int LevelUpExp(){
		// Experience needed to reach the next level, from Economicystem by target level and star.
		return Economicystem.GetPetLevelUpExp(Level+1, Star);
	}
	
	bool CheckLevelUp(){
		bool bLevelUp = false;
		// Can gain several levels in one call. Each Level++ redistributes skill levels. At the
		// cap, leftover experience is kept.
		while(Exp >= LevelUpExp() && Level < GetMaxLevel()){
			Exp = Exp - LevelUpExp();
			Level++;
			bLevelUp = true;
		}
		return bLevelUp;
	}
	
	public Pet(){
	}

	/// <summary>
	/// Picks icon pet_1 to pet_5, or pet_6 to pet_9 when star is 4 or more, since the upper bound
	/// of Random.Range is exclusive. Stars 2, 3 and 4 get their own name prefix. Any other star
	/// uses the first key.
	/// </summary>
	void Setup(){
		int pet_index = UnityEngine.Random.Range(1, 6);
		if(Star >= 4)
			pet_index = UnityEngine.Random.Range(6, 10);
		_iconName = "pet_" + pet_index;
		string descname = Localization.Get("pet_benzhuo");
		if(Star == 2)
			descname = Localization.Get("pet_huoyue");
		if(Star == 3)
			descname = Localization.Get("pet_jiaojian");
		if(Star == 4)
			descname = Localization.Get("pet_jinhua");
		switch(pet_index){
		case 1:
			_descname = descname + Localization.Get("pet_name_xiaotianshi");
			_detailDesc = Localization.Get("pet_desc_xiaotianshi");
			break;
		case 2:
			_descname = descname + Localization.Get("pet_name_huozhiling");
			_detailDesc = Localization.Get("pet_desc_huozhiling");
			break;
		case 3:
			_descname = descname + Localization.Get("pet_name_xiaohuaxian");
			_detailDesc = Localization.Get("pet_desc_xiaohuaxian");
			break;
		case 4:
			_descname = descname + Localization.Get("pet_name_shouzhiling");
			_detailDesc = Localization.Get("pet_desc_shouzhiling");
			break;
		case 5:
			_descname = descname + Localization.Get("pet_name_muzhiling");
			_detailDesc = Localization.Get("pet_desc_muzhiling");
			break;
		case 6:
			_descname = descname + Localization.Get("pet_name_maoniang");
			_detailDesc = Localization.Get("pet_desc_maoniang");
			break;
		case 7:
			_descname = descname + Localization.Get("pet_name_aishen");
			_detailDesc = Localization.Get("pet_desc_aishen");
			break;
		case 8:
			_descname = descname + Localization.Get("pet_name_daziran");
			_detailDesc = Localization.Get("pet_desc_daziran");
			break;
		case 9:
			_descname = descname + Localization.Get("pet_name_xingyunshizhe");
			_detailDesc = Localization.Get("pet_desc_xingyunshizhe");
			break;
		}
	}
	
	/// <summary>
	/// Returns the live dictionary, so changes made by callers affect the pet.
	/// </summary>
	public Dictionary<PetSkill.SkillType, PetSkill> GetSkills(){
		return _skills;
	}
}

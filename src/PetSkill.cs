/*
 * One pet skill: a type, a star grade capped at 3, a level, and a per-level base Value. Setup sets
 * Value, the localized name, the icon and the description by type. GetCurrentValue is Value times
 * Level. The description includes the current value, so Setup must run again after Level changes,
 * as Pet's Level setter does.
 */
using UnityEngine;

public class PetSkill {

	/// <summary>
	/// 25 members. Saves store a skill as its integer, and Pet draws random types from the member
	/// count, so both the order and the count matter.
	/// </summary>
	public enum SkillType{
		XunBao,
		DianHou,
		ZiYang,
		XueShi,
		ChuZhi,
		FuHuo,
		BaoHu,
		ShengJi,
		HuoLi,
		FenNu,
		TiaoYue,
		TanSuo,
		XianJi,
		TongLing,
		JingHua,
		CuiMian,
		DuanZao,
		MiShi,
		QiuZhi,
		Buji,
		TiBu,
		KanJia,
		TaiJia,
		HuanMan,
		YaZhi,
	}
	
	public SkillType Type{get;set;}//技能类型。
	/// <summary>
	/// Defaults to 1 star.
	/// </summary>
	int _star = 1;
	public int Star{
		get{
			// Clamped both when read and when written, so anything above 3 becomes 3. There is no
			// lower clamp, so 0 or negative values pass through.
			return Mathf.Min(3, _star);
		}
		set{
			_star = Mathf.Min(3, value);
		}
	}//星级，3颗星最高，影响效果(一颗：1，二颗：2，三颗：3)。
	/// <summary>
	/// Stays 0 until Setup assigns it.
	/// </summary>
	public float Value{get;set;}//每级加成的基数
	int _level;
	public int Level{
		get{
			return _level;
		}
		set{
			_level = value;
		}
	}
	public string IconName{get;set;}
	public string SkillName{get;set;}
	public string Describe{get;set;}

	/// <summary>
	/// Example: DianHou at 2 stars has Value 7, so level 3 gives 21.
	/// </summary>
	public float GetCurrentValue(){
		return Value * Level;
	}
	
	public void Setup(){
		switch(Type){
		case SkillType.XunBao:
			// XunBao and TanSuo show their value with the localized point unit. The other types
			// use a percent sign.
			Value = Star * 2;
			SkillName = Localization.Get("pet_skill_name_XunBao");
			IconName = "PetSkill_XunBao";
			Describe = string.Format(Localization.Get("pet_skill_desc_XunBao"), GetCurrentValue() + Localization.Get("common_point"));
			break;
		case SkillType.DianHou:
			// Some types add a constant to the star term. DianHou at 1 star is 4 per level.
			Value = 1 + Star * 3;
			SkillName = Localization.Get("pet_skill_name_DianHou");
			IconName = "PetSkill_DianHou";
			Describe = string.Format(Localization.Get("pet_skill_desc_DianHou"), GetCurrentValue() + "%");
			break;
		case SkillType.ZiYang:
			Value = 5 + Star * 5;
			SkillName = Localization.Get("pet_skill_name_ZiYang");
			IconName = "PetSkill_ZiYang";
			Describe = string.Format(Localization.Get("pet_skill_desc_ZiYang"), GetCurrentValue() + "%");
			break;
		case SkillType.XueShi:
			Value = Star * 1;
			SkillName = Localization.Get("pet_skill_name_XueShi");
			IconName = "PetSkill_XueShi";
			Describe = string.Format(Localization.Get("pet_skill_desc_XueShi"), GetCurrentValue() + "%");
			break;
		case SkillType.ChuZhi:
			Value = Star * 1;
			SkillName = Localization.Get("pet_skill_name_ChuZhi");
			IconName = "PetSkill_ChuZhi";
			Describe = string.Format(Localization.Get("pet_skill_desc_ChuZhi"), GetCurrentValue() + "%");
			break;
		case SkillType.FuHuo:
			Value = 2 + Star * 2;
			SkillName = Localization.Get("pet_skill_name_FuHuo");
			IconName = "PetSkill_FuHuo";
			// FuHuo and TiBu append the shared one-time note to their description.
			Describe = string.Format(Localization.Get("pet_skill_desc_FuHuo"), GetCurrentValue() + "%") + Localization.Get("pet_skill_desc_common_onetime");
			break;
		case SkillType.BaoHu:
			Value = Star * 1;
			SkillName = Localization.Get("pet_skill_name_BaoHu");
			IconName = "PetSkill_BaoHu";
			Describe = string.Format(Localization.Get("pet_skill_desc_BaoHu"), GetCurrentValue() + "%");
			break;
		case SkillType.ShengJi:
			Value = Star * 2;
			SkillName = Localization.Get("pet_skill_name_ShengJi");
			IconName = "PetSkill_ShengJi";
			Describe = string.Format(Localization.Get("pet_skill_desc_ShengJi"), GetCurrentValue() + "%");
			break;
		case SkillType.HuoLi:
			Value = Star * 2;
			SkillName = Localization.Get("pet_skill_name_HuoLi");
			IconName = "PetSkill_HuoLi";
			Describe = string.Format(Localization.Get("pet_skill_desc_HuoLi"), GetCurrentValue() + "%");
			break;
		case SkillType.FenNu:
			Value = Star * 2;
			SkillName = Localization.Get("pet_skill_name_FenNu");
			IconName = "PetSkill_FenNu";
			Describe = string.Format(Localization.Get("pet_skill_desc_FenNu"), GetCurrentValue() + "%");
			break;
		case SkillType.TiaoYue:
			Value = Star * 3;
			SkillName = Localization.Get("pet_skill_name_TiaoYue");
			IconName = "PetSkill_TiaoYue";
			Describe = string.Format(Localization.Get("pet_skill_desc_TiaoYue"), GetCurrentValue() + "%");
			break;
		case SkillType.TanSuo:
			// TanSuo has the largest base: 3 stars give 200 per level.
			Value = 50 + Star * 50;
			SkillName = Localization.Get("pet_skill_name_TanSuo");
			IconName = "PetSkill_TanSuo";
			Describe = string.Format(Localization.Get("pet_skill_desc_TanSuo"), GetCurrentValue() + Localization.Get("common_point"));
			break;
		case SkillType.XianJi:
			Value = Star * 1;
			SkillName = Localization.Get("pet_skill_name_XianJi");
			IconName = "PetSkill_XianJi";
			Describe = string.Format(Localization.Get("pet_skill_desc_XianJi"), GetCurrentValue() + "%");
			break;
		case SkillType.TongLing:
			Value = Star * 2;
			SkillName = Localization.Get("pet_skill_name_TongLing");
			IconName = "PetSkill_TongLing";
			Describe = string.Format(Localization.Get("pet_skill_desc_TongLing"), GetCurrentValue() + "%");
			break;
		case SkillType.JingHua:
			Value = Star * 3;
			SkillName = Localization.Get("pet_skill_name_JingHua");
			IconName = "PetSkill_JingHua";
			Describe = string.Format(Localization.Get("pet_skill_desc_JingHua"), GetCurrentValue() + "%");
			break;
		case SkillType.CuiMian:
			// Fractional bases: CuiMian at 3 stars gives 0.9 per level.
			Value = Star * 0.3f;
			SkillName = Localization.Get("pet_skill_name_CuiMian");
			IconName = "PetSkill_CuiMian";
			Describe = string.Format(Localization.Get("pet_skill_desc_CuiMian"), GetCurrentValue() + "%");
			break;
		case SkillType.DuanZao:
			Value = Star * 0.5f;
			SkillName = Localization.Get("pet_skill_name_DuanZao");
			IconName = "PetSkill_DuanZao";
			Describe = string.Format(Localization.Get("pet_skill_desc_DuanZao"), GetCurrentValue() + "%");
			break;
		case SkillType.MiShi:
			Value = Star * 0.4f;
			SkillName = Localization.Get("pet_skill_name_MiShi");
			IconName = "PetSkill_MiShi";
			Describe = string.Format(Localization.Get("pet_skill_desc_MiShi"), GetCurrentValue() + "%");
			break;
		case SkillType.QiuZhi:
			Value = Star * 0.2f;
			SkillName = Localization.Get("pet_skill_name_QiuZhi");
			IconName = "PetSkill_QiuZhi";
			Describe = string.Format(Localization.Get("pet_skill_desc_QiuZhi"), GetCurrentValue() + "%");
			break;
		case SkillType.Buji:
			Value = Star * 0.3f;
			SkillName = Localization.Get("pet_skill_name_Buji");
			// The icon name is spelled BuJi, while the enum and localization keys use Buji.
			// Resource lookups use this icon string.
			IconName = "PetSkill_BuJi";
			Describe = string.Format(Localization.Get("pet_skill_desc_Buji"), GetCurrentValue() + "%");
			break;
		case SkillType.TiBu:
			Value = 2 + Star * 2;
			SkillName = Localization.Get("pet_skill_name_TiBu");
			IconName = "PetSkill_TiBu";
			Describe = string.Format(Localization.Get("pet_skill_desc_TiBu"), GetCurrentValue() + "%") + Localization.Get("pet_skill_desc_common_onetime");
			break;
		case SkillType.KanJia:
			Value = Star * 1;
			SkillName = Localization.Get("pet_skill_name_KanJia");
			IconName = "PetSkill_KanJia";
			Describe = string.Format(Localization.Get("pet_skill_desc_KanJia"), GetCurrentValue() + "%");
			break;
		case SkillType.TaiJia:
			Value = Star * 2;
			SkillName = Localization.Get("pet_skill_name_TaiJia");
			IconName = "PetSkill_TaiJia";
			Describe = string.Format(Localization.Get("pet_skill_desc_TaiJia"), GetCurrentValue() + "%");
			break;
		case SkillType.HuanMan:
			Value = Star * 1;
			SkillName = Localization.Get("pet_skill_name_HuanMan");
			IconName = "PetSkill_HuanMan";
			Describe = string.Format(Localization.Get("pet_skill_desc_HuanMan"), GetCurrentValue() + "%");
			break;
		case SkillType.YaZhi:
			// YaZhi starts at 8 per level for 1 star and gains 1 per extra star.
			Value = 7 + Star * 1;
			SkillName = Localization.Get("pet_skill_name_YaZhi");
			IconName = "PetSkill_YaZhi";
			Describe = string.Format(Localization.Get("pet_skill_desc_YaZhi"), GetCurrentValue() + "%");
			break;
		}
	}
}

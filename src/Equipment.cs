/*
 * Models equipment items and their rolled attributes, and holds the attribute templates that
 * create and describe them. Slots are bit flags in EquipmentType, and each template keeps a mask
 * of the slots it supports, a minimum level, a weight and a base-attribute flag, read through
 * IsSupport, IsSupportLevel, GetWeight and IsBaseAtt. Generator creates an EquipmentAtt with a
 * type and value from the item level, star and slot; FillEquipmentAtt writes its display strings
 * from that value; GetGs turns the value into a score. Most values come from GeneratorValue, whose
 * linear curve reaches the template's max at level 60.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Equipment : ItemBase
{
	/// <summary>
	/// Each single slot is its own power of two so masks can be combined with | and tested with
	/// &amp;. All covers armor, misc and weapon slots but not Guard_Weapon or Guard_Misc, and None
	/// matches no mask.
	/// </summary>
	public enum EquipmentType
	{
		None = 0,
		Shield = 1,
		Head = 2,
		Body = 4,
		Foot = 8,
		Ring = 16,
		Neck = 32,
		Weapon_Staff = 64,
		Weapon_Sword = 128,
		Weapon_Bow = 256,
		Weapon_Pike = 512,
		Weapon_Gun = 1024,
		Guard_Weapon = 2048,
		Guard_Misc = 4096,
		Weapon_Phy = Weapon_Sword | Weapon_Bow | Weapon_Pike | Weapon_Gun,
		Weapon_Mag = Weapon_Staff,
		Weapon = Weapon_Phy | Weapon_Mag,
		Armor = Shield | Head | Body | Foot,
		Misc = Ring | Neck,
		All = Armor | Misc | Weapon,
	}

	/// <summary>
	/// ObscuredInt from the anti-cheat library keeps these values obscured in memory and converts
	/// implicitly to and from int.
	/// </summary>
	public ObscuredInt _forgeLevel;
	public ObscuredInt _level;
	public ObscuredInt _star;
	public EquipmentType _type;
	public bool _canLevelUp;
	public int _gs;
	public List<EquipmentAtt> _equipmentAttList = new List<EquipmentAtt>();

	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Stars 1 to 6 map to grey, green, blue, purple, orange and red; any other star, including 0
	/// or 7, gives black.
	/// </summary>
	public static Color GetColorByStar(int star)
	{
		switch(star)
		{
		case 1:
			return new Color(120f/255, 120f/255, 120f/255);
		case 2:
			return new Color(30f/255, 180f/255, 43f/255);
		case 3:
			return new Color(34f/255, 130f/255, 220f/255);
		case 4:
			return new Color(176f/255, 0.2f, 187f/255);
		case 5:
			return new Color(0.7f, 0.4f, 0.12f);
		case 6:
			return new Color(200f/255, 30f/255, 30f/255);
		default:
			return Color.black;
		}
	}
}

/// <summary>
/// One rolled attribute: the template that made it sets _type and _value, and its FillEquipmentAtt
/// derives the three text fields from _value.
/// </summary>
public class EquipmentAtt
{
	public EquipmentAttType _type;

	/// <summary>
	/// Members after None take implicit sequential values, so inserting or reordering one changes
	/// the number of every later member.
	/// </summary>
	public enum EquipmentAttType
	{
		None = 0,
		Attack,     //物理攻击
		Attack_magic,//魔法强度
		Def,  //物防
		Def_magic, //魔防
		Attack_Add,
		Attack_Add_Percent,
		Attack_Magic_Add,
		Attack_Magic_Add_Percent,//魔法强度加百分比
		Def_Add,//增加%d点物防
		Def_Add_Percent,//物防加百分比
		Def_Magic_Add,//增加%d点魔防
		Def_Magic_Add_Percent,//魔防加百分比
		Speed,
		Attack_Double_Percent,   //物理暴击%d%%
		Attack_Magic_Double_Percent,//魔法暴击%d%%
		Attack_Rate, //攻速
		Dodge,  //闪避
		Block,  //格挡
		Steal_HP,//攻击吸血%d%%
		Steal_MP,//攻击吸魔%d%%
		Recover_HP,//战斗回血%d%%
		Recover_MP,//战斗回魔%d%%
		Str_Add,//力量
		Dex_Add,//敏捷
		Con_Add,//体力
		Int_Add,//智力
		All_Add,//属性
		Hp_Add,//生命
		Mp_Add,//魔力
		Hp_Add_Percent,//生命加百分比
		Mp_Add_Percent,//魔力加百分比
		Stun, //%d%%攻击眩晕一秒
		Slow, //%d%%攻击减速20%%持续一秒
		Forbid_Magic, //%d%%攻击沉默一秒
		Blindness,//致盲
		Poisoning,//中毒
		Noheal,//禁疗
		Immune_Stun,//眩晕免疫
		Immune_Slow, //减速免疫
		Immune_Forbid_Magic, //沉默免疫
		Immune_Blindness,//致盲免疫
		Immune_Poisoning,//中毒免疫
		Thorns,
		Abs_Magic,//魔法吸收百分比
		MagicFind, //魔运1~10 
		Lucky, //幸运1~5
		All_Skill_Add,
		Gold_Add, //转生（金钱）
		Exp_Add, //献祭（经验）
		Reduce_Phy, //削弱物攻
		Reduce_Magic, //削弱魔攻
		Reduce_Poisoning, //中毒强度削弱
		Attack_Double_Value,//造成额外10%物理伤害
		Attack_Magic_Double_Value,//造成额外10%魔法伤害
		Active_Skill_Add,
		Passive_Skill_Add,
		Bullet_Add,
		Stone,
		Enhance_Skill_Huoqiu,//火球术强化
		Enhance_Skill_Zhendi,//镇地术强化
		Enhance_Skill_Lianji,//炼冰术强化
		Enhance_Skill_Xunjieweifeng,//敏捷强化
		Enhance_Skill_Duqu,//毒雾强化
		Enhance_Skill_Mifaqingxie,//秘法倾泻强化
		Enhance_Skill_Tiandan,//天诞强化
		Sleep,
		Guard_Chance, //%d%%概率使伤害减半
		Enhance_Skill_Xinlingzhenbao,//心灵珍宝强化
		Enhance_Skill_Dunci,//盾刺强化
		Enhance_Skill_Pomoji,//破魔击强化
		Enhance_Skill_Wangnu,//怒火强化
		Enhance_Skill_Shalu,//鲨戮强化
	}

	public bool _fixedValue;
	/// <summary>
	/// Kept as a float even for whole-number attributes; the templates' display code rounds it with
	/// f0 or # formats.
	/// </summary>
	public float _value;
	public string _attDesc;
	public string _attFullDesc;
	public string _attExt;
}

/// <summary>
/// Base for the attribute templates; subclasses set the protected fields in their constructors and
/// override the virtual methods. Left at its defaults, a template has weight 0, a minimum level of
/// 0, no supported slots, generates null and scores 1 per attribute.
/// </summary>
public class EquipmentAttTemplate
{
	protected int _weight;
	protected Equipment.EquipmentType _supportEquipment;

	protected bool _isBaseAtt;

	protected int _minLevel;

	public EquipmentAttTemplate(){
	}

	public virtual EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType){
		return null;
	}

	public virtual float GetGs(EquipmentAtt equipmentAtt, int level){
		return 1;
	}

	public virtual void FillEquipmentAtt(EquipmentAtt equipmentAtt){
		// Clears _attExt first, so a subclass that sets no extension text leaves it empty.
		equipmentAtt._attExt = string.Empty;
	}

	public virtual int GetWeight(){
		return _weight;
	}

	public bool IsSupportLevel(int equipLevel)
	{
		// With the default _minLevel of 0 any non-negative level passes; a _minLevel of 12 rejects
		// levels 1 to 11.
		return equipLevel >= _minLevel;
	}
	
	public bool IsSupport(Equipment.EquipmentType type)
	{
		// True when the slot shares any bit with the mask, so a combined type such as Armor passes
		// if any one of its slots is supported.
		return (type & _supportEquipment) != 0;
	}

	public bool IsBaseAtt(){
		return _isBaseAtt;
	}

	/// <summary>
	/// Maps the level linearly so min is reached at level 0 and max at level 60, with no upper cap:
	/// min 1 and max 240 give 120.5 at level 30 and about 399 at level 100. With isRadom the level
	/// first varies by up to its square root each way, level 16 giving 12 to 20, and is floored at
	/// 1.
	/// </summary>
	protected float GeneratorValue(int equipmentLevel, float min, float max, bool isRadom)
	{
		float value = equipmentLevel;
		if(isRadom){
			value = UnityEngine.Random.Range(equipmentLevel - Mathf.Sqrt(equipmentLevel), equipmentLevel + Mathf.Sqrt(equipmentLevel));
			value = Mathf.Max(1, value);
		}
		float retValue = min + (value) * (max - min) / 60;
		// Keeps the result at least min, which matters only for a negative level without
		// randomness or when max is below min.
		retValue = Mathf.Max(min, retValue);
		return retValue;
	}
}


#region 基础模板
/// <summary>
/// Physical attack base attribute for physical weapons and guard weapons.
/// </summary>
public class AttTemplate_Attack : EquipmentAttTemplate
{
	public AttTemplate_Attack(){
		_isBaseAtt = true;
		_supportEquipment = 
			Equipment.EquipmentType.Weapon_Phy
			| Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_phy_attack");
		// f0 shows the value rounded to a whole number.
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		// The # format prints no digits for a value that rounds to 0, and this full text is a
		// fixed Chinese string rather than a Localization lookup.
		equipmentAtt._attFullDesc = "物理攻击 " + equipmentAtt._value.ToString("#") + "点";
	}

	public override EquipmentAtt Generator (int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		EquipmentAtt att = new EquipmentAtt();
		att._type = EquipmentAtt.EquipmentAttType.Attack;
		// With star 3 the rolled value is multiplied by 1 + 2 * 0.2 = 1.4; star 1 leaves it
		// unchanged.
		att._value = GeneratorValue(equipmentLevel, 1, 240, true);
		att._value = att._value * (1 + (star - 1) * 0.2f);
		return att;
	}

	public override float GetGs (EquipmentAtt equipmentAtt, int level)
	{
		// Each point scores 2.
		return equipmentAtt._value * 2;
	}
}

/// <summary>
/// Magic counterpart of AttTemplate_Attack, for Weapon_Mag (the staff) and guard weapons, with the
/// same curve and star scaling.
/// </summary>
public class AttTemplate_AttackM : EquipmentAttTemplate
{
	public AttTemplate_AttackM(){
		_isBaseAtt = true;
		_supportEquipment = 
			Equipment.EquipmentType.Weapon_Mag
			| Equipment.EquipmentType.Guard_Weapon;
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_magic_attack");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = "魔法强度 " + equipmentAtt._value.ToString("#") + "点";
	}

	public override EquipmentAtt Generator (int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		EquipmentAtt att = new EquipmentAtt();
		att._type = EquipmentAtt.EquipmentAttType.Attack_magic;
		att._value = GeneratorValue(equipmentLevel, 1, 240, true);
		att._value = att._value * (1 + (star - 1) * 0.2f);
		return att;
	}

	public override float GetGs (EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 2;
	}
}

/// <summary>
/// Physical defense base attribute for the four armor slots.
/// </summary>
public class AttTemplate_Def : EquipmentAttTemplate
{
	public AttTemplate_Def()
	{
		_isBaseAtt = true;
		_supportEquipment = (Equipment.EquipmentType.Head
		                     | Equipment.EquipmentType.Foot
		                     | Equipment.EquipmentType.Body
		                     | Equipment.EquipmentType.Shield);
	}

	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_phy_def");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = "物理防御 " + equipmentAtt._value.ToString("#") + "点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		EquipmentAtt att = new EquipmentAtt();
		att._type = EquipmentAtt.EquipmentAttType.Def;
		// Only an exact slot match selects a curve: shield max 240, body 180, head 60, and foot or
		// any other or combined type falls to 30. An unvaried level 60 body roll of 180 becomes
		// 216 at star 2.
		if(equipmentType == Equipment.EquipmentType.Shield) {
			att._value = GeneratorValue(equipmentLevel, 1, 240, true);
		}
		else if(equipmentType == Equipment.EquipmentType.Body) {
			att._value = GeneratorValue(equipmentLevel, 1, 180, true);
		}
		else if(equipmentType == Equipment.EquipmentType.Head) {
			att._value = GeneratorValue(equipmentLevel, 1, 60, true);
		}
		else{
			att._value = GeneratorValue(equipmentLevel, 1, 30, true);
		}
		att._value = att._value * (1 + (star - 1) * 0.2f);
		return att;
	}

	public override float GetGs (EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 2;
	}
}

/// <summary>
/// Magic defense for the same armor slots, with higher shield and body curves; unlike
/// AttTemplate_Def it leaves _isBaseAtt false, so IsBaseAtt returns false.
/// </summary>
public class AttTemplate_DefM : EquipmentAttTemplate
{
	public AttTemplate_DefM()
	{
		_supportEquipment = (Equipment.EquipmentType.Head
		                     | Equipment.EquipmentType.Foot
		                     | Equipment.EquipmentType.Body
		                     | Equipment.EquipmentType.Shield);
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_magic_def");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = "魔法防御 " + equipmentAtt._value.ToString("#") + "点";
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		EquipmentAtt att = new EquipmentAtt();
		att._type = EquipmentAtt.EquipmentAttType.Def_magic;
		if(equipmentType == Equipment.EquipmentType.Shield) {
			att._value = GeneratorValue(equipmentLevel, 1, 270, true);
		}
		else if(equipmentType == Equipment.EquipmentType.Body) {
			att._value = GeneratorValue(equipmentLevel, 1, 210, true);
		}
		else if(equipmentType == Equipment.EquipmentType.Head) {
			att._value = GeneratorValue(equipmentLevel, 1, 60, true);
		}
		else{
			att._value = GeneratorValue(equipmentLevel, 1, 30, true);
		}
		att._value = att._value * (1 + (star - 1) * 0.2f);
		return att;
	}
	
	public override float GetGs (EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 2;
	}
}
#endregion

#region 特殊模板
/// <summary>
/// Weight 10 and every single slot including both guard types; the value ignores level and star.
/// </summary>
public class AttTemplate_MF : EquipmentAttTemplate
{
	public AttTemplate_MF(){
		_weight = 10;
		_supportEquipment = (Equipment.EquipmentType.Head
		                     | Equipment.EquipmentType.Foot
		                     | Equipment.EquipmentType.Weapon_Phy
		                     | Equipment.EquipmentType.Weapon_Mag
		                     | Equipment.EquipmentType.Body
		                     | Equipment.EquipmentType.Ring
		                     | Equipment.EquipmentType.Neck
		                     | Equipment.EquipmentType.Shield
		                     | Equipment.EquipmentType.Guard_Weapon
		                     | Equipment.EquipmentType.Guard_Misc);
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_mf");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		// Uses a fixed Chinese label, while AttTemplate_Lucky reads the same attr_mf key through
		// Localization.
		equipmentAtt._attFullDesc = "幸运 " + equipmentAtt._value.ToString("#");
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		// Random.Range with int arguments excludes the upper bound, so this rolls a whole number
		// from 1 to 10.
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.MagicFind,
			_value = UnityEngine.Random.Range(1, 11)
		};
	}
	
	public override float GetGs (EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 12;
	}
}

/// <summary>
/// Weight 0, and its All mask excludes the guard slots; it rolls 1 to 5 since the int upper bound
/// is exclusive, scoring 20 per point.
/// </summary>
public class AttTemplate_Lucky : EquipmentAttTemplate
{
	public AttTemplate_Lucky(){
		_weight = 0;
		_supportEquipment = Equipment.EquipmentType.All;
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_mf");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = Localization.Get("attr_mf") + equipmentAtt._value.ToString("#");
	}

	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.Lucky,
			_value = UnityEngine.Random.Range(1, 6)
		};
	}
	
	public override float GetGs (EquipmentAtt equipmentAtt, int level)
	{
		return equipmentAtt._value * 20;
	}
}

/// <summary>
/// Skill bonus for rings and necklaces with weight 5 and minimum level 1. GeneratorValue with min 1
/// and max 2 yields a fractional value near 1 at low level and near 2 at level 60, rising past
/// that; f0 shows it rounded.
/// </summary>
public class AttTemplate_ActiveSkill : EquipmentAttTemplate
{
	public AttTemplate_ActiveSkill(){
		_weight = 5;
		_supportEquipment = Equipment.EquipmentType.Misc;

		_minLevel = 1;
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_active_skill");
		equipmentAtt._attExt = Localization.Get("attr_level_pre") + equipmentAtt._value.ToString("f0") + Localization.Get("attr_level_end");
		equipmentAtt._attFullDesc = Localization.Get("attr_spell_active_add") + equipmentAtt._value.ToString("#");
	}
	
	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		// At level 1 the varied level falls between 0 and 2 and is floored at 1, so the value is
		// at least 1 + 1/60 ≈ 1.02.
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.Active_Skill_Add,
			_value = GeneratorValue(equipmentLevel, 1, 2, true)
		};
	}
	public override float GetGs(EquipmentAtt equipmentAtt, int level){
		return equipmentAtt._value * 20;
	}
}

/// <summary>
/// Same roll as the active-skill template but at weight 1, scoring 40 per point.
/// </summary>
public class AttTemplate_PassiveSkill : EquipmentAttTemplate
{
	public AttTemplate_PassiveSkill(){
		_weight = 1;
		_supportEquipment = Equipment.EquipmentType.Misc;

		_minLevel = 1;
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_passive_skill");
		equipmentAtt._attExt = Localization.Get("attr_level_pre") + equipmentAtt._value.ToString("f0") + Localization.Get("attr_level_end");
		equipmentAtt._attFullDesc = Localization.Get("attr_spell_passive_add") + equipmentAtt._value.ToString("#");
	}
	
	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.Passive_Skill_Add,
			_value = GeneratorValue(equipmentLevel, 1, 2, true)
		};
	}
	
	public override float GetGs(EquipmentAtt equipmentAtt, int level){
		return equipmentAtt._value * 40;
	}
}

/// <summary>
/// Weight 1 and minimum level 12, so IsSupportLevel rejects lower items; scores 60 per point.
/// </summary>
public class AttTemplate_AllSkill : EquipmentAttTemplate
{
	public AttTemplate_AllSkill(){
		_weight = 1;
		_supportEquipment = Equipment.EquipmentType.Misc;

		_minLevel = 12;
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_all_skill");
		equipmentAtt._attExt = Localization.Get("attr_level_pre") + equipmentAtt._value.ToString("f0") + Localization.Get("attr_level_end");
		equipmentAtt._attFullDesc = Localization.Get("attr_spell_all_add") + equipmentAtt._value.ToString("#");
	}
	
	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.All_Skill_Add,
			_value = GeneratorValue(equipmentLevel, 1, 2, true)
		};
	}
	public override float GetGs(EquipmentAtt equipmentAtt, int level){
		return equipmentAtt._value * 60;
	}
}

/// <summary>
/// Guard-weapon-only chance attribute with weight 1 and minimum level 1, shown with one decimal and
/// a percent sign.
/// </summary>
public class AttTemplate_GuardChance : EquipmentAttTemplate
{
	public AttTemplate_GuardChance(){
		_weight = 1;
		_supportEquipment = Equipment.EquipmentType.Guard_Weapon;
		
		_minLevel = 1;
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("guard_attr_chance");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f1") + "%";
		equipmentAtt._attFullDesc = Localization.Get("guard_attr_chance") + equipmentAtt._value.ToString("#");
	}
	
	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		EquipmentAtt att = new EquipmentAtt();
		att._type = EquipmentAtt.EquipmentAttType.Guard_Chance;
		att._value = GeneratorValue(equipmentLevel, 1, 2, true);
		// Caps the value at 3, which the unvaried curve reaches at level 120 (1 + 120 * 1 / 60);
		// well below that the cap has no effect.
		att._value = Mathf.Min(3, att._value);
		return att;
	}
	public override float GetGs(EquipmentAtt equipmentAtt, int level){
		return equipmentAtt._value * 40;
	}
}

/// <summary>
/// Physical weapons only, weight 0, always exactly 1 regardless of level and star, scoring 60.
/// </summary>
public class AttTemplate_Bullet : EquipmentAttTemplate
{
	public AttTemplate_Bullet(){
		_weight = 0;
		_supportEquipment = Equipment.EquipmentType.Weapon_Phy;
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_bullet_add");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0");
		equipmentAtt._attFullDesc = Localization.Get("attr_bullet_desc") + equipmentAtt._value.ToString("#");
	}
	
	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.Bullet_Add,
			_value = 1
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level){
		return equipmentAtt._value * 60;
	}
}

/// <summary>
/// Extra-gold percentage on every single slot with weight 10; the curve gives 5% at level 0 and 10%
/// at level 60, and more beyond.
/// </summary>
public class AttTemplate_Gold : EquipmentAttTemplate
{
	public AttTemplate_Gold(){
		_weight = 10;
		_supportEquipment = (Equipment.EquipmentType.Head
		                     | Equipment.EquipmentType.Foot
		                     | Equipment.EquipmentType.Weapon_Phy
		                     | Equipment.EquipmentType.Weapon_Mag
		                     | Equipment.EquipmentType.Body
		                     | Equipment.EquipmentType.Ring
		                     | Equipment.EquipmentType.Neck
		                     | Equipment.EquipmentType.Shield
		                     | Equipment.EquipmentType.Guard_Weapon
		                     | Equipment.EquipmentType.Guard_Misc);
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_gold");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = Localization.Get("attr_extra_gold") + equipmentAtt._value.ToString("#") + "%";
	}
	
	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.Gold_Add,
			_value = GeneratorValue(equipmentLevel, 5, 10, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level){
		return equipmentAtt._value * 10;
	}
}

/// <summary>
/// Extra-experience percentage on the same slots as AttTemplate_Gold, from 1% at level 0 to 5% at
/// level 60.
/// </summary>
public class AttTemplate_Exp : EquipmentAttTemplate
{
	public AttTemplate_Exp(){
		_weight = 10;
		_supportEquipment = (Equipment.EquipmentType.Head
		                     | Equipment.EquipmentType.Foot
		                     | Equipment.EquipmentType.Weapon_Phy
		                     | Equipment.EquipmentType.Weapon_Mag
		                     | Equipment.EquipmentType.Body
		                     | Equipment.EquipmentType.Ring
		                     | Equipment.EquipmentType.Neck
		                     | Equipment.EquipmentType.Shield
		                     | Equipment.EquipmentType.Guard_Weapon
		                     | Equipment.EquipmentType.Guard_Misc);
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_exp");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = Localization.Get("attr_extra_exp") + equipmentAtt._value.ToString("#") + "%";
	}
	
	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.Exp_Add,
			_value = GeneratorValue(equipmentLevel, 1, 5, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level){
		return equipmentAtt._value * 10;
	}
}

/// <summary>
/// Armor and misc slots only, no weapons; 5 to 10 percent over levels 0 to 60, scoring 2 per point.
/// </summary>
public class AttTemplate_Thorns : EquipmentAttTemplate
{
	public AttTemplate_Thorns(){
		_weight = 10;
		_supportEquipment = (Equipment.EquipmentType.Head
		                     | Equipment.EquipmentType.Foot
		                     | Equipment.EquipmentType.Body
		                     | Equipment.EquipmentType.Ring
		                     | Equipment.EquipmentType.Neck
		                     | Equipment.EquipmentType.Shield);
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_thorns");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = Localization.Get("attr_thorns_desc") + equipmentAtt._value.ToString("#") + "%";
	}
	
	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.Thorns,
			_value = GeneratorValue(equipmentLevel, 5, 10, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level){
		return equipmentAtt._value * 2;
	}
}

/// <summary>
/// Head and neck only with weight 2; 1 to 3 percent over levels 0 to 60, scoring 24 per point.
/// </summary>
public class AttTemplate_AbsMagic : EquipmentAttTemplate
{
	public AttTemplate_AbsMagic(){
		_weight = 2;
		_supportEquipment = (Equipment.EquipmentType.Head | Equipment.EquipmentType.Neck);
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_magic_abs");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		equipmentAtt._attFullDesc = Localization.Get("attr_magic_abs_desc") + equipmentAtt._value.ToString("#") + "%";
	}
	
	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.Abs_Magic,
			_value = GeneratorValue(equipmentLevel, 1, 3, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level){
		return equipmentAtt._value * 24;
	}
}

/// <summary>
/// Physical weapons, guard weapons, rings and necklaces with weight 10; the chance runs from 10
/// percent at level 0 to 20 at level 60.
/// </summary>
public class AttTemplate_Stun : EquipmentAttTemplate
{
	public AttTemplate_Stun(){
		_weight = 10;
		_supportEquipment = (Equipment.EquipmentType.Weapon_Phy
		                     | Equipment.EquipmentType.Guard_Weapon
		                     | Equipment.EquipmentType.Neck
		                     | Equipment.EquipmentType.Ring);
	}
	
	public override void FillEquipmentAtt(EquipmentAtt equipmentAtt)
	{
		base.FillEquipmentAtt(equipmentAtt);
		equipmentAtt._attDesc = Localization.Get("attr_stun");
		equipmentAtt._attExt = equipmentAtt._value.ToString("f0") + "%";
		// The full text places the value between two localized pieces rather than appending a
		// suffix.
		equipmentAtt._attFullDesc = Localization.Get("attr_attack_pre") + equipmentAtt._value.ToString("#") + Localization.Get("attr_stun_end");
	}
	
	public override EquipmentAtt Generator(int equipmentLevel, int star, Equipment.EquipmentType equipmentType)
	{
		return new EquipmentAtt() {
			_type = EquipmentAtt.EquipmentAttType.Stun,
			_value = GeneratorValue(equipmentLevel, 10, 20, true)
		};
	}

	public override float GetGs(EquipmentAtt equipmentAtt, int level){
		return equipmentAtt._value * 12;
	}
}
#endregion

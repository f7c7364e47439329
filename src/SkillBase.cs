/*
 * Holds one skill's settings and turns them into level-scaled numbers, localized color-tagged text
 * and a timed visual effect. Each stat follows one linear rule: a base plus the effective level
 * (_currentLevel + _tempLevel) times a per-level addition, and the Next variants use one level
 * more; some results are then doubled by flags. GetDesc builds the tooltip by sending the Current
 * values for the present level and the Next values for the following level through GetDescByType,
 * which picks a localized label and number format for each SkillType. PlayEffect is a coroutine
 * that can move the owner onto the target, spawns the effect prefab and waits. For Trans_wolf, the
 * name, description and icon switch to their "2" variants while the hero at index 13 of
 * DataControl.Instance._heros has _state._isWolf set.
 */
using UnityEngine;
using System.Collections;

public class SkillBase : MonoBehaviour {
    /// <summary>
    /// Returns the localized name. A Trans_wolf skill reads the key with "2" appended while the
    /// hero at index 13 of DataControl.Instance._heros has _state._isWolf set. That check casts the
    /// entry with "as HeroBase" and then reads _state, so it needs that slot to hold a HeroBase.
    /// </summary>
    public string GetName() {
        if(_type == SkillType.Trans_wolf && (DataControl.Instance._heros[13] as HeroBase)._state._isWolf) return Localization.Get(_name + "2");
        return Localization.Get(_name);
    }
	/// <summary>
	/// A skill counts as active only when the stored level plus the temporary bonus level is above
	/// zero. Skills whose levels add up to zero get no current-level lines in GetDesc either.
	/// </summary>
	public bool isActive(){
		return _currentLevel + _tempLevel > 0;
	}
	/// <summary>
	/// Uses the linear level rule, then doubles the result when _doubleValue is set. For example,
	/// _value 10, _valueAddition 5, _currentLevel 2 and _tempLevel 1 give 10 + 3 * 5 = 25, or 50
	/// when doubled. At level 0 the result is just _value, doubled or not.
	/// </summary>
	public float GetCurrentValue(){
        float val = _value + (_currentLevel + _tempLevel) * _valueAddition;
        if(_doubleValue) val *= 2;
        return val;
	}
	/// <summary>
	/// Gives the value for one level above the effective level. GetDesc uses it for the next-level
	/// block, and it applies the same _doubleValue rule, so the current and next lines stay
	/// comparable.
	/// </summary>
	private float GetNextValue(){
        float val = _value + (_currentLevel + _tempLevel + 1) * _valueAddition;
        if (_doubleValue) val *= 2;
        return val;
	}
    /// <summary>
    /// Computes the secondary effect's amount with the same rule, using its own base, per-level
    /// addition and doubling flag. GetDesc passes this number for both the value and effectValue
    /// arguments when it describes _effectType.
    /// </summary>
    public float GetCurrentEffectValue() {
        float val = _effectValue + (_currentLevel + _tempLevel) * _effectValueAddition;
        if (_doubleEffectValue) val *= 2;
        return val;
    }
    /// <summary>
    /// Next-level version of the effect value. It uses effective level + 1 and the same
    /// _doubleEffectValue doubling.
    /// </summary>
    private float GetNextEffectValue() {
        float val = _effectValue + (_currentLevel + _tempLevel + 1) * _effectValueAddition;
        if (_doubleEffectValue) val *= 2;
        return val;
    }
    /// <summary>
    /// Returns 0 at once for Active skills while a battle is running with _noManaCost set on
    /// BattleControl.Instance. Otherwise the cost is _manaCostBase plus effective level times
    /// _manaCost, doubled by _doubleCost and doubled again by the Double_mana_cost map buffer. For
    /// example, base 10, step 3 and level 3 give 19, then 38, then 76 with both doublings. The int
    /// math can overflow only with very large settings.
    /// </summary>
    public int GetCurrentManaCost() {
        if (BattleControl.Instance._inBattle && BattleControl.Instance._noManaCost && _castType == SkillCastType.Active) return 0;
        int val =  _manaCostBase + (_currentLevel + _tempLevel) * _manaCost;
        if (_doubleCost) val *= 2;
        // This doubling stacks on top of _doubleCost, so with both in force the level-based cost
        // is multiplied by four.
        if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Double_mana_cost)) val *= 2;
        return val;
    }
    /// <summary>
    /// The bullet cost is a flat field. It does not scale with level and no flag doubles it.
    /// </summary>
    public int GetCurrentBulletCost() {
        return _bulletCost;
    }
    /// <summary>
    /// Next-level cost for the tooltip. Unlike GetCurrentManaCost, it applies only _doubleCost:
    /// there is no battle free-cost check and no map-buffer doubling.
    /// </summary>
    private int GetNextManaCost() {
        int val = _manaCostBase + (_currentLevel + _tempLevel + 1) * _manaCost;
        if (_doubleCost) val *= 2;
        return val;
    }
    /// <summary>
    /// Linear duration with no doubling flag. GetDesc shows a duration line only when this is
    /// positive, so a base and an addition that sum to 0 or less hide the line.
    /// </summary>
    public float GetCurrentDuration(){
		return _durationBase + (_currentLevel + _tempLevel) * _durationAddition;
	}
	private float GetNextDuration(){
		return _durationBase + (_currentLevel + _tempLevel + 1) * _durationAddition;
	}

	/// <summary>
	/// Chance uses the same linear rule. GetDescByType shows it in place of the value for Stun,
	/// Blindness, Slow, Stone, Frozen, Stay and Add_bullet_if_killone, and as a second line for
	/// Attack_addition_time.
	/// </summary>
	public float GetCurrentChance(){
		return _chanceBase + (_currentLevel + _tempLevel) * _chanceAddition;
	}
	private float GetNextChance(){
		return _chanceBase + (_currentLevel + _tempLevel + 1) * _chanceAddition;
	}
	/// <summary>
	/// Adds _learnLevel to _currentLevel only; _tempLevel is left out. The float result is what
	/// GetDesc prints as the learn level for the next upgrade. For example, _currentLevel 3 and
	/// _learnLevel 5 give 8.
	/// </summary>
	public float GetCurrentLearnLevel(){
		return _currentLevel + _learnLevel;
	}
	/// <summary>
	/// GetFullName maps these cast types to a label, and GetCurrentManaCost uses Active to decide
	/// whether the battle free-cost setting applies.
	/// </summary>
	public enum SkillCastType{
		None,
		Active,
		Manual,
		Passive,
		Start,
		Lightring,
		UnderAttack,
	}
	/// <summary>
	/// Each member chooses a label and number layout in GetDescByType, both for _type and for
	/// _effectType. Members with no case there produce only a line break in the description.
	/// </summary>
	public enum SkillType{
		None,
		Add_hp,
		Add_hp_percent,
		Add_mp,
		Add_mp_percent,
		Recover_hp,
		Recover_mp,
		Add_def,
		Add_def_percent,
		Add_def_magic,
		Add_def_percent_magic,
		Add_attack,
		Add_attack_percent,
		Add_attack_magic,
		Add_attack_percent_magic,
		Add_double_attack,
		Add_double_attack_value,
		Add_double_attack_magic,
        Add_double_attack_value_magic,
		Add_speed_percent,
		Add_gold,
		Add_mf,
		Add_mf_percent,
		Add_rate,
		Add_block,
		Add_dodge,
        Reduce_manacost,
		Add_attack_once,
		Add_all,
		Abs_all_damage,
		Abs_phy_damage,
        Abs_magic_damage,
		Reduce_all_damage,
		Reduce_phy_damage,
        Reduce_magic_damage,
		Reduce_all_damage_percent,
		Reduce_phy_damage_percent,
        Reduce_magic_damage_percent,
		Thorns,
		Thorns_percent,
		Stun,
        Slow,
        Stone,
		Frozen,
        Poisoning,
		Stay,
		De_attack,
		De_attack_percent,
		De_attack_magic,
        De_attack_percent_magic,
        De_def,
		De_def_percent,
		De_def_magic,
        De_def_percent_magic, 
		De_speed,
		De_speed_percent,
        De_act,
        De_act_pecent,
		Phy_attack,
		Phy_attack_times,
		Magic_attack,
        Magic_attack_times,
		Heal,
		Remove_all_debuffer,
        Remove_one_debuffer,
		Recover_hp_percent,
		Recover_mp_percent,
        De_def_magic_if_double,
        Add_speed_if_killone,
        Add_attack_all_percent,
        Thorns_baseon_def,
        Abs_phy_baseon_def,
        Recover_hp_under_attack,
        Recover_hp_under_attack_percent,
		Attack_addition_time,
        Ignore_def,
        Heal_mana,
        Add_all_speed_when_attack,
        Add_ep_speed,
        Magic_attack_steal,
        Magic_attack_heal,
        Poisoning_under_attack,
        Recover_when_enemy_die,
        Recover_when_enemy_die_percent,
        Add_equipment_count,
        Blindness,
        Immune_all,
        Immune_some,
        Phy_attack_add_magic,
        Abs_phy_damage_baseon_magic,
        Abs_magic_damage_baseon_magic,
        Add_speed,
        Add_double_value_if_killone,
        Add_attack_with_low_hp,
        Phy_attack_strikeback,
        Phy_attack_reducehp,
        Add_act_if_magic_double,
        Add_mana_huanxing,
        Add_act,
        Mifa_nengliang,
        Phy_attack_lowhp_double,
        Add_bullet,
        Add_bullet_if_killone,
        Forbid_magic,
        All_bullet,
        Fuhuo,
        Guard_Protect,
        Guard_Add_attack,
        Guard_Add_attack_percent,
        Guard_Add_attack_magic,
        Guard_Add_attack_percent_magic,
        Guard_Add_double_attack,
        Guard_Add_double_attack_value,
        Guard_Add_double_attack_magic,
        Guard_Add_double_attack_value_magic,
        Recover_hp_under_attack_shield,
        Magic_attack_act,
        Add_double_value,
        Recover_act_under_attack,
        Recover_hp_when_dead,
        Guard_Add_gold,
        Guard_Add_mf,
        Guard_Add_exp,
        Guard_Add_chance,
        Add_guard_chance,
        Add_attack_with_high_hp,
        Trans_wolf,
        Phy_magic_attack,
        Magic_phy_attack,
        Add_attack_percent_Add_double_attack_value,
    }
    public enum TargetType {
        None,
        Self,
        One_lowhp_friend,
        Front_friends,
        All_friends,
        Range_enemies,
        Sector_enemies,
        One_front_enemy,
        Front_enemies,
        All_enemies,
        One_lowhp_enemy,
        One_hasdebuffer_friend,
        Back_enemies,
        One_random_enemy,
        One_front_friend,
        Random_count_enemy,
        One_lowdef_enemy,
        Random_Range_enemies,
        Two_lowhp_friend,
        One_dead_friend,
    }
	/// <summary>
	/// PlayEffect reads this. Both Appear types move the owner onto the target before the effect
	/// and back afterwards, while NoMove leaves the owner in place.
	/// </summary>
	public enum MoveType{
		NoMove,
		AppearFromUp,
		AppearFromDown,
	}
    public enum EffectPosType {
        SingleTarget,
        MultiTarget,
        FixPos_EnemyAll,
        FixPos_HeroAll,
        MultiTarget_Delay,
    }
    /// <summary>
    /// When set, GetDesc adds the localized _descEnhance text under the main description, but only
    /// if _descEnhance is not null.
    /// </summary>
    public bool _enhance;
	public TargetType _targetType;
	public SkillCastType _castType;
	/// <summary>
	/// _currentLevel and _tempLevel are always added together to get the effective level used by
	/// every stat getter. Only _currentLevel is compared with _maxLevel and used for the learn
	/// level.
	/// </summary>
	public int _currentLevel;
	public int _maxLevel;
	public int  _tempLevel;
	public int _learnLevel;
	public SkillType _type;
	/// <summary>
	/// Base primary value and its per-level step, read by GetCurrentValue and GetNextValue.
	/// </summary>
	public float _value;
	public float _valueAddition;
	/// <summary>
	/// Optional second SkillType. When it is not None, GetDesc describes it on its own line using
	/// the effect value.
	/// </summary>
	public SkillType _effectType;
	public float _effectValue;
	public float _effectValueAddition;
	public string _name;
	public string _desc;
	public string _descEnhance;
	public string _iconName;
	public float _chanceBase;
	public float _chanceAddition;
	public float _durationBase;
	public float _durationAddition;
	/// <summary>
	/// Per-level mana step. The base part is _manaCostBase, declared on the next line.
	/// </summary>
	public int _manaCost;
	public int _manaCostBase;
    public int _bulletCost;
    public float valueRatio = 1;
	public bool _isMelee;
	/// <summary>
	/// Prefab that PlayEffect instantiates. It must carry an EffectSingleTarget component, because
	/// PlayEffect reads that component without a null check.
	/// </summary>
	public GameObject _effect_obj;
	public int _actionCount = 1;
	public MoveType _movetype;
	public string skillSound;
	public float skillSoundDelay;
	public string hitSound;
	public float hitSoundDelay;
	/// <summary>
	/// These three flags double the mana cost, the primary value and the effect value respectively,
	/// in both the Current and Next getters.
	/// </summary>
	public bool _doubleCost;
	public bool _doubleValue;
    public bool _doubleEffectValue;
    public bool _dontAddCost;
    public bool _halfEp;
    public bool _halfAct;
    public EffectPosType _effect_pos_type;
	//Color
	private string valueColor = "[00CF00FF]";
	private string normalColor = "[9F8E81FF]";
	
	/// <summary>
	/// Sets _maxLevel to 10 as its starting value. GetDesc compares _currentLevel against it to
	/// decide whether another level can be learned.
	/// </summary>
	public SkillBase(){
		_maxLevel = 10;
	}

	/// <summary>
	/// Produces "name (label)". Lightring gets an empty label on purpose, and None and UnderAttack
	/// have no case, so they also end up as "name ()".
	/// </summary>
	public string GetFullName(){
		string cast_type = string.Empty;
		switch(_castType){
		case SkillCastType.Active:
			cast_type = Localization.Get("skill_type_active");
			break;
		case SkillCastType.Passive:
			cast_type = Localization.Get("skill_type_passive");
			break;
		case SkillCastType.Start:
			cast_type = Localization.Get("skill_type_start");
			break;
		case SkillCastType.Manual:
			cast_type = Localization.Get("skill_type_manual");
			break;
		case SkillCastType.Lightring:
			cast_type = string.Empty;
			break;
		}
		return GetName() + " (" + cast_type + ")";
	}
	/// <summary>
	/// Builds one block of text for a skill type: a localized label followed by the number in
	/// valueColor. Percent types append "%" before switching back to normalColor, and flat types
	/// have no suffix. The block always ends with "\n", so an unhandled type still adds one empty
	/// line. The effectValue parameter is printed only by Phy_attack_times and Magic_attack_times,
	/// as the hit count.
	/// </summary>
	private string GetDescByType(SkillType type, float value, float effectValue, float chance){
		string desc = string.Empty;
		switch(type){
		case SkillType.Add_hp:
			desc = Localization.Get("skill_detail_add_hp");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.Add_hp_percent:
			desc = Localization.Get("skill_detail_add_hp");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_mp:
			desc = Localization.Get("skill_detail_add_mp");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.Add_mp_percent:
			desc = Localization.Get("skill_detail_add_mp");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Recover_hp:
			desc = Localization.Get("skill_detail_recover_hp");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.Recover_mp:
			desc = Localization.Get("skill_detail_recover_mp");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.Add_mana_huanxing:
			desc = Localization.Get("skill_detail_recover_mp");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_bullet:
			desc = Localization.Get("skill_detail_add_bullet");
			desc += valueColor + value + normalColor;
			desc += Localization.Get("skill_detail_add_bullet_mei");
			break;
		case SkillType.Recover_hp_percent:
			desc = Localization.Get("skill_detail_recover_hp");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		// Unlike most percent cases, normalColor is added before "%", so here the percent sign
		// appears in the body color rather than the value color.
		case SkillType.Recover_mp_percent:
			desc = Localization.Get("skill_detail_recover_mp");
			desc += valueColor + value + normalColor;
			desc += "%";
			break;
        case SkillType.Fuhuo:
            desc = Localization.Get("skill_detail_recover_hp");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Add_attack_magic:
			desc = Localization.Get("skill_detail_add_magic_attack");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.Add_attack_percent_magic:
			desc = Localization.Get("skill_detail_add_magic_attack");
            desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_attack:
            desc = Localization.Get("skill_detail_add_phy_attack");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
        // Both lines print the same value. For example, 20 becomes a 20% physical attack line and
        // a 20% crit-value line.
        case SkillType.Add_attack_percent_Add_double_attack_value:
            desc = Localization.Get("skill_detail_add_phy_attack");
            desc += valueColor + value;
            desc += "%" + normalColor + "\n";
            desc += Localization.Get("skill_detail_add_double_attack_value");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
		case SkillType.Add_attack_percent://Add percent
            desc = Localization.Get("skill_detail_add_phy_attack");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
		case SkillType.Add_attack_all_percent://Add percent
			desc = Localization.Get("skill_detail_add_phy_attack");
			desc += valueColor + value;
			desc += "%" + normalColor + "\n";
			desc += Localization.Get("skill_detail_add_magic_attack");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_def_magic://Add
            desc = Localization.Get("skill_detail_add_magic_def");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.Add_def_percent_magic:
            desc = Localization.Get("skill_detail_add_magic_def");
            desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_def://Add
            desc = Localization.Get("skill_detail_add_def");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.Add_def_percent://Add
            desc = Localization.Get("skill_detail_add_def");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_double_attack:
            desc = Localization.Get("skill_detail_add_double_attack");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_double_attack_value:
            desc = Localization.Get("skill_detail_add_double_attack_value");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_double_attack_magic:
			desc = Localization.Get("skill_detail_add_double_magic");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.Add_double_attack_value_magic:
            desc = Localization.Get("skill_detail_add_double_value_magic");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
		case SkillType.Add_double_value:
			desc = Localization.Get("skill_detail_add_double_value");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_speed_percent:
            desc = Localization.Get("skill_detail_add_speed");
            desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.Add_speed:
            desc = Localization.Get("skill_detail_add_speed");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        // The second line shows half of value. For example, 120 prints as 120% physical and 60%
        // magic. The value is a float, so 45 gives 22.5.
        case SkillType.Phy_magic_attack:
            desc = Localization.Get("skill_detail_phy_attack");
            desc += valueColor + value;
            desc += "%" + normalColor + "\n";
            desc += Localization.Get("skill_detail_magic_attack");
            desc += valueColor + (value / 2);
            desc += "%" + normalColor;
            break;
        // Mirror of Phy_magic_attack: the magic line shows the full value and the physical line
        // shows value / 2.
        case SkillType.Magic_phy_attack:
            desc = Localization.Get("skill_detail_magic_attack");
            desc += valueColor + value;
            desc += "%" + normalColor + "\n";
            desc += Localization.Get("skill_detail_phy_attack");
            desc += valueColor + (value / 2);
            desc += "%" + normalColor;
            break;
		case SkillType.Phy_attack:
			desc = Localization.Get("skill_detail_phy_attack");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.Phy_attack_lowhp_double:
            desc = Localization.Get("skill_detail_phy_attack");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Phy_attack_reducehp:
            desc = Localization.Get("skill_detail_phy_attack");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Phy_attack_strikeback:
            desc = Localization.Get("skill_detail_phy_attack");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
		case SkillType.Magic_attack:
            desc = Localization.Get("skill_detail_magic_attack");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.Magic_attack_act:
            desc = Localization.Get("skill_detail_magic_attack");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
		// The second line prints effectValue as the number of hits, with no percent sign. This is
		// where the effectValue parameter matters.
		case SkillType.Phy_attack_times:
            desc = Localization.Get("skill_detail_phy_attack");
			desc += valueColor + value;
			desc += "%" + normalColor + "\n";
            desc += Localization.Get("skill_detail_attack_times");
			desc += valueColor + effectValue + normalColor;
			break;
        case SkillType.Magic_attack_times:
            desc = Localization.Get("skill_detail_magic_attack");
            desc += valueColor + value;
            desc += "%" + normalColor + "\n";
            desc += Localization.Get("skill_detail_attack_times");
            desc += valueColor + effectValue + normalColor;
            break;
		case SkillType.Add_rate://Constant
            desc = Localization.Get("skill_detail_add_rate");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.Add_block://Constant
            desc = Localization.Get("skill_detail_add_block");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
		case SkillType.Add_dodge://Constant
            desc = Localization.Get("skill_detail_add_dodge");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_gold://Percent
			desc = Localization.Get("skill_detail_add_gold");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_mf:
			desc = Localization.Get("skill_detail_add_mf");
			desc += valueColor + value + normalColor;
			break;
		case SkillType.Add_mf_percent:
			desc = Localization.Get("skill_detail_add_mf");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.De_attack_magic://Constant
            desc = Localization.Get("skill_detail_sub_magic_attack");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.De_attack_percent_magic:
            desc = Localization.Get("skill_detail_sub_magic_attack");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.De_attack://Constant
            desc = Localization.Get("skill_detail_sub_attack");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.De_attack_percent:
            desc = Localization.Get("skill_detail_sub_attack");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.De_def_magic://Constant
            desc = Localization.Get("skill_detail_sub_magic_def");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.De_def_percent_magic:
            desc = Localization.Get("skill_detail_sub_magic_def");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.De_def://Constant
            desc = Localization.Get("skill_detail_sub_def");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.De_def_percent:
            desc = Localization.Get("skill_detail_sub_def");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.De_speed://Constant
            desc = Localization.Get("skill_detail_sub_speed");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.De_speed_percent:
            desc = Localization.Get("skill_detail_sub_speed");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.De_act:
            desc = Localization.Get("skill_detail_sub_act");
            desc += valueColor + value + normalColor;
            desc += string.Empty;
            break;
        case SkillType.Add_act:
            desc = Localization.Get("skill_detail_add_act");
            desc += valueColor + value + normalColor;
            desc += string.Empty;
            break;
		case SkillType.De_act_pecent:
			desc = Localization.Get("skill_detail_sub_act");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		// Stun and the other status cases below show chance, not value. A skill of this type with
		// zero chance settings therefore shows 0% whatever its value.
		case SkillType.Stun://Chance
			desc = Localization.Get("skill_detail_stun");
			desc += valueColor + chance;
			desc += "%" + normalColor;
			break;
        case SkillType.Blindness://Chance
            desc = Localization.Get("skill_detail_blind");
            desc += valueColor + chance;
            desc += "%" + normalColor;
            break;
		case SkillType.Slow://Chance
            desc = Localization.Get("skill_detail_slow");
			desc += valueColor + chance;
			desc += "%" + normalColor;
			break;
		case SkillType.Stone://Chance
			desc = Localization.Get("skill_detail_stone");
			desc += valueColor + chance;
			desc += "%" + normalColor;
			break;
		case SkillType.Frozen://Chance
			desc = Localization.Get("skill_detail_frozen");
			desc += valueColor + chance;
			desc += "%" + normalColor;
			break;
		case SkillType.Poisoning://Poison damage
            desc = Localization.Get("skill_detail_poison");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		// Stay uses the heal label but prints the chance, while Heal right below prints the value.
		case SkillType.Stay:
            desc = Localization.Get("skill_detail_heal");
			desc += valueColor + chance;
			desc += "%" + normalColor;
			break;
		case SkillType.Heal:
            desc = Localization.Get("skill_detail_heal");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Heal_mana:
            desc = Localization.Get("skill_detail_heal_mana");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		// The remove-debuffer cases add only a label, with no number.
		case SkillType.Remove_all_debuffer://Debuffer remove
			desc = Localization.Get("skill_detail_remove_debuffer");
			break;
        case SkillType.Remove_one_debuffer://Debuffer remove
            desc = Localization.Get("skill_detail_remove_one_debuffer");
            break;
        case SkillType.Reduce_manacost:
            desc = Localization.Get("skill_detail_reduce_manacost");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Add_attack_once:
			desc = Localization.Get("skill_detail_add_attack_once");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
		case SkillType.Add_all:
			desc = Localization.Get("skill_detail_add_all");
			desc += valueColor + value;
			desc += "%" + normalColor;
            break;
        case SkillType.Abs_phy_damage_baseon_magic://Percent
            desc = Localization.Get("skill_detail_abs_damage");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Abs_magic_damage_baseon_magic://Percent
            desc = Localization.Get("skill_detail_abs_damage");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Recover_hp_under_attack_shield:
            desc = Localization.Get("skill_detail_recover_hp_baseon_magic");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
		case SkillType.Abs_all_damage:
			desc = Localization.Get("skill_detail_abs_damage");
            desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.Abs_phy_damage:
            desc = Localization.Get("skill_detail_abs_phy_damage");
            desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
        case SkillType.Abs_magic_damage:
            desc = Localization.Get("skill_detail_abs_magic_damage");
            desc += valueColor + value + normalColor;
            desc += string.Empty;
            break;
        case SkillType.Reduce_all_damage:
            desc = Localization.Get("skill_detail_reduce_damage");
            desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
        case SkillType.Reduce_phy_damage:
            desc = Localization.Get("skill_detail_reduce_phy_damage");
            desc += valueColor + value + normalColor;
            desc += string.Empty;
            break;
        case SkillType.Reduce_magic_damage:
            desc = Localization.Get("skill_detail_reduce_magic_damage");
            desc += valueColor + value + normalColor;
            desc += string.Empty;
            break;
        case SkillType.Reduce_all_damage_percent:
			desc = Localization.Get("skill_detail_reduce_damage");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.Reduce_phy_damage_percent:
            desc = Localization.Get("skill_detail_reduce_phy_damage");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.Reduce_magic_damage_percent:
            desc = Localization.Get("skill_detail_reduce_magic_damage");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
		case SkillType.Thorns://Constant
			desc = Localization.Get("skill_detail_thorns");
			desc += valueColor + value + normalColor;
			desc += string.Empty;
			break;
		case SkillType.Thorns_percent:
			desc = Localization.Get("skill_detail_thorns");
			desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.De_def_magic_if_double:
            desc = Localization.Get("skill_detail_sub_magic_def");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Add_act_if_magic_double:
            desc = Localization.Get("skill_detail_add_act");
            desc += valueColor + value + normalColor;
            desc += string.Empty;
            break;
        case SkillType.Add_speed_if_killone:
            desc = Localization.Get("skill_detail_add_speed");
            desc += valueColor + value;
			desc += "%" + normalColor;
			break;
        case SkillType.Add_double_value_if_killone:
            desc = Localization.Get("skill_detail_add_double_attack_value");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Add_bullet_if_killone:
            desc = Localization.Get("skill_detail_add_buttle_chance");
            desc += valueColor + chance;
            desc += "%" + normalColor;
            break;
        case SkillType.Add_all_speed_when_attack:
            desc = Localization.Get("skill_detail_add_speed");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Thorns_baseon_def:
            desc = Localization.Get("skill_detail_thorns_baseon_def");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Abs_phy_baseon_def:
            desc = Localization.Get("skill_detail_abs_phy_baseon_def");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Recover_act_under_attack:
            desc = Localization.Get("skill_detail_add_act");
            desc += valueColor + value + normalColor;
            desc += string.Empty;
            break;
        case SkillType.Recover_hp_when_dead:
            desc = Localization.Get("skill_detail_recover_hp");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Recover_hp_under_attack:
            desc = Localization.Get("skill_detail_recover_hp");
            desc += valueColor + value + normalColor;
            desc += string.Empty;
            break;
        case SkillType.Recover_hp_under_attack_percent:
            desc = Localization.Get("skill_detail_recover_hp");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Poisoning_under_attack:
            desc = Localization.Get("skill_detail_poison_baseon_magic_def");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Attack_addition_time:
            desc = Localization.Get("skill_detail_phy_attack");
            desc += valueColor + value;
            desc += "%" + normalColor + "\n";
            desc += Localization.Get("skill_detail_addition_attack");
            desc += valueColor + chance;
            desc += "%" + normalColor;
            break;
        case SkillType.Add_ep_speed:
            desc = Localization.Get("skill_detail_add_ep_speed");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Magic_attack_steal:
            desc = Localization.Get("skill_detail_magic_attack");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Magic_attack_heal:
            desc = Localization.Get("skill_detail_magic_attack");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        // The second line shows a tenth of the same value as mana. For example, 50 gives 50 health
        // and 5 mana; float division keeps fractions, so 25 gives 2.5.
        case SkillType.Recover_when_enemy_die:
            desc = Localization.Get("skill_detail_recover_hp");
            desc += valueColor + value + normalColor;
            desc += "\n";
            desc += Localization.Get("skill_detail_recover_mp");
            desc += valueColor + value / 10 + normalColor;
            desc += string.Empty;
            break;
        case SkillType.Recover_when_enemy_die_percent:
            desc = Localization.Get("skill_detail_recover_hp");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Phy_attack_add_magic:
            desc = Localization.Get("skill_detail_phy_add_magic_damage");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        // Shows the value times ten, formatted with no decimals. For example, 1.5 is printed as
        // "15%".
        case SkillType.Add_attack_with_low_hp:
            desc = Localization.Get("skill_detail_add_phy_attack");
            desc += valueColor + (value * 10).ToString("f0");
            desc += "%" + normalColor;
            break;
        case SkillType.Add_attack_with_high_hp:
            desc = Localization.Get("skill_detail_add_attack");
            desc += valueColor + (value * 10).ToString("f0");
            desc += "%" + normalColor;
            break;
        // The second line caps the extra cost at 25. For example, value 80 gives 80 / 8 = 10,
        // while value 240 gives 30, which is shown as 25.
        case SkillType.Mifa_nengliang:
            desc = Localization.Get("skill_detail_mifa_add_magic");
            desc += valueColor + value;
            desc += "%" + normalColor + "\n";
            desc += Localization.Get("skill_detail_mifa_add_cost");
            // Mathf.Min keeps the displayed cost percentage from going over 25 however large value
            // grows.
            float val_cost = Mathf.Min(25, value / 8);
            desc += valueColor + val_cost;
            desc += "%" + normalColor;
            break;
        case SkillType.All_bullet:
            desc = Localization.Get("skill_detail_phy_attack");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        case SkillType.Add_guard_chance:
            desc = Localization.Get("skill_detail_guard_chance");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        // Trans_wolf uses the hp label with a percent value. GetName, GetDesc and GetIconName
        // handle the wolf-form text swaps.
        case SkillType.Trans_wolf:
            desc = Localization.Get("skill_detail_add_hp");
            desc += valueColor + value;
            desc += "%" + normalColor;
            break;
        // Types with no case leave desc empty, so the caller gets only the trailing "\n".
        default:
			break;
		}
		desc += "\n";
		return desc;
	}
	/// <summary>
	/// Builds the full tooltip in a fixed order: main description, optional enhance line, current
	/// level block, next level header with either a max-level warning or the learn level, then
	/// next-level stats. Current-level stats appear only when the effective level is above zero, so
	/// an unlearned skill shows its level as 0 and goes straight to the next level.
	/// </summary>
	public string GetDesc(){
		string desc = string.Empty;
        // _desc + 2 adds the digit to the key string, giving the same "2" variant key that GetName
        // builds for the wolf form.
        if (_type == SkillType.Trans_wolf && (DataControl.Instance._heros[13] as HeroBase)._state._isWolf) desc += "[F6C679FF]" + Localization.Get(_desc + 2) + normalColor + "\n";
        else desc += "[F6C679FF]" + Localization.Get(_desc) + normalColor + "\n";
        if (_enhance && _descEnhance != null) desc += "[FF8000FF]" + Localization.Get(_descEnhance) + normalColor + "\n";
        desc += "\n";
		// The level shown includes _tempLevel, so a temporary bonus raises the displayed level
		// above the learned one.
		desc += Localization.Get("skill_detail_current_level") + valueColor + (_currentLevel + _tempLevel) + normalColor + "\n";
        if (_currentLevel + _tempLevel > 0) {
            if (_type != SkillType.None) desc += GetDescByType(_type, GetCurrentValue(), GetCurrentEffectValue(), GetCurrentChance());
            if (_effectType != SkillType.None) {
                // The effect type is described with the effect value as its main number, because
                // GetCurrentEffectValue is passed in both value slots.
                desc += GetDescByType(_effectType, GetCurrentEffectValue(), GetCurrentEffectValue(), GetCurrentChance());
            }
            if (GetCurrentDuration() > 0) desc += Localization.Get("skill_detail_duration") + valueColor + GetCurrentDuration() + normalColor + Localization.Get("common_sec") + "\n";
            // This reads the live cost, so in a free-cost battle an Active skill shows no mana
            // line, and the map buffer doubling is included in the number shown.
            if (GetCurrentManaCost() > 0) desc += Localization.Get("skill_detail_manacost") + valueColor + GetCurrentManaCost() + normalColor + "\n";
        }
        desc += "\n";
		desc += Localization.Get("skill_detail_next_level") + valueColor + (_currentLevel + _tempLevel + 1) + normalColor;
		// Only _currentLevel is compared with _maxLevel, so a temporary bonus does not bring up
		// the cannot-level-up warning. The next-level stat lines below are still added after the
		// warning.
		if(_currentLevel >= _maxLevel){
			desc += "\n[ff7700]" + Localization.Get("skill_detail_cant_levelup") + normalColor + "\n\n";
		}else{
			desc += "\n" + Localization.Get("skill_detail_learn_level") + valueColor + GetCurrentLearnLevel() + normalColor + "\n\n";
		}
		if(_type != SkillType.None){
            desc += GetDescByType(_type, GetNextValue(), GetNextEffectValue(), GetNextChance());
		}
		if(_effectType != SkillType.None){
            desc += GetDescByType(_effectType, GetNextEffectValue(), GetNextEffectValue(), GetNextChance());
        }
		if(GetNextDuration() > 0) desc += Localization.Get("skill_detail_duration") + valueColor + GetNextDuration() + normalColor + Localization.Get("common_sec") + "\n";
		// The line's presence depends on the current cost being positive, while the printed number
		// comes from GetNextManaCost, which skips the battle and map-buffer adjustments.
		if(GetCurrentManaCost() > 0) desc += Localization.Get("skill_detail_manacost") + valueColor + GetNextManaCost() + normalColor + "\n";
		return desc;
	}

	//Play Effect
	public IEnumerator PlayEffect(Transform skill_owner, Transform target, Vector3 pre_pos, bool need_goback = true, bool need_goup = true){
		// For the Appear move types, the owner fades to transparent. It can first rise 0.1 above
		// pre_pos and wait 0.3 seconds, then jumps to 0.15 above or below the target, fades back
		// in and slides onto the target over 0.25 seconds. The move toward the target sets z to
		// -0.1, which places the owner slightly in front of it.
		if(_movetype == MoveType.AppearFromUp || _movetype == MoveType.AppearFromDown){
			TweenColor.Begin(skill_owner.gameObject, 0.15f, new Color(1f,1f,1f,0));
			// need_goup = false skips the rise and its 0.3 second wait, so the owner jumps to the
			// target position while the fade-out is still running.
			if(need_goup){
				iTween.MoveTo(skill_owner.gameObject, iTween.Hash("position", pre_pos + new Vector3(0,0.1f,0), "time", 0.15f, "easetype", iTween.EaseType.easeOutSine));
				yield return new WaitForSeconds(0.3f);
			}
			// The offset sign depends on the type: AppearFromUp starts above the target and
			// AppearFromDown starts below it, then the slide brings the owner onto the target.
			skill_owner.position = target.position + new Vector3(0, (_movetype == MoveType.AppearFromUp)?0.15f:-0.15f, 0);
			TweenColor.Begin(skill_owner.gameObject, 0.25f, new Color(1f,1f,1f,1));
			iTween.MoveTo(skill_owner.gameObject, iTween.Hash("position", target.position + new Vector3(0,0f,-0.1f), "time", 0.25f, "easetype", iTween.EaseType.easeOutSine));
			// This 0.3 second wait is a little longer than the 0.25 second tweens, so the owner
			// arrives before the effect spawns.
			yield return new WaitForSeconds(0.3f);
		}
		// The effect is created under the owner's parent. If its EffectSingleTarget has _is_follow
		// set, it is reparented to the target so it moves with it.
		GameObject effect_obj = Utils.Instance.QuickInstantiate(_effect_obj, skill_owner.parent);
		EffectSingleTarget effect_control = effect_obj.GetComponent<EffectSingleTarget>();
		if(effect_control._is_follow)
            effect_obj.transform.parent = target;
		// The spawn point is the owner's current position, which for Appear types is already at
		// the target. _target_pos gives the effect the target's position at this moment.
		effect_obj.transform.position = skill_owner.position;
		effect_control._target_pos = target.position;
		if(_movetype == MoveType.AppearFromUp || _movetype == MoveType.AppearFromDown){
			// Appear types wait only 0.1 seconds after spawning. With need_goback, the owner snaps
			// 0.1 above pre_pos and tweens down over 0.4 seconds, and the coroutine ends without
			// waiting for that tween.
			yield return new WaitForSeconds(0.1f);
			if(need_goback){
				skill_owner.position = pre_pos + new Vector3(0,0.1f,0);
				iTween.MoveTo(skill_owner.gameObject, iTween.Hash("position", pre_pos, "time", 0.4f, "easetype", iTween.EaseType.easeOutSine));
			}
		}else{
			// With NoMove, the coroutine lasts as long as the effect's own _duration, so anything
			// that yields on it resumes when the effect time is over.
			yield return new WaitForSeconds(effect_control._duration);
		}
	}

    /// <summary>
    /// Returns the icon name. Trans_wolf gets the "2" variant while the hero at index 13 is in wolf
    /// form, which matches the swaps in GetName and GetDesc.
    /// </summary>
    public string GetIconName()
    {
        if (_type == SkillType.Trans_wolf && (DataControl.Instance._heros[13] as HeroBase)._state._isWolf)
            return _iconName + "2";
        return _iconName;
    }
}

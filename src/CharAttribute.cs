using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A character's stats. CharBase.ResetAttribute builds a new one and the attribute sources add into
/// the fields (level, advance, items, equipment, passive skills, guardian skills, global passives).
/// The getters give the value in battle: the field adjusted by the battle buffers that skills, charms
/// and pets put on the character. It also holds those buffers and the battle text waiting to show.
/// </summary>
public class CharAttribute
{
	private CharBase _owner;

	public float _attack;
	public float _attack_magic;
	public float _def;
	public float _def_magic;
	public float _hp_max;
	public float _mp_max;
	public float _speed;
	/// <summary>
	/// Applied to _hp_max / _mp_max at the end of CharBase.ResetAttribute, then zeroed.
	/// </summary>
	public float _hp_max_add_percent;
	public float _mp_max_add_percent;

	// 倍攻: chance in percent, damage as a percent multiplier. Like the guardians' base of 120, a
	// double hit does 120% before any bonus.
	public float _attack_double_percent;
	public float _attack_double_value = 120;
	public float _attack_magic_double_percent;
	public float _attack_magic_double_value = 120;
	// 命中: the attacker's hit rate minus the target's dodge is the hit chance in percent, as with
	// the guardians' base of 100.
	public float _attack_rate = 100;
	public float _dodge;
	public float _block;

	public float _steal_hp;
	public float _steal_mp;
	public float _recover_hp;
	public float _recover_mp;
	public float _recover_hp_percent;
	public float _recover_mp_percent;
	public float _recover_hp_when_dead;
	public float _recover_when_enemy_die;
	public float _recover_when_enemy_die_percent;
	public float _recover_act_under_attack;
	public float _recover_hp_under_attack;
	public float _recover_hp_under_attack_percent;
	public float _poisoning_under_attack;
	public float _poisoning_under_attack_chance;

	// On-hit chances in percent; _poisoning is the poison damage itself.
	public float _stun;
	public float _sleep;
	public float _stone;
	public float _slow;
	public float _forbid_magic;
	public float _blindness;
	public float _poisoning;
	public float _noheal;

	public float _thorns;
	public float _thorns_percent;
	public float _thorns_baseon_def;
	public float _abs_Magic;
	public float _mf;
	public float _lucky;
	public float _gold;
	public float _exp;
	public float _reduce_phy_damage;
	public float _reduce_magic_damage;
	public float _reduce_phy_damage_percent;
	public float _reduce_magic_damage_percent;
	public float _reduce_poisoning_damage_percent;
	public float _reduce_manacost;
	public float _phy_attack_add_magic;
	public float _add_attack_with_low_hp;
	public float _add_attack_with_high_hp;
	public float _add_guard_chance;
	/// <summary>
	/// Gear score, rebuilt by CharBase.GeneratorGs.
	/// </summary>
	public float _gs;

	public int _all_skill_add;
	public int _active_skill_add;
	public int _passive_skill_add;
	public int _max_bullet;
	public int _add_equipment_count;

	public bool _immune_stun;
	public bool _immune_slow;
	public bool _immune_forbid_magic;
	public bool _immune_blindness;
	public bool _immune_poisoning;
	public bool _immune_sleep;
	public bool _immune_stone;

	/// <summary>
	/// Names of the skills that equipment switches to their enhanced form.
	/// </summary>
	public List<string> _enhanceSkill = new List<string>();
	public Dictionary<string, TriggerBuffer> _triggerBuffer = new Dictionary<string, TriggerBuffer>();
	public Dictionary<string, BattleBuffer> _battleBuffer = new Dictionary<string, BattleBuffer>();
	public List<BattleStatusMessage> _battleStatusMessage = new List<BattleStatusMessage>();

	public CharAttribute(CharBase owner)
	{
		_owner = owner;
	}

	private float BufferValue(string key)
	{
		if (_battleBuffer.ContainsKey(key))
		{
			return _battleBuffer[key]._value;
		}
		return 0;
	}

	// The stat buffers below follow the text of the skills that put them on. Percent buffers:
	// BF_Add_attack (+100 is the charm's "+1.0倍攻击力"), BF_Add_attack_magic, BF_Add_def,
	// BF_Add_def_magic, BF_Add_all (the charm's "20%全属性"), BF_Add_Speed and the BF_Sub_* ones.
	// Flat buffers: BF_Add_hp, BF_Add_Dodge (the charm's "30闪避"), BF_Add_Block, the double chance
	// and double value ones and the damage reductions, as the passive skills of the same type add
	// them. Percents add up before they scale the stat: +50% and -20% give 130%.
	// BF_Add_all raises all seven level stats.

	public float Attack()
	{
		float percent = 100 + BufferValue("BF_Add_attack") + BufferValue("BF_Add_all") - BufferValue("BF_Sub_attack");
		return Mathf.Max(0, _attack * percent / 100);
	}

	/// <summary>
	/// Each Mifa_nengliang stack adds its value in percent (skill_detail_mifa_add_magic).
	/// </summary>
	public float Attack_magic()
	{
		float percent = 100 + BufferValue("BF_Add_attack_magic") + BufferValue("BF_Add_all") - BufferValue("BF_Sub_attack_magic");
		if (_battleBuffer.ContainsKey("Mifa_nengliang"))
		{
			percent += _battleBuffer["Mifa_nengliang"]._value * _battleBuffer["Mifa_nengliang"]._level;
		}
		return Mathf.Max(0, _attack_magic * percent / 100);
	}

	public float Def()
	{
		float percent = 100 + BufferValue("BF_Add_def") + BufferValue("BF_Add_all") - BufferValue("BF_Sub_def");
		return Mathf.Max(0, _def * percent / 100);
	}

	public float Def_magic()
	{
		float percent = 100 + BufferValue("BF_Add_def_magic") + BufferValue("BF_Add_all") - BufferValue("BF_Sub_def_magic");
		return Mathf.Max(0, _def_magic * percent / 100);
	}

	public float Hp_max()
	{
		return (_hp_max + BufferValue("BF_Add_hp")) * (100 + BufferValue("BF_Add_all")) / 100;
	}

	public float Mp_max()
	{
		return _mp_max * (100 + BufferValue("BF_Add_all")) / 100;
	}

	/// <summary>
	/// BF_Slow from a skill (降低速度_数值) takes its value off; from equipment, guardians and the
	/// map it carries no value and halves the speed.
	/// </summary>
	public float Speed()
	{
		float percent = 100 + BufferValue("BF_Add_Speed") + BufferValue("BF_Add_all") - BufferValue("BF_Sub_Speed");
		float speed = _speed * percent / 100;
		if (_battleBuffer.ContainsKey("BF_Slow"))
		{
			if (_battleBuffer["BF_Slow"]._value > 0)
			{
				speed -= _battleBuffer["BF_Slow"]._value;
			}
			else
			{
				speed /= 2;
			}
		}
		return Mathf.Max(0, speed);
	}

	public float Attack_double_percent()
	{
		return _attack_double_percent + BufferValue("BF_Add_double_attack");
	}

	public float Attack_double_value()
	{
		return _attack_double_value + BufferValue("BF_Add_double_value");
	}

	public float Attack_magic_double_percent()
	{
		return _attack_magic_double_percent + BufferValue("BF_Add_double_attack_magic");
	}

	public float Attack_magic_double_value()
	{
		return _attack_magic_double_value + BufferValue("BF_Add_double_value_magic");
	}

	/// <summary>
	/// Blindness (致盲) carries no value; it halves the hit rate.
	/// </summary>
	public float Attack_rate()
	{
		if (_battleBuffer.ContainsKey("BF_Blindness"))
		{
			return _attack_rate / 2;
		}
		return _attack_rate;
	}

	public float Dodge()
	{
		return _dodge + BufferValue("BF_Add_Dodge");
	}

	public float Block()
	{
		return _block + BufferValue("BF_Add_Block");
	}

	public float Steal_hp()
	{
		return _steal_hp;
	}

	public float Steal_mp()
	{
		return _steal_mp;
	}

	public float Recover_hp()
	{
		return _recover_hp;
	}

	public float Recover_mp()
	{
		return _recover_mp;
	}

	public float Recover_hp_percent()
	{
		return _recover_hp_percent;
	}

	public float Recover_mp_percent()
	{
		return _recover_mp_percent;
	}

	public float Recover_hp_when_dead()
	{
		return _recover_hp_when_dead;
	}

	public float Recover_when_enemy_die()
	{
		return _recover_when_enemy_die;
	}

	public float Recover_when_enemy_die_percent()
	{
		return _recover_when_enemy_die_percent;
	}

	public float Recover_act_under_attack()
	{
		return _recover_act_under_attack;
	}

	public float Recover_hp_under_attack()
	{
		return _recover_hp_under_attack;
	}

	public float Recover_hp_under_attack_percent()
	{
		return _recover_hp_under_attack_percent;
	}

	public float Poisoning_under_attack()
	{
		return _poisoning_under_attack;
	}

	public float Stun()
	{
		return _stun;
	}

	public float Sleep()
	{
		return _sleep;
	}

	public float Stone()
	{
		return _stone;
	}

	public float Slow()
	{
		return _slow;
	}

	/// <summary>
	/// No equipment, skill or guardian gives a freezing chance.
	/// </summary>
	public float Frozen()
	{
		return 0;
	}

	public float Forbid_magic()
	{
		return _forbid_magic;
	}

	public float Blindness()
	{
		return _blindness;
	}

	public float Poisoning()
	{
		return _poisoning;
	}

	public float Noheal()
	{
		return _noheal;
	}

	public float Thorns()
	{
		return _thorns;
	}

	public float Thorns_percent()
	{
		return _thorns_percent;
	}

	public float Thorns_baseon_def()
	{
		return _thorns_baseon_def;
	}

	public float Abs_Magic()
	{
		return _abs_Magic;
	}

	public float Mf()
	{
		return _mf;
	}

	public float Gold()
	{
		return _gold;
	}

	public float Exp()
	{
		return _exp;
	}

	public float Reduce_phy_damage()
	{
		return _reduce_phy_damage + BufferValue("BF_Reduce_phy_damage") + BufferValue("BF_Reduce_all_damage");
	}

	public float Reduce_magic_damage()
	{
		return _reduce_magic_damage + BufferValue("BF_Reduce_magic_damage") + BufferValue("BF_Reduce_all_damage");
	}

	public float Reduce_phy_damage_percent()
	{
		return _reduce_phy_damage_percent;
	}

	public float Reduce_magic_damage_percent()
	{
		return _reduce_magic_damage_percent;
	}

	public float Reduce_poisoning_damage_percent()
	{
		return _reduce_poisoning_damage_percent;
	}

	public float Reduce_manacost()
	{
		return _reduce_manacost;
	}

	public float Phy_attack_add_magic()
	{
		return _phy_attack_add_magic;
	}

	public float Add_attack_with_low_hp()
	{
		return _add_attack_with_low_hp;
	}

	public float Add_attack_with_high_hp()
	{
		return _add_attack_with_high_hp;
	}

	/// <summary>
	/// Every character starts a battle with 3 bullets (CharBase._bulletInitCount); equipment adds
	/// room for more.
	/// </summary>
	public int Max_bullet()
	{
		return 3 + _max_bullet;
	}

	public int Add_equipment_count()
	{
		return _add_equipment_count;
	}

	public bool Immune_stun()
	{
		return _immune_stun;
	}

	public bool Immune_slow()
	{
		return _immune_slow;
	}

	public bool Immune_forbid_magic()
	{
		return _immune_forbid_magic;
	}

	public bool Immune_blindness()
	{
		return _immune_blindness;
	}

	public bool Immune_poisoning()
	{
		return _immune_poisoning;
	}

	public bool Immune_sleep()
	{
		return _immune_sleep;
	}

	public bool Immune_stone()
	{
		return _immune_stone;
	}

	public bool IsSkillEnhance(string skillName)
	{
		return _enhanceSkill.Contains(skillName);
	}

	/// <summary>
	/// SkillHelper.AddBuffer calls this only for a key not yet on the character, with _lastFrame
	/// set. Mifa_nengliang gets its stack counter shown over the character.
	/// </summary>
	public void AddBattleBuffer(BattleBuffer buffer)
	{
		_battleBuffer.Add(buffer.key, buffer);
		if (buffer.key == "Mifa_nengliang")
		{
			GameObject effect = Resources.Load<GameObject>("SkillEffects/BuffMiFa");
			buffer._effectObj = Utils.Instance.QuickInstantiate(effect, _owner.transform);
			buffer._effectObj.GetComponent<BuffMiFa>().SetValue(buffer._level);
		}
	}

	public void RemoveBattleBuffer(string key)
	{
		if (_battleBuffer.ContainsKey(key))
		{
			BattleBuffer buffer = _battleBuffer[key];
			if (buffer._effectObj != null)
			{
				GameObject.Destroy(buffer._effectObj);
			}
			_battleBuffer.Remove(key);
		}
	}

	public void RemoveAllBattleBuffer()
	{
		List<string> keys = new List<string>(_battleBuffer.Keys);
		foreach (string key in keys)
		{
			RemoveBattleBuffer(key);
		}
	}

	/// <summary>
	/// 消除负面效果: every debuff, or only the first one found when onlyOne is set.
	/// </summary>
	public void RemoveDebuffer(bool onlyOne)
	{
		List<string> keys = new List<string>(_battleBuffer.Keys);
		foreach (string key in keys)
		{
			if (_battleBuffer[key].IsDebuffer())
			{
				RemoveBattleBuffer(key);
				if (onlyOne)
				{
					return;
				}
			}
		}
	}

	/// <summary>
	/// Called after every action. A buffer ends once as many action frames as its duration have
	/// passed since _lastFrame, the same count CharBase uses for poison, which moves _lastFrame and
	/// shortens the duration at each tick.
	/// </summary>
	public void RefreshBufferStatus()
	{
		int frame = BattleControl.Instance._actionFrame;
		List<string> keys = new List<string>(_battleBuffer.Keys);
		foreach (string key in keys)
		{
			BattleBuffer buffer = _battleBuffer[key];
			if (frame - buffer._lastFrame >= buffer._duration)
			{
				RemoveBattleBuffer(key);
			}
		}
	}

	public void AddBattleStatusMessage(BattleStatusMessage.StatusType type, string message)
	{
		BattleStatusMessage msg = new BattleStatusMessage();
		msg._statusType = type;
		msg._message = message;
		_battleStatusMessage.Add(msg);
	}

	/// <summary>
	/// The heal number itself comes as a status message; this plays the heal sound the map heals use.
	/// </summary>
	public void ShowAddHPEffect()
	{
		SoundManager.Instance.PlaySound("sound_eff_impact_heal");
	}
}

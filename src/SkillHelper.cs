/*
 * Runs the battle arithmetic for skills through one shared, lazily created instance. It folds
 * passive skills into character or guardian attribute totals, rewrites skill fields for enhanced
 * skills, picks targets, charges costs, and turns each cast into hit rolls, damage, heals and
 * timed buffers. CastSkill sends each given friend and enemy through CastSkillAddition, which
 * calls the hit, damage, debuff and AddBuffer helpers. State lives on the characters: AddBuffer
 * writes string-keyed _battleBuffer entries such as "BF_Stun", and the damage, heal and EP code
 * reads them back, while the _triggerBuffer entries built from passives are read by
 * CheckTriggerBuffer and by normal attacks. Map-wide modifiers come from MapBufferManager and from
 * MapControl's pet skill values and HuFu checks, and party lists come from BattleControl; the
 * coroutines at the end apply one-off pet, map and HuFu effects and then yield.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkillHelper {

	/// <summary>
	/// Shared instance returned by GetInstance. The class has no per-instance fields, so its
	/// behaviour depends only on the arguments and on the global managers it reads.
	/// </summary>
	private static SkillHelper instance;

	private static Dictionary<string,int> fx;

	/// <summary>
	/// The constructor is public, so separate instances can also be created; they act like the
	/// shared one because nothing is stored per instance.
	/// </summary>
	public SkillHelper ()
	{

	}

	/// <summary>
	/// Creates the instance on the first call and hands back that same object on every later call.
	/// </summary>
	public static SkillHelper GetInstance()
	{
		if (instance == null) {
			instance = new SkillHelper();
		}
		return instance;
	}

	/// <summary>
	/// Applies one side of a passive skill to a guardian's attribute totals. Flat types add the
	/// skill value. The two percent types scale the current total, so the result depends on the
	/// order in which skills are processed: _attack 100 with +20 flat and then +10% gives 132, but
	/// +10% and then +20 gives 130. Types that are not listed change nothing.
	/// </summary>
	private void CalculationSkillAttribute_guard(GuardianSpiritAttribute attribute, SkillBase skill, bool isEffect)
	{
		float val = 0;
		SkillBase.SkillType skillType;
		// isEffect picks the skill's secondary type with GetCurrentEffectValue; otherwise the
		// primary type is paired with GetCurrentValue. The same selection appears in the character
		// version and in CastSkillAddition, so one skill can feed two different stats.
		if (isEffect) {
			skillType = skill._effectType;
			val = skill.GetCurrentEffectValue();
		} else {
			val = skill.GetCurrentValue();
			skillType = skill._type;
		}
		switch (skillType) {
		case SkillBase.SkillType.Guard_Add_attack_magic:
			attribute._attack_magic += val;
			break;
		case SkillBase.SkillType.Guard_Add_attack:
			attribute._attack += val;
			break;
		case SkillBase.SkillType.Guard_Add_attack_percent_magic:
			// Worked example: _attack_magic 250 with val 20 gives 250 + 250 × 20 / 100 = 300.
			attribute._attack_magic += attribute._attack_magic * val / 100;
			break;
		case SkillBase.SkillType.Guard_Add_attack_percent:
			attribute._attack += attribute._attack * val / 100;
			break;
		case SkillBase.SkillType.Guard_Add_double_attack_magic:
			// Double-attack chance is kept as a percentage, which CheckDamageM_guard and
			// CheckDamage_guard compare against a 0–99 roll.
			attribute._attack_magic_double_percent += val;
			break;
		case SkillBase.SkillType.Guard_Add_double_attack:
			attribute._attack_double_percent += val;
			break;
		case SkillBase.SkillType.Guard_Add_double_attack_value:
			// Double value is a percent multiplier applied on a double hit, so a total of 150
			// turns a 100-damage hit into 150.
			attribute._attack_double_value += val;
			break;
		case SkillBase.SkillType.Guard_Add_double_attack_value_magic:
			attribute._attack_magic_double_value += val;
			break;
		case SkillBase.SkillType.Guard_Add_gold:
			attribute._gold += val;
			break;
		case SkillBase.SkillType.Guard_Add_mf:
			attribute._mf += val;
			break;
		case SkillBase.SkillType.Guard_Add_exp:
			attribute._exp += val;
			break;
		case SkillBase.SkillType.Guard_Add_chance:
			attribute._chance += val;
			break;

		// These two types have no guardian effect. In the character version they build a trigger
		// buffer and add magic damage to physical attacks.
		case SkillBase.SkillType.Attack_addition_time:
			break;

		case SkillBase.SkillType.Phy_attack_add_magic:
			break;

		default:
			break;
		}
	}

	/// <summary>
	/// Applies one side of a passive skill to a character's attribute. Most types add the value to
	/// a field. A few types with an All_friends target post the value to GlobalPassive under a
	/// string key instead of changing this character. Reactive types store a TriggerBuffer that
	/// CheckTriggerBuffer and normal attacks read during battle. Unlisted types, None included,
	/// change nothing.
	/// </summary>
	private void CalculationSkillAttribute(ref CharAttribute charAttribute, SkillBase skill, bool isEffect)
	{
		float val = 0;
		SkillBase.SkillType skillType;
		if (isEffect) {
			skillType = skill._effectType;
			val = skill.GetCurrentEffectValue();
		} else {
			val = skill.GetCurrentValue();
			skillType = skill._type;
		}
		switch (skillType) {
		case SkillBase.SkillType.Add_hp:
			charAttribute._hp_max += val;
			break;
		case SkillBase.SkillType.Add_hp_percent:
			// Percent bonuses to max HP and MP are only accumulated here, not multiplied in.
			// Add_def_percent below is different: it scales _def at once.
			charAttribute._hp_max_add_percent += val;
			break;
		case SkillBase.SkillType.Add_mp:
			charAttribute._mp_max += val;
			break;
		case SkillBase.SkillType.Add_mp_percent:
			charAttribute._mp_max_add_percent += val;
			break;
		case SkillBase.SkillType.Recover_hp:
			// With an All_friends target, the heal goes to GlobalPassive under its own key and the
			// caster's _recover_hp stays unchanged. The HP-percent heal, the magic defence percent
			// and the mf percent cases split the same way.
			if (skill._targetType == SkillBase.TargetType.All_friends) {
				GlobalPassive.GetInstance().AddAttr("MS_recover_hp", val);
			} else {
				charAttribute._recover_hp += val;
			}
			break;
		case SkillBase.SkillType.Recover_when_enemy_die:
			charAttribute._recover_when_enemy_die += val;
			break;
		case SkillBase.SkillType.Recover_when_enemy_die_percent:
			charAttribute._recover_when_enemy_die_percent += val;
			break;
		case SkillBase.SkillType.Recover_mp:
			charAttribute._recover_mp += val;
			break;
		case SkillBase.SkillType.Recover_hp_percent:
			if (skill._targetType == SkillBase.TargetType.All_friends) {
				GlobalPassive.GetInstance().AddAttr("MuShi_recover_hp_percent", val);
			} else {
				charAttribute._recover_hp_percent += val;
			}
			break;
		case SkillBase.SkillType.Recover_mp_percent:
			charAttribute._recover_mp_percent += val;
			break;
		case SkillBase.SkillType.Recover_hp_when_dead:
			charAttribute._recover_hp_when_dead += val;
			break;
		case SkillBase.SkillType.Recover_act_under_attack:
			charAttribute._recover_act_under_attack += val;
			break;
		case SkillBase.SkillType.Recover_hp_under_attack:
			charAttribute._recover_hp_under_attack += val;
			break;
		case SkillBase.SkillType.Recover_hp_under_attack_percent:
			charAttribute._recover_hp_under_attack_percent += val;
			break;
		case SkillBase.SkillType.Poisoning_under_attack:
			charAttribute._poisoning_under_attack += val;
			// The value sums across skills but the chance is overwritten, so with two such skills
			// the chance comes from whichever one is processed last. CheckRecoverUnderAttack rolls
			// this chance each time the character is hit.
			charAttribute._poisoning_under_attack_chance = skill.GetCurrentChance();
			break;
		case SkillBase.SkillType.Add_def_magic:
			charAttribute._def_magic += val;
			break;
		case SkillBase.SkillType.Add_def:
			charAttribute._def += val;
			break;
		case SkillBase.SkillType.Add_def_percent_magic:
			if (skill._targetType == SkillBase.TargetType.All_friends) {
				GlobalPassive.GetInstance().AddAttr("Dunqi_def_magic", val);
			} else {
				// Percent scaling uses the total reached so far: _def_magic 200 with val 15
				// becomes 230. A flat Add_def_magic processed later is not scaled.
				charAttribute._def_magic += charAttribute._def_magic * val / 100;
			}
			break;
		case SkillBase.SkillType.Add_def_percent:
			charAttribute._def += charAttribute._def * val / 100;
			break;
		case SkillBase.SkillType.Add_attack_magic:
			charAttribute._attack_magic += val;
			break;
		case SkillBase.SkillType.Add_attack:
			charAttribute._attack += val;
			break;
		case SkillBase.SkillType.Add_attack_percent_magic:
			charAttribute._attack_magic += charAttribute._attack_magic * val / 100;
			break;
		case SkillBase.SkillType.Add_attack_percent:
			charAttribute._attack += charAttribute._attack * val / 100;
			break;
		case SkillBase.SkillType.Add_double_attack_magic:
			charAttribute._attack_magic_double_percent += val;
			break;
		case SkillBase.SkillType.Add_double_attack:
			charAttribute._attack_double_percent += val;
			break;
		case SkillBase.SkillType.Add_double_attack_value:
			charAttribute._attack_double_value += val;
			break;
		case SkillBase.SkillType.Add_double_attack_value_magic:
			charAttribute._attack_magic_double_value += val;
			break;
		case SkillBase.SkillType.Reduce_manacost:
			charAttribute._reduce_manacost += val;
			break;
		case SkillBase.SkillType.Add_rate:
			charAttribute._attack_rate += val;
			break;
		case SkillBase.SkillType.Add_dodge:
			charAttribute._dodge += val;
			break;
		case SkillBase.SkillType.Add_block:
			charAttribute._block += val;
			break;
		case SkillBase.SkillType.Add_speed_percent:
			// Speed percent scales the current _speed: 120 with val 25 becomes 150.
			charAttribute._speed += charAttribute._speed * val/100;
			break;
		case SkillBase.SkillType.Add_speed:
			charAttribute._speed += val;
			break;
		case SkillBase.SkillType.Add_gold:
			charAttribute._gold += val;
			break;
		case SkillBase.SkillType.Add_mf:
			charAttribute._mf += val;
			break;
		case SkillBase.SkillType.Add_mf_percent:
			if (skill._targetType == SkillBase.TargetType.All_friends) {
				GlobalPassive.GetInstance().AddAttr("MS_mf", val);
			} else {
				charAttribute._mf += charAttribute._mf * val / 100;
			}
			break;
		// A combined reduction adds the same amount to both the physical and the magic reduction
		// fields that the damage methods subtract.
		case SkillBase.SkillType.Reduce_all_damage:
			charAttribute._reduce_phy_damage += val;
			charAttribute._reduce_magic_damage += val;
			break;
		case SkillBase.SkillType.Reduce_phy_damage:
			charAttribute._reduce_phy_damage += val;
			break;
		case SkillBase.SkillType.Reduce_magic_damage:
			charAttribute._reduce_magic_damage += val;
			break;
		case SkillBase.SkillType.Reduce_all_damage_percent:
			charAttribute._reduce_phy_damage_percent += val;
			charAttribute._reduce_magic_damage_percent += val;
			break;
		case SkillBase.SkillType.Reduce_phy_damage_percent:
			charAttribute._reduce_phy_damage_percent += val;
			break;
		case SkillBase.SkillType.Reduce_magic_damage_percent:
			charAttribute._reduce_magic_damage_percent += val;
			break;
		case SkillBase.SkillType.Thorns:
			charAttribute._thorns += val;
			break;
		case SkillBase.SkillType.Thorns_percent:
			charAttribute._thorns_percent += val;
			break;
		case SkillBase.SkillType.Thorns_baseon_def:
			charAttribute._thorns_baseon_def += val;
			break;
		// Stores the extra-attack rule for normal attacks. _value is the damage percent of each
		// extra hit, _effectValue is the number of extra hits, and _chance is the roll out of 100.
		// CastSkill reads it only when called with a null skill.
		case SkillBase.SkillType.Attack_addition_time:
			TriggerBuffer buffer1 = new TriggerBuffer();
			buffer1.key = "Attack_addition_time";
			buffer1._value = val;
			buffer1._effectValue = skill.GetCurrentEffectValue();
			buffer1._duration = skill.GetCurrentDuration();
			buffer1._chance = skill.GetCurrentChance();
			AddTriggerBuffer(ref charAttribute, buffer1);
			break;
		// No chance is stored, and CheckTriggerBuffer doesn't roll for this key. Every double hit
		// that deals damage, physical or magic, therefore lowers the target's magic defence for
		// _duration.
		case SkillBase.SkillType.De_def_magic_if_double:
			TriggerBuffer buffer2 = new TriggerBuffer();
			buffer2.key = "De_def_magic_if_double";
			buffer2._value = val;
			buffer2._duration = skill.GetCurrentDuration();
			AddTriggerBuffer(ref charAttribute, buffer2);
			break;
		// Only _value is set; CheckTriggerBuffer adds it to the attacker's own attack gauge on any
		// damaging double hit.
		case SkillBase.SkillType.Add_act_if_magic_double:
			TriggerBuffer buffer3 = new TriggerBuffer();
			buffer3.key = "Add_act_if_magic_double";
			buffer3._value = val;
			AddTriggerBuffer(ref charAttribute, buffer3);
			break;
		// Kill trigger: CheckTriggerBuffer checks the target's HP after the hit. When it is zero
		// or less, the stored value and duration become a timed buffer on the attacker.
		case SkillBase.SkillType.Add_speed_if_killone:
			TriggerBuffer buffer4 = new TriggerBuffer();
			buffer4.key = "Add_speed_if_killone";
			buffer4._value = val;
			buffer4._duration = skill.GetCurrentDuration();
			AddTriggerBuffer(ref charAttribute, buffer4);
			break;
		case SkillBase.SkillType.Add_double_value_if_killone:
			TriggerBuffer buffer5 = new TriggerBuffer();
			buffer5.key = "Add_double_value_if_killone";
			buffer5._value = val;
			buffer5._duration = skill.GetCurrentDuration();
			AddTriggerBuffer(ref charAttribute, buffer5);
			break;
		// Only a chance is stored. A kill that passes the roll gives the attacker one bullet.
		case SkillBase.SkillType.Add_bullet_if_killone:
			TriggerBuffer buffer6 = new TriggerBuffer();
			buffer6.key = "Add_bullet_if_killone";
			buffer6._chance = skill.GetCurrentChance();
			AddTriggerBuffer(ref charAttribute, buffer6);
			break;
		case SkillBase.SkillType.De_def_percent:
			TriggerBuffer buffer7 = new TriggerBuffer();
			buffer7.key = "De_def_percent";
			buffer7._value = val;
			buffer7._duration = skill.GetCurrentDuration();
			buffer7._chance = skill.GetCurrentChance();
			AddTriggerBuffer(ref charAttribute, buffer7);
			break;
		case SkillBase.SkillType.De_speed_percent:
			TriggerBuffer buffer8 = new TriggerBuffer();
			buffer8.key = "De_speed_percent";
			buffer8._value = val;
			buffer8._duration = skill.GetCurrentDuration();
			buffer8._chance = skill.GetCurrentChance();
			AddTriggerBuffer(ref charAttribute, buffer8);
			break;
		// Flat gauge drain. After a successful chance roll, CheckTriggerBuffer subtracts _value
		// from the target's attack gauge, divided by 3 for bosses and by 2 for rare enemies.
		case SkillBase.SkillType.De_act:
			TriggerBuffer buffer9 = new TriggerBuffer();
			buffer9.key = "De_act";
			buffer9._value = val;
			buffer9._chance = skill.GetCurrentChance();
			AddTriggerBuffer(ref charAttribute, buffer9);
			break;
		// The key is spelled De_act_pecent, and it must match the lookup in CheckTriggerBuffer
		// exactly.
		case SkillBase.SkillType.De_act_pecent:
			TriggerBuffer buffer10 = new TriggerBuffer();
			buffer10.key = "De_act_pecent";
			buffer10._value = val;
			buffer10._chance = skill.GetCurrentChance();
			AddTriggerBuffer(ref charAttribute, buffer10);
			break;
		// Team speed trigger. Only physical hits fire it, and it buffs every hero or every enemy
		// depending on the attacker's side.
		case SkillBase.SkillType.Add_all_speed_when_attack:
			TriggerBuffer buffer11 = new TriggerBuffer();
			buffer11.key = "Add_all_speed_when_attack";
			buffer11._value = val;
			buffer11._duration = skill.GetCurrentDuration();
			buffer11._chance = skill.GetCurrentChance();
			AddTriggerBuffer(ref charAttribute, buffer11);
			break;
		case SkillBase.SkillType.Add_equipment_count:
			// The cast truncates: val 1.9 adds 1.
			charAttribute._add_equipment_count += (int)val;
			break;
		// Immunity flags are only ever set to true in this method. Immune_all sets seven flags;
		// Immune_some sets only stun and stone.
		case SkillBase.SkillType.Immune_all:
			charAttribute._immune_blindness = true;
			charAttribute._immune_forbid_magic = true;
			charAttribute._immune_slow = true;
			charAttribute._immune_stun = true;
			charAttribute._immune_sleep = true;
			charAttribute._immune_poisoning = true;
			charAttribute._immune_stone = true;
			break;
		case SkillBase.SkillType.Immune_some:
			charAttribute._immune_stun = true;
			charAttribute._immune_stone = true;
			break;
		case SkillBase.SkillType.Phy_attack_add_magic:
			charAttribute._phy_attack_add_magic += val;
			break;
		case SkillBase.SkillType.Add_attack_with_low_hp:
			charAttribute._add_attack_with_low_hp += val;
			break;
		case SkillBase.SkillType.Add_attack_with_high_hp:
			charAttribute._add_attack_with_high_hp += val;
			break;

		case SkillBase.SkillType.Add_guard_chance:
			charAttribute._add_guard_chance += val;
			break;
		
		default:
			break;
		}
	}

	/// <summary>
	/// Keeps at most one trigger per key. The first buffer for a key is stored as the object passed
	/// in. A later one only copies _value and _duration onto it, so _chance and _effectValue stay
	/// those of the first skill. Example: two De_def_percent passives with chances 20 and 40 end up
	/// with the second one's value and duration but a chance of 20.
	/// </summary>
	private void AddTriggerBuffer(ref CharAttribute charAttribute, TriggerBuffer buffer)
	{
		if (charAttribute._triggerBuffer.ContainsKey(buffer.key)) {
			TriggerBuffer tb = charAttribute._triggerBuffer [buffer.key];
			tb._value = buffer._value;
			tb._duration = buffer._duration;
		} else {
			charAttribute._triggerBuffer.Add(buffer.key,buffer);
		}
	}

	/// <summary>
	/// Rewrites skill fields from the skill's _enhance flag; two branches change fields on the hero
	/// instead. Each branch sets both the enhanced and the plain value, so calling it again after
	/// _enhance flips restores the base setting. Names not listed are left untouched.
	/// </summary>
	public void CalculationEnhanceSkill(SkillBase skill, CharBase hero) {
		switch (skill._name) {
			case "skill_name_fashi_huoqiu":
				if (skill._enhance) {
					// An _actionCount above 1 makes CalculationSkillActionCount return it, so the
					// enhanced skill acts three times; _doubleCost is set alongside.
					skill._actionCount = 3;
					skill._doubleCost = true;
				} else {
					skill._actionCount = 1;
					skill._doubleCost = false;
				}
				break;

			case "skill_name_yongzhe_zhendi":
				if (skill._enhance) {
					skill._halfEp = true;
					skill._doubleValue = true;
				} else {
					skill._halfEp = false;
					skill._doubleValue = false;
				}
				break;

			case "skill_name_daozei_lianji":
				if (skill._enhance) {
					skill._effectValue = 4;
					skill._doubleValue = true;
				} else {
					skill._effectValue = 1;
					skill._doubleValue = false;
				}
				break;

			case "skill_name_xianzi_xunjie":
				if (skill._enhance) {
					// This branch changes the hero rather than the skill. _attackCount sets the
					// number of normal-attack actions in CalculationSkillActionCount and switches
					// CalculationSkillTarget to a single random pick.
					hero._attackCount = 3;
					skill._doubleValue = true;
				} else {
					hero._attackCount = 1;
					skill._doubleValue = false;
				}
				break;

			case "skill_name_siling_duqu":
				if (skill._enhance) {
					skill._chanceBase = 60;
					skill._doubleValue = true;
				} else {
					skill._chanceBase = 30;
					skill._doubleValue = false;
				}
				break;

			case "skill_name_mifashi_chongji":
				if (skill._enhance) {
					skill._doubleEffectValue = true;
				} else {
					skill._doubleEffectValue = false;
				}
				break;

			case "skill_name_mifashi_qingxie":
				if (skill._enhance) {
					skill._dontAddCost = true;
				} else {
					skill._dontAddCost = false;
				}
				break;

			case "skill_name_shangjin_tiandan":
				if (skill._enhance) {
					skill._halfAct = true;
					skill._doubleEffectValue = true;
				} else {
					skill._halfAct = false;
					skill._doubleEffectValue = false;
				}
				break;

			case "skill_name_mushi_zhenbao":
				if (skill._enhance) {
					// Enhancement widens targeting to Range_enemies with a multi-target effect
					// position. The plain branch restores One_front_enemy with a single target.
					skill._targetType = SkillBase.TargetType.Range_enemies;
					skill._effect_pos_type = SkillBase.EffectPosType.MultiTarget;
					skill._doubleValue = true;
				} else {
					skill._targetType = SkillBase.TargetType.One_front_enemy;
					skill._effect_pos_type = SkillBase.EffectPosType.SingleTarget;
					skill._doubleValue = false;
				}
				break;

			case "skill_name_qishi_dunci":
				if (skill._enhance) {
					// _thornsMagic on the hero makes CheckDamageM reflect magic damage as well.
					// Physical thorns in CheckDamage don't depend on it.
					hero._thornsMagic = true;
					skill._doubleEffectValue = true;
					skill._doubleValue = true;
				} else {
					hero._thornsMagic = false;
					skill._doubleEffectValue = false;
					skill._doubleValue = false;
				}
				break;

			case "skill_name_qumoshi_pomoji":
				if (skill._enhance) {
					skill._targetType = SkillBase.TargetType.All_enemies;
					skill._doubleValue = true;
				} else {
					// The plain setting restores Sector_enemies, which is the front target plus
					// the two enemies behind it.
					skill._targetType = SkillBase.TargetType.Sector_enemies;
					skill._doubleValue = false;
				}
				break;

			case "skill_name_qumoshi_mohua":
				if (skill._enhance) {
					skill._doubleValue = true;
				} else {
					skill._doubleValue = false;
				}
				break;

			case "skill_name_gongzhu_wangnu":
				if (skill._enhance) {
					skill._halfEp = true;
					skill._doubleValue = true;
				} else {
					skill._halfEp = false;
					skill._doubleValue = false;
				}
				break;

			case "skill_name_gongzhu_fuhuo":
				if (skill._enhance) {
					skill._halfEp = true;
				} else {
					skill._halfEp = false;
				}
				break;

			case "skill_name_gongjianshou_zhiming":
				if (skill._enhance) {
					// Same pattern as the first branch, with four actions instead of three.
					skill._actionCount = 4;
					skill._doubleCost = true;
				} else {
					skill._actionCount = 1;
					skill._doubleCost = false;
				}
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Adds every passive skill with a positive combined level into charAttribute. For each one it
	/// applies the primary type and then the effect type, skipping any that is None. Values
	/// accumulate onto what charAttribute already holds, so running this twice on the same
	/// attribute counts every passive twice.
	/// </summary>
	public void CalculationSkillAttribute(List<SkillBase> skillList, ref CharAttribute charAttribute)
	{
		for (int i = 0; i < skillList.Count; i++) {
			SkillBase skill = skillList [i];
			// The level test uses _currentLevel + _tempLevel. A skill at level 0 with a positive
			// temporary level still counts, and a negative _tempLevel can cancel a learned level.
			if (skill._castType == SkillBase.SkillCastType.Passive && skill._currentLevel + skill._tempLevel > 0) {
				if (skill._type != SkillBase.SkillType.None) {
					CalculationSkillAttribute(ref charAttribute, skill, false);
				}
				if (skill._effectType != SkillBase.SkillType.None) {
					CalculationSkillAttribute(ref charAttribute, skill, true);
				}
			}
		}
	}

	/// <summary>
	/// Guardian counterpart, with the same passive and level filter and the same
	/// primary-then-effect order.
	/// </summary>
	public void CalculationSkillAttribute_guard(List<SkillBase> skillList, GuardianSpiritAttribute attribute)
	{
		for (int i = 0; i < skillList.Count; i++) {
			SkillBase skill = skillList [i];
			if (skill._castType == SkillBase.SkillCastType.Passive && skill._currentLevel + skill._tempLevel > 0) {
				if (skill._type != SkillBase.SkillType.None) {
					CalculationSkillAttribute_guard(attribute, skill, false);
				}
				if (skill._effectType != SkillBase.SkillType.None) {
					CalculationSkillAttribute_guard(attribute, skill, true);
				}
			}
		}
	}

	/// <summary>
	/// Pet protection only shields the hero side. It applies when the attacker is not a HeroBase,
	/// the map has no Invalid_escape buffer, and a 0–99 roll is below the pet's BaoHu value. With
	/// BaoHu 20, rolls 0 to 19 succeed, a 20 percent chance. On success the defender gets a
	/// message, the pet visual spawns under the defender, and returning true tells the caller to
	/// cancel the attack.
	/// </summary>
	private bool CheckPetProtect(CharBase self, CharBase enemy)
	{
		if (!(self is HeroBase) && 
		    !MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_escape) && 
		    MapControl.Instance.GetPetSkillCurrentValue (PetSkill.SkillType.BaoHu) > 0 && 
		    Random.Range (0, 100) < MapControl.Instance.GetPetSkillCurrentValue (PetSkill.SkillType.BaoHu)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_protect"));
			GameObject petShow = Resources.Load<GameObject> ("SkillEffects/BattlePet");
			Utils.Instance.QuickInstantiate(petShow, enemy.transform).GetComponent<BattlePet>().Setup(MapControl.Instance._pet_state.GetPet()._iconName, true, string.Empty);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Resolves one attack roll in three stages: pet protection, then hit against dodge, then
	/// block; true means the hit lands. For non-hero attackers, the map buffer Invalid_block turns
	/// both a block and a dodge into a hit, so enemies can't be evaded while it is active.
	/// </summary>
	private bool CheckHit(CharBase self, CharBase enemy)
	{
		//Pet
		if (CheckPetProtect(self, enemy)) {
			// A pet save counts as a miss, and the callers then skip damage and debuffs.
			return false;
		}
		//闪避是【攻方的命中值】-【被攻击方的闪避力量+被攻击方迅速】来计算，最低闪避率是 25%。
		float percent = self._charAttribute.Attack_rate() - enemy._charAttribute.Dodge();
		// Hit chance is attack rate minus dodge, floored at 25. An attack rate of 90 against dodge
		// 80 gives 10, which is raised to 25, so rolls 0–24 hit. A result of 100 or more always
		// hits, because the roll never exceeds 99.
		percent = Mathf.Max(25f, percent);
		if (percent > Random.Range (0, 100)) {
			//防挡等于被攻击方【盾牌格挡+责任】，每1点格挡=1% ，最高限制75%
			float blockPercent = enemy._charAttribute.Block ();
			// Block is capped at 75, so even 90 block lets a quarter of landed hits through. Block
			// is only checked after the hit roll succeeds.
			blockPercent = Mathf.Min (75f, blockPercent);
			if (blockPercent > Random.Range (0, 100)) {
				//Hufu
				if (!(self is HeroBase) && MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_block)) {
					return true;
				}
				//防挡
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_block"));
				return false;
			} else {
				return true;
			}
		} else {
			//Hufu
			if (!(self is HeroBase) && MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_block)) {
				return true;
			}
			//闪避
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_dodge"));
			return false;
		}
	}

	private bool CheckHit_guard(GuardianSpiritAttribute guardAttr, CharBase enemy)
	{
		//闪避是【攻方的命中值】-【被攻击方的闪避力量+被攻击方迅速】来计算，最低闪避率是 25%。
		float percent = guardAttr._attack_rate - enemy._charAttribute.Dodge();
		// Same hit formula as CheckHit, using the guardian's _attack_rate, with no pet protection
		// and no Invalid_block override.
		percent = Mathf.Max(25f, percent);
		if (percent > Random.Range (0, 100)) {
			//防挡等于被攻击方【盾牌格挡+责任】，每1点格挡=1% ，最高限制75%
			float blockPercent = enemy._charAttribute.Block ();
			blockPercent = Mathf.Min (75f, blockPercent);
			if (blockPercent > Random.Range (0, 100)) {
				//防挡
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_block"));
				return false;
			} else {
				return true;
			}
		} else {
			//闪避
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_dodge"));
			return false;
		}
	}

	/// <summary>
	/// Runs the defender's reactions after an attack; self is the attacker and enemy is the
	/// defender. The damage methods call it after their damage step even when shields absorbed
	/// everything. Four checks run independently: the BF_Recover_Hp heal, a 30 percent gauge gain,
	/// a 30 percent HP regain, and a chance to poison the attacker.
	/// </summary>
	private void CheckRecoverUnderAttack(CharBase self, CharBase enemy) {
		//回复hp(护盾)
		if (enemy._charAttribute._battleBuffer.ContainsKey("BF_Recover_Hp")) {
			// BF_Recover_Hp heals its full _value on every attack, and the value is not reduced
			// here.
			float value = enemy._charAttribute._battleBuffer ["BF_Recover_Hp"]._value;
			if (value > 0) {
				enemy.SetHp (enemy._state._hp + value);
				//message
				enemy._charAttribute.AddBattleStatusMessage (BattleStatusMessage.StatusType.Heal, "+" + Utils.GetBattleNumberStr(value));
				//Show
				enemy._charAttribute.ShowAddHPEffect ();
			}
		}

		//针对攻击者减少速度
		if (30 > Random.Range (0, 100)) {
			// The 30 > roll test passes for rolls 0–29, a 30 percent chance. The gain raises the
			// defender's own attack gauge.
			float value = enemy._charAttribute.Recover_act_under_attack ();
			if (value > 0) {
				enemy.SetAtkCD (enemy.GetAtkCD () + value);
				enemy._charAttribute.AddBattleStatusMessage (BattleStatusMessage.StatusType.Add_act, "+" + value.ToString ("f0"));
			}
		}

		//针对攻击者恢复生命力
		if (30 > Random.Range (0, 100)) {
			// Flat and percent regain add together: 50 flat plus 10 percent of 2000 max HP heals
			// 250.
			float value = 0;
			if (enemy._charAttribute.Recover_hp_under_attack () > 0) {
				value += enemy._charAttribute.Recover_hp_under_attack ();
			}
			if (enemy._charAttribute.Recover_hp_under_attack_percent () > 0) {
				value += enemy._charAttribute.Recover_hp_under_attack_percent () * enemy._charAttribute.Hp_max () / 100;
			}
			if (value > 0) {
				enemy.SetHp (enemy._state._hp + value);
				//message
				enemy._charAttribute.AddBattleStatusMessage (BattleStatusMessage.StatusType.Heal, "+" + Utils.GetBattleNumberStr(value));
				//Show
				enemy._charAttribute.ShowAddHPEffect ();
			}
		}

		//针对攻击者施加中毒
		if (enemy._charAttribute._poisoning_under_attack_chance > Random.Range(0,100)) {
			// Poison strength comes from the defender's magic defence. Def_magic 300 with
			// Poisoning_under_attack 20 gives 60, and an attacker with 25 percent poison reduction
			// then takes 45. Because addValue is true, this adds onto any poison the attacker
			// already carries.
			float value = 0;
			if (enemy._charAttribute.Poisoning_under_attack() > 0) {
				value += enemy._charAttribute.Poisoning_under_attack();
			}
			if (value > 0 && !CheckIsImmune_poisoning(self)) {
				self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_poison"));
				BattleBuffer temp = new BattleBuffer();
				temp._duration = 3;
				temp._value = enemy._charAttribute.Def_magic () * enemy._charAttribute.Poisoning_under_attack() / 100f;
				//减免中毒伤害
				temp._value = temp._value * (100f - self._charAttribute.Reduce_poisoning_damage_percent()) / 100f;
				AddBuffer(self, "BF_Poisoning", temp, true);
			}
		}
	}

	/// <summary>
	/// Restores MP to friend by the given amount. The Half_magick_attack map buffer halves it
	/// whichever side casts, unlike CheckHeal, which halves only heals from heroes.
	/// </summary>
	private void CheckHealMana(CharBase self, CharBase friend, float healMp)
	{
		bool isDouble = false;
		//Hufu
		if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Half_magick_attack)) {
			healMp = healMp / 2f;
		}
		friend.SetMp(friend._state._mp + healMp);
		if (isDouble) {
			//Doubleheal
			friend._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_mana_Double, "+" + Utils.GetBattleNumberStr(healMp));
		} else {
			//heal
			friend._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_mana, "+" + Utils.GetBattleNumberStr(healMp));
		}


	}

	/// <summary>
	/// Heals friend unless it carries BF_Noheal, which cancels the heal with a message. The
	/// caster's magic double-attack chance can multiply the heal: 200 with a double value of 150
	/// becomes 300. A hero caster under Half_magick_attack then halves it to 150.
	/// </summary>
	private void CheckHeal(CharBase self, CharBase friend, float healHp)
	{
		if (friend._charAttribute._battleBuffer.ContainsKey("BF_Noheal")) {
			friend._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_healfailed"));
		} else {
			bool isDouble = false;
			//武器倍攻
			if (self._charAttribute.Attack_magic_double_percent() > Random.Range(0,100)) {
				healHp = healHp * self._charAttribute.Attack_magic_double_value() / 100f;
				isDouble = true;
			}
			//Hufu
			if (self is HeroBase && MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Half_magick_attack)) {
				healHp = healHp / 2f;
			}
			friend.SetHp(friend._state._hp + healHp);
			if (isDouble) {
				//Doubleheal
				friend._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Heal_Double, "+" + Utils.GetBattleNumberStr(healHp));
			} else {
				//heal
				friend._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Heal, "+" + Utils.GetBattleNumberStr(healHp));
			}
		}

	}

	/// <summary>
	/// Fires the attacker's trigger buffers after a damaging hit. bDouble gates the two double-hit
	/// triggers, and isMagicAttack blocks the speed debuff and the team speed trigger. The three
	/// kill triggers read the target's HP after the damage has been applied. Each trigger is
	/// checked on its own, so one hit can set off several.
	/// </summary>
	private void CheckTriggerBuffer(CharBase self, CharBase enemy, bool bDouble, bool isMagicAttack)
	{
		//倍攻时启动
		if (bDouble) {
			// Magic defence debuff on a double hit, with no chance roll.
			if ( self._charAttribute._triggerBuffer.ContainsKey("De_def_magic_if_double")) {
				BattleBuffer eb = new BattleBuffer();
				eb._value = self._charAttribute._triggerBuffer["De_def_magic_if_double"]._value;
				eb._duration = self._charAttribute._triggerBuffer["De_def_magic_if_double"]._duration;
				AddBuffer(enemy, "BF_Sub_def_magic", eb, false);
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sub_defM"));
			}
			if ( self._charAttribute._triggerBuffer.ContainsKey("Add_act_if_magic_double")) {
				float value = self._charAttribute._triggerBuffer["Add_act_if_magic_double"]._value;
				self.SetAtkCD(self.GetAtkCD() + value);
				self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_act, "+" + value.ToString("f0"));
			}
		}

		//De_def_percent
		if ( self._charAttribute._triggerBuffer.ContainsKey("De_def_percent")) {
			// The stored chance is compared against a 0–99 roll, so 40 means a 40 percent chance.
			if (self._charAttribute._triggerBuffer["De_def_percent"]._chance > Random.Range(0,100)) {
				BattleBuffer eb = new BattleBuffer();
				eb._value = self._charAttribute._triggerBuffer["De_def_percent"]._value;
				eb._duration = self._charAttribute._triggerBuffer["De_def_percent"]._duration;
				AddBuffer(enemy, "BF_Sub_def", eb, false);
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sub_def"));
			}
		}

		//De_speed_percent
		if ( !isMagicAttack && self._charAttribute._triggerBuffer.ContainsKey("De_speed_percent")) {
			// A slow-immune target gets the immune message instead of the debuff.
			if (self._charAttribute._triggerBuffer["De_speed_percent"]._chance > Random.Range(0,100)) {
				if (!CheckIsImmune_slow(enemy)) {
					BattleBuffer eb = new BattleBuffer();
					eb._value = self._charAttribute._triggerBuffer["De_speed_percent"]._value;
					eb._duration = self._charAttribute._triggerBuffer["De_speed_percent"]._duration;
					AddBuffer(enemy, "BF_Sub_Speed", eb, false);
					enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sub_speed"));
				}

			}
		}

		//De_act_pecent
		if ( self._charAttribute._triggerBuffer.ContainsKey("De_act_pecent")) {
			// Invalid_de_act only stops gauge drain by heroes; enemies keep draining while it is
			// active.
			if (!MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_de_act) || !(self is HeroBase)) {
				if (self._charAttribute._triggerBuffer["De_act_pecent"]._chance > Random.Range(0,100)) {
					float atkCD = enemy.GetAtkCD ();
					// Drains a percent of the target's current gauge, cut for stronger targets. A
					// gauge of 600 with value 30 removes 180; a boss loses 60 and a rare enemy
					// loses 90. Boss is tested first.
					float delCD = atkCD * self._charAttribute._triggerBuffer ["De_act_pecent"]._value / 100;
					if (enemy._isBoss) {
						delCD /= 3;
					} else if (enemy._isRare) {
						delCD /= 2;
					}
					enemy.SetAtkCD (atkCD - delCD);
					enemy._charAttribute.AddBattleStatusMessage (BattleStatusMessage.StatusType.Sub_act, "-" + delCD.ToString ("f0"));
				}
			}

		}
		//De_act
		if (self._charAttribute._triggerBuffer.ContainsKey("De_act")) {
			if (!MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_de_act) || !(self is HeroBase)) {
				if (self._charAttribute._triggerBuffer["De_act"]._chance > Random.Range(0,100)) {
					float atkCD = enemy.GetAtkCD ();
					// Flat drain with the same boss and rare division: a value of 300 removes 100
					// from a boss.
					float delCD = self._charAttribute._triggerBuffer ["De_act"]._value;
					if (enemy._isBoss) {
						delCD /= 3;
					} else if (enemy._isRare) {
						delCD /= 2;
					}
					enemy.SetAtkCD (atkCD - delCD);
					enemy._charAttribute.AddBattleStatusMessage (BattleStatusMessage.StatusType.Sub_act, "-" + delCD.ToString ("f0"));
				}
			}

		}

		//Add_bullet_if_killone
		if ( self._charAttribute._triggerBuffer.ContainsKey("Add_bullet_if_killone") && enemy._state._hp <= 0) {
			// Adds exactly one bullet for each kill that passes the roll.
			if (self._charAttribute._triggerBuffer["Add_bullet_if_killone"]._chance > Random.Range(0,100)) {
				self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_bullet"));
				self.SetBullet(self._bullet + 1);
			}
		}
		
		//Add_speed_if_killone
		if ( self._charAttribute._triggerBuffer.ContainsKey("Add_speed_if_killone") && enemy._state._hp <= 0) {
			BattleBuffer eb = new BattleBuffer();
			eb._value = self._charAttribute._triggerBuffer["Add_speed_if_killone"]._value;
			eb._duration = self._charAttribute._triggerBuffer["Add_speed_if_killone"]._duration;
			AddBuffer(self, "BF_Add_Speed", eb, false);
			self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_speed"));
		}

		//Add_double_value_if_killone
		if ( self._charAttribute._triggerBuffer.ContainsKey("Add_double_value_if_killone") && enemy._state._hp <= 0) {
			// The double-value buffer is added with addValue true, so repeated kills stack its
			// value, and each new kill resets the duration.
			BattleBuffer eb = new BattleBuffer();
			eb._value = self._charAttribute._triggerBuffer["Add_double_value_if_killone"]._value;
			eb._duration = self._charAttribute._triggerBuffer["Add_double_value_if_killone"]._duration;
			AddBuffer(self, "BF_Add_double_value", eb, true);
			self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_double_value"));
		}

		//Add_all_speed_when_attack
		if ( !isMagicAttack && self._charAttribute._triggerBuffer.ContainsKey("Add_all_speed_when_attack")) {
			if (self._charAttribute._triggerBuffer["Add_all_speed_when_attack"]._chance > Random.Range(0,100)) {
				// The team buff reaches every character on the attacker's side, the attacker
				// included, and each one gets its own BattleBuffer.
				if (self is HeroBase) {
					List<CharBase> heros = BattleControl.Instance.GetBattleHeros();
					foreach(CharBase ch in heros) {
						BattleBuffer eb = new BattleBuffer();
						eb._value = self._charAttribute._triggerBuffer["Add_all_speed_when_attack"]._value;
						eb._duration = self._charAttribute._triggerBuffer["Add_all_speed_when_attack"]._duration;
						AddBuffer(ch, "BF_Add_Speed", eb, false);
						ch._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_speed"));
					}
				} else {
					List<CharBase> enemies = BattleControl.Instance.GetBattleEnemys();
					foreach(CharBase ch in enemies) {
						BattleBuffer eb = new BattleBuffer();
						eb._value = self._charAttribute._triggerBuffer["Add_all_speed_when_attack"]._value;
						eb._duration = self._charAttribute._triggerBuffer["Add_all_speed_when_attack"]._duration;
						AddBuffer(ch, "BF_Add_Speed", eb, false);
						ch._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_speed"));
					}
				}

			}
		}
	}

	/// <summary>
	/// Deals recoil damage to the attacker for strike-back skills, using the defender's Attack
	/// divided by 1.25 against the attacker's Def. Attack 250 gives 200; against Def 200 that is
	/// 200 × 200 / 400 = 100, floored at 1. Recoil skips the hit roll, reductions and shields, and
	/// raises the attacker's EP like any damage taken.
	/// </summary>
	private void CheckStrikeback(CharBase self, CharBase enemy)
	{
		float atkMax = enemy._charAttribute.Attack();
		atkMax = atkMax / 1.25f;
		float atkValue = 0;
		atkValue = atkMax * atkMax / (self._charAttribute.Def () + atkMax);
		atkValue = Mathf.Max (1, atkValue);

		self.SetHp(self._state._hp - atkValue);
		self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(atkValue));

		//Ep
		AddEp(self, 100 * atkValue / self.HPMax());
	}

	/// <summary>
	/// Applies to non-hero attackers while the heroes hold the FeiZao HuFu. A 10 percent roll (0–9)
	/// stuns the attacker with a base duration of 0.5, which AddBuffer scales.
	/// </summary>
	private void CheckHufuStun(CharBase self)
	{
		if (!(self is HeroBase) && MapControl.Instance.HasHufu(HuFu.HuFuType.FeiZao) && Random.Range(0,100) < 10 && !CheckIsImmune_stun(self)) {
			self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_stun"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 0.5f;
			AddBuffer(self, "BF_Stun", temp, false);
		}
	}

	/// <summary>
	/// A non-hero attacker falls asleep when a 0–99 roll is below the pet's CuiMian value; the base
	/// duration is 1.
	/// </summary>
	private void CheckPetSleep(CharBase self)
	{
		if (!(self is HeroBase) && MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.CuiMian) > Random.Range(0,100) && !CheckIsImmune_sleep(self)) {
			self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sleep"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1f;
			AddBuffer(self, "BF_Sleep", temp, false);
		}
	}

	/// <summary>
	/// Physical damage from a guardian spirit. A miss returns before anything else, including the
	/// debuffs at the end. The steps are: scale _attack by percent, divide by 1.2, halve under
	/// Half_attack, apply defence unless _ignoreDef, roll the double hit, subtract percent and then
	/// flat physical reduction, floor at 1, drain shields, then take HP and grant EP. There is no
	/// guard, steal or thorns step.
	/// </summary>
	private void CheckDamage_guard(GuardianSpiritAttribute guardAttr, CharBase parentHero, CharBase enemy, float percent)
	{
		//Hit
		if (!CheckHit_guard(guardAttr, enemy)) {
			return;
		}

		bool isDouble = false;
		float damage = 0;
		// percent is the skill's value: _attack 400 at 150 gives 600, and the 1.2 divisor makes
		// that 500.
		float atkMax = guardAttr._attack * percent / 100;
		atkMax = atkMax / 1.2f;
		//Hufu
		if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Half_attack)) {
			atkMax = atkMax / 2f;
		}

		if (guardAttr._ignoreDef) {
			damage = atkMax;
		} else {
			// Defence formula a²/(def + a): atkMax 300 against Def 100 gives 90000 / 400 = 225.
			// With Def 0 the damage equals atkMax, and higher defence pushes it toward zero.
			damage = atkMax * atkMax / (enemy._charAttribute.Def () + atkMax);
		}

		if (guardAttr._attack_double_percent > Random.Range(0,100)) {
			// The double value is a percent multiplier: 180 turns 225 into 405.
			damage *= guardAttr._attack_double_value / 100f;
			isDouble = true;
		}
		//伤害减免_百分比
		damage -= damage * enemy._charAttribute.Reduce_phy_damage_percent() / 100f;
		//伤害减免
		damage -= enemy._charAttribute.Reduce_phy_damage();

		// The floor of 1 comes before the shields, so a shield can still cut the damage to 0; the
		// HP step below is then skipped.
		damage = Mathf.Max(1f, damage);
		//吸收物理伤害
		if (enemy._charAttribute._battleBuffer.ContainsKey("BF_Abs_phy_damage")) {
			// Shield drain: 80 damage on a 50 shield removes the shield and leaves 30 damage. 30
			// damage on a 50 shield leaves 20 in the shield and 0 damage, so the all-damage shield
			// below is skipped.
			float temp = Mathf.Min(damage, enemy._charAttribute._battleBuffer["BF_Abs_phy_damage"]._value);
			enemy._charAttribute._battleBuffer["BF_Abs_phy_damage"]._value -= temp;
			if (enemy._charAttribute._battleBuffer["BF_Abs_phy_damage"]._value <= 0) {
				enemy._charAttribute.RemoveBattleBuffer("BF_Abs_phy_damage");
			}
			damage -= temp;
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Abs_damage, Localization.Get("battle_absort"));
		}

		//吸收全部伤害
		if (damage > 0 && enemy._charAttribute._battleBuffer.ContainsKey("BF_Abs_all_damage")) {
			float temp = Mathf.Min(damage, enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value);
			enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value -= temp;
			if (enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value <= 0) {
				enemy._charAttribute.RemoveBattleBuffer("BF_Abs_all_damage");
			}
			damage -= temp;
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Abs_damage, Localization.Get("battle_absort"));
		}

		if (damage > 0) {
			
			enemy.SetHp(enemy._state._hp - damage);
			if (isDouble) {
				//message
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage_Double, "-" + Utils.GetBattleNumberStr(damage));
			} else {
				//message
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(damage));
			}
			//Ep
			AddEp(enemy, 100 * damage / enemy.HPMax());
		}
		
		// Guardian debuffs follow any landed hit, even one that was fully absorbed.
		CheckBasicBuffer_guard(guardAttr, enemy);
	}

	/// <summary>
	/// Main physical damage. It uses the same shield pipeline as the guardian version and adds
	/// attacker HP scaling, side-dependent divisors, the defender's guard, life and mana steal,
	/// thorns, and the trigger and reaction hooks. percent is a skill value, such as 100 for a
	/// normal attack. The callers run CheckHit before this.
	/// </summary>
	private void CheckDamage(CharBase self, CharBase enemy, float percent)
	{
		bool isDouble = false;

		// BF_Add_attack_power is a one-shot bonus. It is added to percent and removed at once, so
		// it boosts only the next physical damage call: 100 plus a value of 50 makes 150.
		if (self._charAttribute._battleBuffer.ContainsKey("BF_Add_attack_power")) {
			percent += self._charAttribute._battleBuffer ["BF_Add_attack_power"]._value;
			self._charAttribute.RemoveBattleBuffer("BF_Add_attack_power");
		}

		float damage = 0;
		//随着生命减少而增加的部分
		float atkMax = self._charAttribute.Attack() * percent / 100;
		if (self._charAttribute.Add_attack_with_low_hp() > 0) {
			// The low-HP value is used as a fraction, not divided by 100. A value of 0.5 with 500
			// of 2000 HP left (75 percent missing) multiplies the attack by 1 + 0.375.
			atkMax += atkMax * (self._charAttribute.Add_attack_with_low_hp() * (self._charAttribute.Hp_max() - self._state._hp) / self._charAttribute.Hp_max());
		}
		if (self._charAttribute.Add_attack_with_high_hp() > 0) {
			// The high-HP bonus works the same way: a value of 0.4 adds 40 percent at full HP and
			// 20 percent at half HP.
			atkMax += atkMax * (self._charAttribute.Add_attack_with_high_hp() * self._state._hp / self._charAttribute.Hp_max());
		}
		// Heroes divide by 1.2 and can be halved by Half_attack. All other attackers divide by
		// 1.25 and ignore that map buffer.
		if (self is HeroBase) {
			atkMax = atkMax / 1.2f;
			//Hufu
			if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Half_attack)) {
				atkMax = atkMax / 2f;
			}
		} else {
			atkMax = atkMax / 1.25f;
		}

		// BF_Ignore_def on the attacker skips the defence formula, so damage equals atkMax.
		if (self._charAttribute._battleBuffer.ContainsKey("BF_Ignore_def")) {
			damage = atkMax;
		} else {
			damage = atkMax * atkMax / (enemy._charAttribute.Def () + atkMax);
		}

		// Weapon double hit: a percent chance checked against a 0–99 roll.
		if (self._charAttribute.Attack_double_percent() > Random.Range(0,100)) {
			damage *= self._charAttribute.Attack_double_value() / 100f;
			isDouble = true;
		}
		//伤害减免_百分比
		damage -= damage * enemy._charAttribute.Reduce_phy_damage_percent() / 100f;
		//伤害减免
		damage -= enemy._charAttribute.Reduce_phy_damage();

		damage = Mathf.Max(1f, damage);
		//吸收物理伤害
		if (enemy._charAttribute._battleBuffer.ContainsKey("BF_Abs_phy_damage")) {
			float temp = Mathf.Min(damage, enemy._charAttribute._battleBuffer["BF_Abs_phy_damage"]._value);
			enemy._charAttribute._battleBuffer["BF_Abs_phy_damage"]._value -= temp;
			if (enemy._charAttribute._battleBuffer["BF_Abs_phy_damage"]._value <= 0) {
				enemy._charAttribute.RemoveBattleBuffer("BF_Abs_phy_damage");
			}
			damage -= temp;
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Abs_damage, Localization.Get("battle_absort"));
		}

		//吸收全部伤害
		if (damage > 0 && enemy._charAttribute._battleBuffer.ContainsKey("BF_Abs_all_damage")) {
			float temp = Mathf.Min(damage, enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value);
			enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value -= temp;
			if (enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value <= 0) {
				enemy._charAttribute.RemoveBattleBuffer("BF_Abs_all_damage");
			}
			damage -= temp;
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Abs_damage, Localization.Get("battle_absort"));
		}

		// guarded records whether the defender's guardian stepped in. It drives the guard
		// coroutine at the end, and it stays false when shields absorbed everything.
		bool guarded = false;
		if (damage > 0) {

			//检测守护
			if (enemy is HeroBase && enemy._state._guard != null) {
				// Only heroes with a guard can be protected. On a successful CheckChance,
				// CheckProtect gives the percent removed: 200 damage with 30 becomes 140.
				guarded = enemy._state._guard.CheckChance();
				if (guarded) {
					float guardValue = enemy._state._guard.CheckProtect();
					damage -= damage * guardValue / 100;
				}
			}

			enemy.SetHp(enemy._state._hp - damage);
			if (isDouble) {
				//message
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage_Double, "-" + Utils.GetBattleNumberStr(damage));
			} else {
				//message
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(damage));
			}
			//Ep
			AddEp(enemy, 100 * damage / enemy.HPMax());

			//Steal
			if (self._charAttribute.Steal_hp() > 0) {
				if (!(self is HeroBase) || !MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_steal)) {
					// Steal is based on the damage after the guard cut, with a minimum of 1: 140
					// damage at 5 percent heals 7. Invalid_steal only stops hero attackers.
					float stealHp = damage * self._charAttribute.Steal_hp() / 100;
					stealHp = Mathf.Max(1, stealHp);
					self.SetHp(self._state._hp + stealHp);
					//message
					self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Heal, "+" + Utils.GetBattleNumberStr(stealHp));
				}
			}
			//StealMana
			if (self._charAttribute.Steal_mp() > 0) {
				if (!(self is HeroBase) || !MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_steal)) {
					// Mana steal works the same way on MP.
					float stealMp = damage * self._charAttribute.Steal_mp() / 100;
					stealMp = Mathf.Max(1, stealMp);
					self.SetMp(self._state._mp + stealMp);
					//message
					self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_mana, "+" + Utils.GetBattleNumberStr(stealMp));
				}
			}

			//反弹
			float thorns = CheckThornsDamage(self, enemy, damage);

			// Thorns are raised to at least 1 and hit the attacker. A hero attacker with the pet's
			// YaZhi skill and a Shield in equipment slot 7 takes less: 100 thorns with YaZhi 30
			// becomes 70.
			if (thorns > 0) {
				thorns = Mathf.Max(1, thorns);


				if (self is HeroBase && MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.YaZhi) > 0
				    && self._state._equipments.ContainsKey(7) && self._state._equipments[7] != null && self._state._equipments[7]._type == Equipment.EquipmentType.Shield) {
					thorns = thorns * (100f - MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.YaZhi)) / 100f;
					self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("pet_skill_name_YaZhi"));
					GameObject petShow = Resources.Load<GameObject> ("SkillEffects/BattlePet");
					Utils.Instance.QuickInstantiate(petShow, self.transform).GetComponent<BattlePet>().Setup(MapControl.Instance._pet_state.GetPet()._iconName, true, string.Empty);
				}
				if (thorns > 0) {
					self.SetHp(self._state._hp - thorns);
					self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(thorns));
				} 
			}





			//Pet Sleep
			CheckPetSleep(self);
			//Hufu Stun
			CheckHufuStun(self);

			//检查双倍攻击时启动的buffer
			CheckTriggerBuffer(self, enemy, isDouble, false);
		}

		//检查受攻击时buffer
		CheckRecoverUnderAttack(self, enemy);

		//触发受伤守护
		if (enemy is HeroBase && enemy._state._guard != null && guarded) {
			// The guard's UnderAttack action runs as a coroutine on the defending hero once this
			// hit has resolved, using the current battle hero and enemy lists.
			enemy.StartCoroutine(enemy._state._guard.Action(enemy, BattleControl.Instance.GetBattleHeros(), BattleControl.Instance.GetBattleEnemys(), SkillBase.SkillCastType.UnderAttack));
		}

	}

	/// <summary>
	/// Returns the reflected damage from the defender's three thorns stats without applying it: a
	/// percent of this damage, a flat amount, and a percent of the defender's Def. With 200 damage,
	/// 10 percent gives 20, the flat part is 15, and 50 percent of Def 120 gives 60, for 95 in all.
	/// </summary>
	private float CheckThornsDamage(CharBase self, CharBase enemy, float damage)
	{
		float thorns = 0;
		if (enemy._charAttribute.Thorns_percent() > 0) {
			thorns += damage * enemy._charAttribute.Thorns_percent() / 100;
		}
		if (enemy._charAttribute.Thorns() > 0) {
			thorns += enemy._charAttribute.Thorns();
		}
		if (enemy._charAttribute.Thorns_baseon_def() > 0) {
			thorns += enemy._charAttribute.Thorns_baseon_def() * enemy._charAttribute.Def() / 100;
		}
		return thorns;
	}

	/// <summary>
	/// Magic damage from a guardian spirit. It has no hit roll, uses a 1.25 divisor, can be halved
	/// by Half_magick_attack, and never ignores magic defence. It then follows the same reduction
	/// and shield steps as the physical version. It returns the damage left after shields (0 when
	/// fully absorbed), which Magic_attack_steal uses to heal. It grants no EP and applies no
	/// debuffs.
	/// </summary>
	private float CheckDamageM_guard(GuardianSpiritAttribute guardAttr, CharBase parentHero, CharBase enemy, float percent)
	{
		bool isDouble = false;
		float atkM = guardAttr._attack_magic * percent / 100;
		atkM = atkM / 1.25f;
		//Hufu
		if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Half_magick_attack)) {
			atkM = atkM / 2f;
		}
		float damage = atkM * atkM / (enemy._charAttribute.Def_magic() + atkM);

		if (guardAttr._attack_magic_double_percent > Random.Range(0,100)) {
			damage *= guardAttr._attack_magic_double_value / 100f;
			isDouble = true;
		}
		//伤害减免_百分比
		damage -= damage * enemy._charAttribute.Reduce_magic_damage_percent() / 100f;
		//伤害减免
		damage -= enemy._charAttribute.Reduce_magic_damage();
		
		damage = Mathf.Max(1f, damage);
		//吸收法术伤害
		if (enemy._charAttribute._battleBuffer.ContainsKey("BF_Abs_magic_damage")) {
			float temp = Mathf.Min(damage, enemy._charAttribute._battleBuffer["BF_Abs_magic_damage"]._value);
			enemy._charAttribute._battleBuffer["BF_Abs_magic_damage"]._value -= temp;
			if (enemy._charAttribute._battleBuffer["BF_Abs_magic_damage"]._value <= 0) {
				enemy._charAttribute.RemoveBattleBuffer("BF_Abs_magic_damage");
			}
			damage -= temp;
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Abs_damage, Localization.Get("battle_absort"));
		}
		
		//吸收全部伤害
		if (damage > 0 && enemy._charAttribute._battleBuffer.ContainsKey("BF_Abs_all_damage")) {
			float temp = Mathf.Min(damage, enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value);
			enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value -= temp;
			if (enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value <= 0) {
				enemy._charAttribute.RemoveBattleBuffer("BF_Abs_all_damage");
			}
			damage -= temp;
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Abs_damage, Localization.Get("battle_absort"));
		}
		
		if (damage > 0) {
			
			enemy.SetHp(enemy._state._hp - damage);
			if (isDouble) {
				//message
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage_Double, "-" + Utils.GetBattleNumberStr(damage));
			} else {
				//message
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(damage));
			}

			
		}

		return damage;
	}

	/// <summary>
	/// Main magic damage. Only the high-HP bonus applies here, not the low-HP one. Heroes divide by
	/// 1.25 and can be halved by Half_magick_attack; other attackers divide by 1.3. It returns the
	/// damage dealt after shields and guard, which Magic_attack_steal and Magic_attack_heal turn
	/// into healing; 0 means fully absorbed.
	/// </summary>
	private float CheckDamageM(CharBase self, CharBase enemy, float percent)
	{
		bool isDouble = false;

		float damage = 0;
		float atkM = self._charAttribute.Attack_magic() * percent / 100;

		//随着生命增加而增加的部分
		if (self._charAttribute.Add_attack_with_high_hp() > 0) {
			atkM += atkM * (self._charAttribute.Add_attack_with_high_hp() * self._state._hp / self._charAttribute.Hp_max());
		}

		if (self is HeroBase) {
			atkM = atkM / 1.25f;
			//Hufu
			if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Half_magick_attack)) {
				atkM = atkM / 2f;
			}
		} else {
			atkM = atkM / 1.3f;
		}
		// Same a²/(def + a) curve as physical damage, taken against magic defence.
		damage = atkM * atkM / (enemy._charAttribute.Def_magic() + atkM);

		if (self._charAttribute.Attack_magic_double_percent() > Random.Range(0,100)) {
			damage *= self._charAttribute.Attack_magic_double_value() / 100f;
			isDouble = true;
		}
		//伤害减免_百分比
		damage -= damage * enemy._charAttribute.Reduce_magic_damage_percent() / 100f;
		//伤害减免
		damage -= enemy._charAttribute.Reduce_magic_damage();
		
		damage = Mathf.Max(1f, damage);
		//吸收法术伤害
		if (enemy._charAttribute._battleBuffer.ContainsKey("BF_Abs_magic_damage")) {
			float temp = Mathf.Min(damage, enemy._charAttribute._battleBuffer["BF_Abs_magic_damage"]._value);
			enemy._charAttribute._battleBuffer["BF_Abs_magic_damage"]._value -= temp;
			if (enemy._charAttribute._battleBuffer["BF_Abs_magic_damage"]._value <= 0) {
				enemy._charAttribute.RemoveBattleBuffer("BF_Abs_magic_damage");
			}
			damage -= temp;
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Abs_damage, Localization.Get("battle_absort"));
		}
		
		//吸收全部伤害
		if (damage > 0 && enemy._charAttribute._battleBuffer.ContainsKey("BF_Abs_all_damage")) {
			float temp = Mathf.Min(damage, enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value);
			enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value -= temp;
			if (enemy._charAttribute._battleBuffer["BF_Abs_all_damage"]._value <= 0) {
				enemy._charAttribute.RemoveBattleBuffer("BF_Abs_all_damage");
			}
			damage -= temp;
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Abs_damage, Localization.Get("battle_absort"));
		}
		
		bool guarded = false;
		if (damage > 0) {
			
			//检测守护
			if (enemy is HeroBase && enemy._state._guard != null) {
				// Guard protection is applied before the MP absorb, so the defender gains MP based
				// on the reduced amount.
				guarded = enemy._state._guard.CheckChance();
				if (guarded) {
					float guardValue = enemy._state._guard.CheckProtect();
					damage -= damage * guardValue / 100;
				}
			}

			//吸收魔法损失的魔法
			if (enemy._charAttribute.Abs_Magic() > 0) {
				// Abs_Magic gives the defender MP without reducing the damage: 200 damage at 25
				// percent restores 50 MP, with a minimum of 1.
				float absMagic = damage * enemy._charAttribute.Abs_Magic() / 100;
				absMagic = Mathf.Max(1, absMagic);
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_mana, Localization.Get("battle_absort") + "+" + Utils.GetBattleNumberStr(absMagic));
				enemy.SetMp(enemy._state._mp + absMagic);

				// Both branches follow the same order: the sleep and stun checks on the attacker,
				// then EP, then HP loss. Here EP is granted before HP drops, unlike the physical
				// path.
				if (damage > 0) {

					//Pet Sleep
					CheckPetSleep(self);
					//Hufu Stun
					CheckHufuStun(self);

					//Ep
					AddEp(enemy, 100 * damage / enemy.HPMax());
					enemy.SetHp(enemy._state._hp - damage);
					if (isDouble) {
						//message
						enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage_Double, "-" + Utils.GetBattleNumberStr(damage));
					} else {
						//message
						enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(damage));
					}
				}
			} else {
				//Pet Sleep
				CheckPetSleep(self);
				//Hufu Stun
				CheckHufuStun(self);

				//Ep
				AddEp(enemy, 100 * damage / enemy.HPMax());
				enemy.SetHp(enemy._state._hp - damage);
				if (isDouble) {
					//message
					enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage_Double, "-" + Utils.GetBattleNumberStr(damage));
				} else {
					//message
					enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(damage));
				}
			}

			//反弹
			if (enemy._thornsMagic) {
				// Magic thorns only apply to a defender with _thornsMagic, which the enhanced
				// skill_name_qishi_dunci sets. The YaZhi reduction matches the physical path.
				float thorns = CheckThornsDamage(self, enemy, damage);
				
				if (thorns > 0) {
					thorns = Mathf.Max(1, thorns);

					if (self is HeroBase && MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.YaZhi) > 0
					    && self._state._equipments.ContainsKey(7) && self._state._equipments[7] != null && self._state._equipments[7]._type == Equipment.EquipmentType.Shield) {
						thorns = thorns * (100f - MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.YaZhi)) / 100f;
						self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("pet_skill_name_YaZhi"));
						GameObject petShow = Resources.Load<GameObject> ("SkillEffects/BattlePet");
						Utils.Instance.QuickInstantiate(petShow, self.transform).GetComponent<BattlePet>().Setup(MapControl.Instance._pet_state.GetPet()._iconName, true, string.Empty);
					}

					if (thorns > 0) {
						self.SetHp(self._state._hp - thorns);
						self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(thorns));
					}
				}
				
				
				
			}
			
			//检查双倍攻击时启动的buffer
			CheckTriggerBuffer(self, enemy, isDouble, true);
		}
		
		//检查受攻击时buffer
		CheckRecoverUnderAttack(self, enemy);
		
		//触发受伤守护
		if (enemy is HeroBase && enemy._state._guard != null && guarded) {
			enemy.StartCoroutine(enemy._state._guard.Action(enemy, BattleControl.Instance.GetBattleHeros(), BattleControl.Instance.GetBattleEnemys(), SkillBase.SkillCastType.UnderAttack));
		}

		// Returns the damage after guard reduction, so callers heal by exactly what the defender
		// lost.
		return damage;
		
	}

	/// <summary>
	/// Each CheckIsImmune_ method returns true when the target has the matching immunity and posts
	/// the battle_immune message, so callers skip the debuff and still show why.
	/// </summary>
	private bool CheckIsImmune_sleep(CharBase target)
	{
		if (target._charAttribute.Immune_sleep()) {
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_immune"));
			return true;
		} else {
			return false;
		}
	}

	private bool CheckIsImmune_stun(CharBase target)
	{
		if (target._charAttribute.Immune_stun()) {
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_immune"));
			return true;
		} else {
			return false;
		}
	}

	private bool CheckIsImmune_slow(CharBase target)
	{
		if (target._charAttribute.Immune_slow()) {
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_immune"));
			return true;
		} else {
			return false;
		}
	}

	private bool CheckIsImmune_stone(CharBase target)
	{
		if (target._charAttribute.Immune_stone()) {
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_immune"));
			return true;
		} else {
			return false;
		}
	}

	private bool CheckIsImmune_poisoning(CharBase target)
	{
		if (target._charAttribute.Immune_poisoning()) {
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_immune"));
			return true;
		} else {
			return false;
		}
	}

	private bool CheckIsImmune_forbid_magic(CharBase target)
	{
		if (target._charAttribute.Immune_forbid_magic()) {
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_immune"));
			return true;
		} else {
			return false;
		}
	}

	private bool CheckIsImmune_blindness(CharBase target)
	{
		if (target._charAttribute.Immune_blindness()) {
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_immune"));
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// Rolls the guardian's on-hit debuffs against the target. The Invalid_equip_debuffer map
	/// buffer cancels all of them. Each status has its own roll, its own immunity check and its own
	/// base duration, which AddBuffer later scales. Poison needs no roll: any positive _poisoning
	/// applies it. Forbid heal has no immunity check.
	/// </summary>
	private void CheckBasicBuffer_guard(GuardianSpiritAttribute guardAttr, CharBase enemy)
	{
		//Hufu
		if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_equip_debuffer)) {
			return;
		}

		//Stun
		if (guardAttr._stun > Random.Range(0, 100) && !CheckIsImmune_stun(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_stun"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1;
			AddBuffer(enemy, "BF_Stun", temp, false);
		}
		//Sleep
		if (guardAttr._sleep > Random.Range(0, 100) && !CheckIsImmune_sleep(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sleep"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1.5f;
			AddBuffer(enemy, "BF_Sleep", temp, false);
		}
		//Slow
		if (guardAttr._slow > Random.Range(0, 100) && !CheckIsImmune_slow(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_slow"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1;
			AddBuffer(enemy, "BF_Slow", temp, false);
		}
		//Forbid_magic
		if (guardAttr._forbid_magic > Random.Range(0, 100) && !CheckIsImmune_forbid_magic(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_forbidmagic"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1.5f;
			AddBuffer(enemy, "BF_Forbid_magic", temp, false);
		}
		//Blindness
		if (guardAttr._blindness > Random.Range(0, 100) && !CheckIsImmune_blindness(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_blindness"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1.5f;
			AddBuffer(enemy, "BF_Blindness", temp, false);
		}
		//stone
		if (guardAttr._stone > Random.Range(0, 100) && !CheckIsImmune_stone(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_stone"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1;
			AddBuffer(enemy, "BF_Stone", temp, false);
		}
		//Poisoning
		if (guardAttr._poisoning > 0 && !CheckIsImmune_poisoning(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_poison"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 3;
			// Poison strength is reduced by the target's poison reduction percent: 40 with 25
			// percent becomes 30. addValue true stacks it onto any existing poison.
			temp._value = guardAttr._poisoning;
			//减免中毒伤害
			temp._value = temp._value * (100f - enemy._charAttribute.Reduce_poisoning_damage_percent()) / 100f;
			AddBuffer(enemy, "BF_Poisoning", temp, true);
		}
		//forbid heal
		if (guardAttr._noheal > Random.Range(0, 100)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_forbidheal"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 2;
			AddBuffer(enemy, "BF_Noheal", temp, false);
		}

	}

	/// <summary>
	/// Rolls the attacker's on-hit debuffs from its attribute totals. The Invalid_equip_debuffer
	/// map buffer only cancels them for hero attackers. The rules match the guardian version, plus
	/// frozen, which, like forbid heal, has no immunity check.
	/// </summary>
	private void CheckBasicBuffer(CharBase self, CharBase enemy)
	{
		if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_equip_debuffer) && (self is HeroBase)) {
			return;
		}

		//Stun
		if (self._charAttribute.Stun() > Random.Range(0, 100) && !CheckIsImmune_stun(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_stun"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1f;
			AddBuffer(enemy, "BF_Stun", temp, false);
		}
		//Sleep
		if (self._charAttribute.Sleep() > Random.Range(0, 100) && !CheckIsImmune_sleep(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sleep"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1.5f;
			AddBuffer(enemy, "BF_Sleep", temp, false);
		}
		//Slow
		if (self._charAttribute.Slow() > Random.Range(0, 100) && !CheckIsImmune_slow(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_slow"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1;
			AddBuffer(enemy, "BF_Slow", temp, false);
		}
		//Forbid_magic
		if (self._charAttribute.Forbid_magic() > Random.Range(0, 100) && !CheckIsImmune_forbid_magic(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_forbidmagic"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1.5f;
			AddBuffer(enemy, "BF_Forbid_magic", temp, false);
		}
		//Blindness
		if(self._charAttribute.Blindness() > Random.Range(0, 100) && !CheckIsImmune_blindness(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_blindness"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1.5f;
			AddBuffer(enemy, "BF_Blindness", temp, false);
		}
		//stone
		if (self._charAttribute.Stone() > Random.Range(0, 100) && !CheckIsImmune_stone(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_stone"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1;
			AddBuffer(enemy, "BF_Stone", temp, false);
		}
		//frozen
		if (self._charAttribute.Frozen() > Random.Range(0, 100)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_frozen"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 1;
			AddBuffer(enemy, "BF_Frozen", temp, false);
		}
		//Poisoning
		if (self._charAttribute.Poisoning() > 0 && !CheckIsImmune_poisoning(enemy)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_poison"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 3;
			temp._value = self._charAttribute.Poisoning();
			//减免中毒伤害
			temp._value = temp._value * (100f - enemy._charAttribute.Reduce_poisoning_damage_percent()) / 100f;
			AddBuffer(enemy, "BF_Poisoning", temp, true);
		}
		//forbid heal
		if (self._charAttribute.Noheal() > Random.Range(0, 100)) {
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_forbidheal"));
			BattleBuffer temp = new BattleBuffer();
			temp._duration = 2;
			AddBuffer(enemy, "BF_Noheal", temp, false);
		}

	}

	/// <summary>
	/// Adds or refreshes a timed buffer under key. Base durations are scaled first: a debuff on a
	/// boss ×3, a debuff on a rare enemy ×5, anything else ×10, buffs on bosses included. So a base
	/// stun of 1 lasts 3 on a boss, 5 on a rare enemy and 10 otherwise. A new key stores the passed
	/// object itself, so each call needs a fresh BattleBuffer.
	/// </summary>
	private void AddBuffer(CharBase charbase, string key, BattleBuffer buffer, bool addValue)
	{
		buffer.key = key;

		if (charbase._isBoss && buffer.IsDebuffer()) {
			buffer._duration *= 3;
		} else if (charbase._isRare && buffer.IsDebuffer()) {
			buffer._duration *= 5;
		} else {
			buffer._duration *= 10;
		}

		if (charbase._charAttribute._battleBuffer.ContainsKey(key)) {
			BattleBuffer temp = charbase._charAttribute._battleBuffer[key];
			if (addValue) {
				// addValue true sums the strengths; poison, defence-based physical shields and
				// double-value buffers use it. Poison 30 on top of 20 becomes 50.
				temp._value += buffer._value;
			} else {
				// Otherwise the stronger value wins and the levels add: an existing 30 with a new
				// 20 stays 30, and the level rises by the new buffer's _level.
				temp._value = Mathf.Max(temp._value, buffer._value);
				temp._level += buffer._level;
				// Mifa_nengliang shows its stacked level on the visual effect held by the buffer.
				if (key == "Mifa_nengliang") {
					temp._effectObj.GetComponent<BuffMiFa>().SetValue(temp._level);
				}
			}
			// The duration is replaced, not extended: 8 remaining and a new scaled 3 leaves 3.
			// _lastFrame is reset to the current action frame.
			temp._duration = buffer._duration;
			temp._lastFrame = BattleControl.Instance._actionFrame;
		} else {
			buffer._lastFrame = BattleControl.Instance._actionFrame;
			charbase._charAttribute.AddBattleBuffer(buffer);
		}
	}

	/// <summary>
	/// Applies one side of a skill, primary or effect, to one target. It returns false when an
	/// attack missed or a pet protected the target, so CastSkill can skip the effect side; all
	/// other types return true. val is scaled by valueRatio first. A non-null guardAttr routes
	/// Phy_attack, Magic_attack and Magic_attack_steal to the guardian versions, while
	/// Phy_magic_attack and Magic_phy_attack deal no damage with one.
	/// </summary>
	private bool CastSkillAddition(SkillBase skill, CharBase self, CharBase target, bool isEffect, float valueRatio, GuardianSpiritAttribute guardAttr = null)
	{
		bool casted = true;
		float val = 0;
		SkillBase.SkillType skillType;
		if (isEffect) {
			skillType = skill._effectType;
			val = skill.GetCurrentEffectValue ();
		} else {
			val = skill.GetCurrentValue ();
			skillType = skill._type;
		}
		// valueRatio 0.6 turns a value of 150 into 90. Cases that read the skill directly instead
		// of val, such as Slow and the hit counts, are not scaled.
		val *= valueRatio;
		switch (skillType) {
		//攻击-物理
		case SkillBase.SkillType.Phy_attack:
			if (guardAttr == null) {
				if (CheckHit (self, target)) {
					CheckDamage (self, target, val);
					CheckBasicBuffer (self, target);

					if (self._charAttribute.Phy_attack_add_magic () > 0) {
						CheckDamageM (self, target, self._charAttribute.Phy_attack_add_magic ());
					}
				} else {
					casted = false;
				}
			} else {
				// The guardian path does its own hit check inside CheckDamage_guard and leaves
				// casted true even on a miss.
				CheckDamage_guard(guardAttr, self, target, val);
			}
			break;
		// Bullet shot: each call is one hit with no extra magic damage. The number of calls comes
		// from the bullet count in CalculationSkillActionCount.
		case SkillBase.SkillType.All_bullet:
			//Hit
			if (CheckHit (self, target)) {
				CheckDamage (self, target, val);
				CheckBasicBuffer (self, target);
			} else {
				casted = false;
			}
			break;
		//攻击-物理 生命少于35%的话伤害翻倍
		case SkillBase.SkillType.Phy_attack_lowhp_double:
			//Hit
			if (CheckHit (self, target)) {
				float tempVal = val;
				// Below 35 percent HP the value doubles: 600 of 2000 HP is 30 percent, so 120
				// becomes 240.
				if (target._state._hp < target._charAttribute.Hp_max() * 0.35f) {
					tempVal *= 2;
				}
				CheckDamage (self, target, tempVal);
				CheckBasicBuffer (self, target);
				
				if (self._charAttribute.Phy_attack_add_magic () > 0) {
					CheckDamageM (self, target, self._charAttribute.Phy_attack_add_magic ());
				}
			} else {
				casted = false;
			}
			break;
		//攻击-物理 损失自身生命
		case SkillBase.SkillType.Phy_attack_reducehp:
			//Hit
			if (CheckHit (self, target)) {
				// Deals the same damage as Phy_attack. CastSkill takes the HP cost once, after all
				// targets.
				CheckDamage (self, target, val);
				CheckBasicBuffer (self, target);
				
				if (self._charAttribute.Phy_attack_add_magic () > 0) {
					CheckDamageM (self, target, self._charAttribute.Phy_attack_add_magic ());
				}
			} else {
				casted = false;
			}
			break;
		//攻击-物理 反噬
		case SkillBase.SkillType.Phy_attack_strikeback:
			//Hit
			if (CheckHit (self, target)) {
				CheckDamage (self, target, val);
				CheckBasicBuffer (self, target);
				
				if (self._charAttribute.Phy_attack_add_magic () > 0) {
					CheckDamageM (self, target, self._charAttribute.Phy_attack_add_magic ());
				}

				//反噬
				CheckStrikeback(self, target);
			} else {
				casted = false;
			}
			break;
		//攻击-物理 多次
		case SkillBase.SkillType.Phy_attack_times:
			//一般攻击
			for (int i = 0; i < (int)skill.GetCurrentEffectValue(); i++) {
				//Hit
				if (CheckHit (self, target)) {
					// The number of hits is the truncated effect value, so 3.7 gives 3. A miss
					// here doesn't set casted to false, so the effect side still runs.
					CheckDamage (self, target, val);
					CheckBasicBuffer (self, target);
					
					if (self._charAttribute.Phy_attack_add_magic () > 0) {
						CheckDamageM (self, target, self._charAttribute.Phy_attack_add_magic ());
					}
				}
			}
			break;

		//攻击-物理&法术
		case SkillBase.SkillType.Phy_magic_attack:
			//Pet
			if (CheckPetProtect(self, target)) {
				// A pet save cancels both halves. Otherwise the magic half at val/2 runs even when
				// the physical hit missed, although casted becomes false.
				casted = false;
			} else if (guardAttr == null) {
				//Hit
				if (CheckHit (self, target)) {
					CheckDamage (self, target, val);
					CheckBasicBuffer (self, target);
				} else {
					casted = false;
				}
				
				CheckDamageM (self, target, val/2);
			}
			break;

		//攻击-法术&物理
		case SkillBase.SkillType.Magic_phy_attack:
			//Pet
			if (CheckPetProtect(self, target)) {
				casted = false;
			} else if (guardAttr == null) {
				// Reverse order: magic at full value first, then a physical half at val/2 that
				// needs a hit.
				CheckDamageM (self, target, val);
				
				//Hit
				if (CheckHit (self, target)) {
					CheckDamage (self, target, val / 2);
					CheckBasicBuffer (self, target);
				} else {
					casted = false;
				}
			}
			break;
		//攻击-法术
		case SkillBase.SkillType.Magic_attack:
			//Pet
			if (CheckPetProtect(self, target)) {
				casted = false;
			} else if (guardAttr == null) {
				// Magic attacks have no hit or dodge roll, only pet protection.
				CheckDamageM (self, target, val);
			} else {
				CheckDamageM_guard(guardAttr, self, target, val);
			}
			break;
		//攻击-法术 多次
		case SkillBase.SkillType.Magic_attack_times:
			//一般攻击
			for (int i = 0; i < (int)skill.GetCurrentEffectValue(); i++) {
				//Pet
				if (!CheckPetProtect(self, target)) {
					// Each magic hit rolls pet protection again, and casted stays true whatever
					// happens.
					CheckDamageM (self, target, val);
				}
			}
			break;
		//攻击 法术 伤害转为生命
		case SkillBase.SkillType.Magic_attack_steal:
			//Pet
			if (!CheckPetProtect(self, target)) {
				float temp = 0;
				if (guardAttr == null) {
					temp = CheckDamageM (self, target, val);
				} else {
					temp = CheckDamageM_guard(guardAttr, self, target, val);
				}
				
				if (temp > 0) {
					// The caster heals by all the damage dealt after shields and guard.
					self.SetHp(self._state._hp + temp);
					self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Heal, "+" + Utils.GetBattleNumberStr(temp));
				}
			}
			break;
		//攻击 法术 伤害转为生命 加血给生命最少的友方
		case SkillBase.SkillType.Magic_attack_heal:
			//Pet
			if (!CheckPetProtect(self, target)) {
				float temp = CheckDamageM (self, target, val);
				
				if (temp > 0) {
					CharBase finder = null;
					// Starting the search at 2 lets the first hero with an HP ratio below 2 become
					// the initial pick; the lowest ratio wins and ties keep the earlier hero. The
					// heal goes to BattleControl's hero list whichever side cast it.
					float lowHp = 2f;
					List<CharBase> heros = BattleControl.Instance.GetBattleHeros();
					foreach (CharBase hero in heros) {
						if ((hero._state._hp / hero._charAttribute.Hp_max()) < lowHp) {
							finder = hero;
							lowHp = hero._state._hp / hero._charAttribute.Hp_max();
						}
					}
					
					if (finder != null) {
						finder.SetHp(finder._state._hp + temp);
						finder._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Heal, "+" + Utils.GetBattleNumberStr(temp));
					}
				}
			}
			break;
		//攻击 法术 降速
		case SkillBase.SkillType.Magic_attack_act:
			//Pet
			if (!CheckPetProtect(self, target)) {
				float temp = CheckDamageM (self, target, val);
				// Under Invalid_de_act a hero caster still deals the damage, but the gauge drain
				// is skipped.
				if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_de_act) && (self is HeroBase)) {
					break;
				}

				float atkCD = target.GetAtkCD ();
				float delCD1 = atkCD;
				// The drain equals the whole current gauge, which sets it to 0. For this skill
				// type CastSkill then gives every hero +1000.
				target.SetAtkCD (atkCD-delCD1);
				target._charAttribute.AddBattleStatusMessage (BattleStatusMessage.StatusType.Sub_act, "-" + delCD1.ToString ("f0"));
			}

			break;

		//增加防御_数值
		case SkillBase.SkillType.Add_def:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_def"));
			// Add_def and Add_def_percent write the same BF_Add_def key, so a later cast merges
			// with an earlier one by keeping the larger value.
			BattleBuffer buffer1 = new BattleBuffer();
			buffer1._value = val;
			buffer1._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_def", buffer1, false);
			break;

		//增加防御力_百分比
		case SkillBase.SkillType.Add_def_percent:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_def"));
			BattleBuffer buffer2 = new BattleBuffer();
			buffer2._value = val;
			buffer2._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_def", buffer2, false);
			break;

		//增加防御力_百分比_魔防
		case SkillBase.SkillType.Add_def_percent_magic:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_defM"));
			BattleBuffer buffer3 = new BattleBuffer();
			buffer3._value = val;
			buffer3._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_def_magic", buffer3, false);
			break;
			
		//减少攻击力_数值
		case SkillBase.SkillType.De_attack:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sub_attack"));
			BattleBuffer buffer4 = new BattleBuffer();
			buffer4._value = val;
			buffer4._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Sub_attack", buffer4, false);
			break;

		//减少攻击力_百分比
		case SkillBase.SkillType.De_attack_percent:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sub_attack"));
			BattleBuffer buffer5 = new BattleBuffer();
			buffer5._value = val;
			buffer5._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Sub_attack", buffer5, false);
			break;

		//减少攻击力_百分比_魔攻
		case SkillBase.SkillType.De_attack_percent_magic:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sub_attackM"));
			BattleBuffer buffer6 = new BattleBuffer();
			buffer6._value = val;
			buffer6._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Sub_attack_magic", buffer6, false);
			break;

		//减少防御力_百分比
		case SkillBase.SkillType.De_def_percent:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sub_def"));
			BattleBuffer buffer7 = new BattleBuffer();
			buffer7._value = val;
			buffer7._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Sub_def", buffer7, false);
			break;

		//减少防御力_百分比_魔防
		case SkillBase.SkillType.De_def_percent_magic:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sub_defM"));
			BattleBuffer buffer8 = new BattleBuffer();
			buffer8._value = val;
			buffer8._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Sub_def_magic", buffer8, false);
			break;

		//增加生命_数值
		case SkillBase.SkillType.Add_hp:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_hp"));
			BattleBuffer buffer9 = new BattleBuffer();
			buffer9._value = val;
			buffer9._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_hp", buffer9, false);
			break;

		//增加倍攻几率_百分比_魔攻
		case SkillBase.SkillType.Add_double_attack_magic:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_double_percent"));
			BattleBuffer buffer10 = new BattleBuffer();
			buffer10._value = val;
			buffer10._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_double_attack_magic", buffer10, false);
			break;

		//增加倍攻几率_百分比
		case SkillBase.SkillType.Add_double_attack:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_double_percent"));
			BattleBuffer buffer11 = new BattleBuffer();
			buffer11._value = val;
			buffer11._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_double_attack", buffer11, false);
			break;

		//增加倍攻伤害_数值
		case SkillBase.SkillType.Add_double_attack_value:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_double_value"));
			BattleBuffer buffer12 = new BattleBuffer();
			buffer12._value = val;
			buffer12._duration = skill.GetCurrentDuration();
			// Double-value buffers stack by addition instead of keeping the larger value.
			AddBuffer(target, "BF_Add_double_value", buffer12, true);
			break;

		//增加倍攻伤害_数值_物理与魔法
		case SkillBase.SkillType.Add_double_value:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_double_value"));
			BattleBuffer buffer13 = new BattleBuffer();
			buffer13._value = val;
			buffer13._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_double_value", buffer13, true);

			// A new object is needed because AddBuffer stores the first one itself when the key is
			// new; reusing it would tie both keys to one buffer.
			buffer13 = new BattleBuffer();
			buffer13._value = val;
			buffer13._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_double_value_magic", buffer13, true);
			break;

		//增加闪避_数值
		case SkillBase.SkillType.Add_dodge:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_dadge"));
			BattleBuffer buffer14 = new BattleBuffer();
			buffer14._value = val;
			buffer14._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_Dodge", buffer14, false);
			break;

		//增加防挡_数值
		case SkillBase.SkillType.Add_block:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_block"));
			BattleBuffer buffer15 = new BattleBuffer();
			buffer15._value = val;
			buffer15._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_Block", buffer15, false);
			break;

		//增加速度_百分比
		case SkillBase.SkillType.Add_speed_percent:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_speed"));
			BattleBuffer buffer16 = new BattleBuffer();
			buffer16._value = val;
			buffer16._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_Speed", buffer16, false);
			break;

		//增加攻击力_百分比
		case SkillBase.SkillType.Add_attack_percent:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_attack"));
			BattleBuffer buffer17 = new BattleBuffer();
			buffer17._value = val;
			buffer17._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_attack", buffer17, false);
			break;

		//增加攻击力_百分比 增加倍攻伤害数值
		case SkillBase.SkillType.Add_attack_percent_Add_double_attack_value:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_attack"));
			BattleBuffer buffer18 = new BattleBuffer();
			buffer18._value = val;
			buffer18._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_attack", buffer18, false);

			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_double_value"));
			buffer18 = new BattleBuffer();
			buffer18._value = val;
			buffer18._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_double_value", buffer18, true);
			break;


		//回复生命,根据法力值计算
		case SkillBase.SkillType.Heal:
			// The heal scales with the caster's magic attack: 400 at val 50 heals 200, before
			// CheckHeal applies its double and halving rules.
			float healHp = self._charAttribute.Attack_magic() * val / 100;
			CheckHeal(self, target, healHp);
			break;

		//回复法力
		case SkillBase.SkillType.Heal_mana:
			// The mana heal is the flat value, with no link to magic attack.
			float healMp = val;
			CheckHealMana(self, target, healMp);
			break;

		//吸收伤害,根据法力值计算
		case SkillBase.SkillType.Abs_all_damage:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer19 = new BattleBuffer();
			// Shield size is the caster's magic attack times val percent: 400 at 50 gives 200.
			// When a shield already exists, the larger value is kept.
			buffer19._value = self._charAttribute.Attack_magic() * val / 100;
			buffer19._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Abs_all_damage", buffer19, false);
			break;

		//吸收物理伤害,根据法力值计算
		case SkillBase.SkillType.Abs_phy_damage_baseon_magic:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer20 = new BattleBuffer();
			buffer20._value = self._charAttribute.Attack_magic() * val / 100;
			buffer20._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Abs_phy_damage", buffer20, false);
			break;

		//吸收魔法伤害,根据法力值计算
		case SkillBase.SkillType.Abs_magic_damage_baseon_magic:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer21 = new BattleBuffer();
			buffer21._value = self._charAttribute.Attack_magic() * val / 100;
			buffer21._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Abs_magic_damage", buffer21, false);
			break;

		//护盾
		case SkillBase.SkillType.Recover_hp_under_attack_shield:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer22 = new BattleBuffer();
			buffer22._value = self._charAttribute.Attack_magic() * val / 100;
			buffer22._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Recover_Hp", buffer22, false);
			break;

		//降低速度_数值
		case SkillBase.SkillType.Slow:
			if (!CheckIsImmune_slow(target)) {
				target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_slow"));
				BattleBuffer buffer23 = new BattleBuffer();
				// Slow reads the effect value directly, so it ignores valueRatio.
				buffer23._value = skill.GetCurrentEffectValue();
				buffer23._duration = skill.GetCurrentDuration();
				AddBuffer(target, "BF_Slow", buffer23, false);
			}
			break;

		case SkillBase.SkillType.Add_attack_once:
			BattleBuffer buffer24 = new BattleBuffer();
			buffer24._value = val;
			// A base duration of 1000, scaled ×10 by AddBuffer, keeps the bonus in place until
			// CheckDamage uses it up on the next physical damage.
			buffer24._duration = 1000f;
			AddBuffer(target, "BF_Add_attack_power", buffer24, false);
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			break;

		//吸收物理伤害
		case SkillBase.SkillType.Abs_phy_damage:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer27 = new BattleBuffer();
			buffer27._value = val;
			buffer27._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Abs_phy_damage", buffer27, false);
			break;

		//吸收物理伤害,根据防御力计算
		case SkillBase.SkillType.Abs_phy_baseon_def:
			BattleBuffer buffer28 = new BattleBuffer();
			// The shield comes from the caster's Def: 50 percent of 300 gives 150. Because
			// addValue is true, it stacks onto an existing BF_Abs_phy_damage.
			buffer28._value = val * self._charAttribute.Def() / 100;
			buffer28._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Abs_phy_damage", buffer28, true);
			break;

		//Stun
		case SkillBase.SkillType.Stun:
			// Stun, forbid magic and blindness each roll the skill's current chance and respect
			// the matching immunity.
			float chance = skill.GetCurrentChance();
			if (chance > Random.Range(0, 100) && !CheckIsImmune_stun(target)) {
				target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_stun"));
				BattleBuffer buffer25 = new BattleBuffer();
				buffer25._duration = skill.GetCurrentDuration();
				AddBuffer(target, "BF_Stun", buffer25, false);
			}
			break;

		//Forbid magic
		case SkillBase.SkillType.Forbid_magic:
			float chance2 = skill.GetCurrentChance();
			if (chance2 > Random.Range(0, 100) && !CheckIsImmune_forbid_magic(target)) {
				target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_forbidmagic"));
				BattleBuffer buffer26 = new BattleBuffer();
				buffer26._duration = skill.GetCurrentDuration();
				AddBuffer(target, "BF_Forbid_magic", buffer26, false);
			}
			break;

		//Blindness
		case SkillBase.SkillType.Blindness:
			float chance3 = skill.GetCurrentChance();
			if (chance3 > Random.Range(0, 100) && !CheckIsImmune_blindness(target)) {
				target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_blindness"));
				BattleBuffer buffer26 = new BattleBuffer();
				buffer26._duration = skill.GetCurrentDuration();
				AddBuffer(target, "BF_Blindness", buffer26, false);
			}
			break;

		//加速度_点
		case SkillBase.SkillType.Add_act:
			float addAct = val;
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			target.SetAtkCD(target.GetAtkCD() + addAct);
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_act, "+" + addAct.ToString("f0"));
			break;

			
		//加子弹
		case SkillBase.SkillType.Add_bullet:
			// Truncated to whole bullets: 2.5 adds 2.
			int addBullet = (int)val;
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			target.SetBullet(target._bullet + addBullet);
			break;

		//减速度_数值
		case SkillBase.SkillType.De_act:
			if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_de_act) && (self is HeroBase)) {
				break;
			}

			float flatDelCD = val;
			// Flat drain cut for stronger targets: 300 removes 100 from a boss and 150 from a rare
			// enemy.
			if (target._isBoss) {
				flatDelCD /= 3;
			} else if (target._isRare) {
				flatDelCD /= 2;
			}
			target.SetAtkCD(target.GetAtkCD() - flatDelCD);
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Sub_act, "-" + flatDelCD.ToString ("f0"));
			break;

		//减速度_百分比
		case SkillBase.SkillType.De_act_pecent:
			if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_de_act) && (self is HeroBase)) {
				break;
			}
			
			float attackCD = target.GetAtkCD();
			// Drains a percent of the current gauge: 500 at 20 percent removes 100 before the boss
			// or rare division.
			float delCD = attackCD * val / 100;
			if (target._isBoss) {
				delCD /= 3;
			} else if (target._isRare) {
				delCD /= 2;
			}
			target.SetAtkCD(attackCD - delCD);
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Sub_act, "-" + delCD.ToString ("f0"));
			break;

		//全属性加成
		case SkillBase.SkillType.Add_all:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer29 = new BattleBuffer();
			buffer29._value = val;
			buffer29._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_all", buffer29, false);
			break;

		//中毒
		case SkillBase.SkillType.Poisoning:
			if (!CheckIsImmune_poisoning(target)) {
				target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_poison"));
				BattleBuffer buffer30 = new BattleBuffer();
				buffer30._duration = 3;
				buffer30._value = val;
				//减免中毒伤害
				buffer30._value = buffer30._value * (100f - target._charAttribute.Reduce_poisoning_damage_percent()) / 100f;
				AddBuffer(target, "BF_Poisoning", buffer30, true);
			}
			break;

		//幻兴魔症
		case SkillBase.SkillType.Add_mana_huanxing:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer31 = new BattleBuffer();
			buffer31._duration = skill.GetCurrentDuration();
			// The value is a percent of the target's max MP: 10 with 800 max MP gives 80.
			buffer31._value = val * target._charAttribute.Mp_max() / 100f;
			AddBuffer(target, "BF_Huanxing", buffer31, false);
			break;

		case SkillBase.SkillType.Reduce_phy_damage:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer32 = new BattleBuffer();
			buffer32._value = val;
			// These reductions use fixed base durations instead of the skill's duration. Flat and
			// percent physical reduction share BF_Reduce_phy_damage, so they merge by keeping the
			// larger value.
			buffer32._duration = 3f;
			AddBuffer(target, "BF_Reduce_phy_damage", buffer32, false);
			break;

		case SkillBase.SkillType.Reduce_phy_damage_percent:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer33 = new BattleBuffer();
			buffer33._value = val;
			buffer33._duration = 2f;
			AddBuffer(target, "BF_Reduce_phy_damage", buffer33, false);
			break;
			
		case SkillBase.SkillType.Reduce_magic_damage:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer34 = new BattleBuffer();
			buffer34._value = val;
			buffer34._duration = 3f;
			AddBuffer(target, "BF_Reduce_magic_damage", buffer34, false);
			break;

		case SkillBase.SkillType.Reduce_all_damage:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer35 = new BattleBuffer();
			buffer35._value = val;
			buffer35._duration = 3f;
			AddBuffer(target, "BF_Reduce_all_damage", buffer35, false);
			break;

		//满屏定住
		case SkillBase.SkillType.Stay:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, skill.GetName());
			BattleBuffer buffer36 = new BattleBuffer();
			buffer36._duration = 2f;
			AddBuffer(target, "BF_Stay", buffer36, false);
			break;

		//减少速度_百分比
		case SkillBase.SkillType.De_speed_percent:
			if (!CheckIsImmune_slow(target)) {
				target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sub_speed"));
				BattleBuffer buffer37 = new BattleBuffer();
				buffer37._duration = skill.GetCurrentDuration();
				buffer37._value = val;
				AddBuffer(target, "BF_Sub_Speed", buffer37, false);
			}
			break;

		//消除全部负面效果
		case SkillBase.SkillType.Remove_all_debuffer:
			// false removes every debuff; true removes one.
			target._charAttribute.RemoveDebuffer(false);
			break;
				
		//消除一个负面效果
		case SkillBase.SkillType.Remove_one_debuffer:
			target._charAttribute.RemoveDebuffer(true);
			break;

		//增加伤害_百分比
		case SkillBase.SkillType.Add_attack_all_percent:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, skill.GetName());
			BattleBuffer buffer38 = new BattleBuffer();
			buffer38._duration = skill.GetCurrentDuration();
			buffer38._value = val;
			AddBuffer(target, "BF_Add_attack", buffer38, false);

			buffer38 = new BattleBuffer();
			buffer38._duration = skill.GetCurrentDuration();
			buffer38._value = val;
			AddBuffer(target, "BF_Add_attack_magic", buffer38, false);
			break;

		//无视防御
		case SkillBase.SkillType.Ignore_def:
			// Ignore_def always buffs the caster, whatever the target, and CastSkill repeats it
			// once for each target.
			self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_ignore_def"));
			BattleBuffer buffer39 = new BattleBuffer();
			buffer39._duration = skill.GetCurrentDuration();
			AddBuffer(self, "BF_Ignore_def", buffer39, false);
			break;

		//增加怒气恢复速度
		case SkillBase.SkillType.Add_ep_speed:
			target._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_add_angry"));
			BattleBuffer buffer40 = new BattleBuffer();
			buffer40._value = val;
			buffer40._duration = skill.GetCurrentDuration();
			AddBuffer(target, "BF_Add_ep_speed", buffer40, false);
			break;

		//咒术增加Sp
		case SkillBase.SkillType.Mifa_nengliang:
			self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("battle_mifanengliang"));
			BattleBuffer buffer41 = new BattleBuffer();
			buffer41._value = val;
			buffer41._duration = 3;
			// Each cast adds level 1 to the stacked buffer through AddBuffer, and the visual shows
			// the new level.
			buffer41._level = 1;
			AddBuffer(self, "Mifa_nengliang", buffer41, false);
			break;

		//复活
		case SkillBase.SkillType.Fuhuo:
			if (self is HeroBase) {
				// val is a percent turned into a fraction, so 30 becomes 0.3. A hero caster
				// revives the target; other casters call FuhuoEnemy with no target.
				BattleControl.Instance.FuhuoHero(target, val / 100);
			} else {
				BattleControl.Instance.FuhuoEnemy(val / 100);
			}
			break;

		//变形为狼
		case SkillBase.SkillType.Trans_wolf:
			// Only hero casters toggle wolf form, flipping the target's current _isWolf. The
			// target is cast to HeroBase.
			if (self is HeroBase) {
				((HeroBase)target).SetWolf(!target._state._isWolf, val, true);
			}
			break;
		}

		return casted;

	}

	/// <summary>
	/// Adds EP to target unless Invalid_ep_increase is on the map, which blocks EP gain for both
	/// sides. BF_Add_ep_speed raises the gain by its percent: 5 EP with a value of 40 becomes 7.
	/// </summary>
	public void AddEp(CharBase target, float ep)
	{
		if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Invalid_ep_increase)) {
			return;
		}

		float tempEp = ep;
		//增加怒气恢复速度
		if (target._charAttribute._battleBuffer.ContainsKey("BF_Add_ep_speed")) {
			tempEp = tempEp + target._charAttribute._battleBuffer["BF_Add_ep_speed"]._value * ep / 100;
		}
		target.SetEp(target._state._ep + tempEp);
	}

	/// <summary>
	/// Charges a skill's costs. Active and Start skills pay mana, reduced by Reduce_manacost
	/// percent, plus any bullet cost. Manual skills empty the bullets when they have a bullet cost
	/// and reset EP. Any cast with _halfAct then adds 500 to the caster's gauge.
	/// </summary>
	public void SkillCost(SkillBase skill, CharBase self)
	{
		if (skill == null) {
			return;
		}

		if (skill._castType == SkillBase.SkillCastType.Active || skill._castType == SkillBase.SkillCastType.Start) {
			// A cost of 100 with 20 percent reduction costs 80. A reduction above 100 gives a
			// negative cost, which refunds mana unless _dontAddCost clamps it to between 0 and the
			// full cost.
			float reduceManacost = skill.GetCurrentManaCost() * (100f -self._charAttribute.Reduce_manacost()) / 100f;
			if (skill._dontAddCost) {
				reduceManacost = Mathf.Max(0, Mathf.Min(skill.GetCurrentManaCost(), reduceManacost));
			}

			// A pending _noManaCost flag makes one Active hero skill free and is cleared by it.
			// The character whose _char_index is 11 neither uses it nor clears it.
			if (self is HeroBase && BattleControl.Instance._noManaCost && skill._castType == SkillBase.SkillCastType.Active && self._char_index != 11) {
				BattleControl.Instance._noManaCost = false;
			} else {
				self.SetMp(self._state._mp - reduceManacost);
			}

			// Bullet cost is deducted only for Active and Start skills; Manual skills instead drop
			// the bullets to 0.
			if (skill.GetCurrentBulletCost() > 0) {
				self.SetBullet(self._bullet - skill.GetCurrentBulletCost());
			}
		} else if (skill._castType == SkillBase.SkillCastType.Manual) {
			if (skill.GetCurrentBulletCost() > 0) {
				self.SetBullet(0);
			}

			// _halfEp leaves 50 EP after a Manual cast instead of 0.
			if (skill._halfEp) {
				self.SetEp(50f);
			} else {
				self.SetEp(0f);
			}
		}

		//Halfact
		if (skill._halfAct) {
			self.SetAtkCD(self.GetAtkCD() + 500f);
		}
	}
	
	/// <summary>
	/// Resolves a cast. A null skill is a normal attack on each enemy: 100 percent physical damage
	/// with debuffs, extra magic damage, and a chance of extra attacks. Otherwise each enemy gets
	/// the primary side, scaled down after the first, and the effect side if the primary landed.
	/// Each friend gets both sides unconditionally. Finally the HP cost and team gauge rules for
	/// two skill types apply.
	/// </summary>
	public void CastSkill(SkillBase skill, CharBase self, List<CharBase> friends, List<CharBase> enemies, GuardianSpiritAttribute guardAttr = null)
	{
		if( skill == null)  // 英雄普通攻击
		{
			foreach (CharBase target in enemies) {
				// Normal attacks use 100 as the damage percent.
				if (CheckHit (self, target)) {
					CheckDamage (self, target, 100);

					CheckBasicBuffer(self, target);

					if (self._charAttribute.Phy_attack_add_magic () > 0) {
						CheckDamageM (self, target, self._charAttribute.Phy_attack_add_magic ());
					}
				}

				//Addition Attack
				if (self._charAttribute._triggerBuffer.ContainsKey("Attack_addition_time") && self._charAttribute._triggerBuffer["Attack_addition_time"]._chance > Random.Range(0,100)) {
					// Extra attacks are rolled per target even when the first hit missed. Chance
					// 30, effect value 2 and value 50 give a 30 percent chance of two more hits at
					// 50 percent each. The loop compares against _effectValue directly, so a
					// fractional value rounds up.
					for (int i = 0; i < self._charAttribute._triggerBuffer["Attack_addition_time"]._effectValue; i++) {
						if (CheckHit (self, target)) {
							CheckDamage (self, target, self._charAttribute._triggerBuffer["Attack_addition_time"]._value);
							
							CheckBasicBuffer(self, target);

							if (self._charAttribute.Phy_attack_add_magic () > 0) {
								CheckDamageM (self, target, self._charAttribute.Phy_attack_add_magic ());
							}
						}
					}
				}
				
			}
		}
		else
		{
			//first target gets the full value
			for(int i=0; i<enemies.Count; i++) {
				CharBase target = enemies[i];
				// Only the first enemy in the list gets the full value. With skill.valueRatio 0.5,
				// a value of 200 gives 200 to the first enemy and 100 to each later one. The
				// effect side always uses ratio 1.
				float valueRatio = 1;
				if(i> 0)
					valueRatio = skill.valueRatio;
				bool casted = CastSkillAddition(skill, self, target, false, valueRatio, guardAttr);
				// The effect side applies only when the primary side landed.
				if (casted)
					CastSkillAddition(skill, self, target, true, 1, guardAttr);
				
				
			}

			// Friends get both sides unconditionally, with no ratio and no casted check.
			foreach (CharBase target in friends ) {
				CastSkillAddition (skill, self, target, false, 1, guardAttr);
				CastSkillAddition (skill, self, target, true, 1, guardAttr);
			}

			if (skill._type == SkillBase.SkillType.Phy_attack_reducehp) {
				// The HP cost is 20 percent of max HP, taken once after all targets and outside
				// the damage pipeline: 2000 max HP costs 400.
				float reduceHp = self._charAttribute.Hp_max() * 0.2f;
				self._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(reduceHp));
				self.SetHp(self._state._hp - reduceHp);
			}

			//神马都敢拼
			if (skill._type == SkillBase.SkillType.Magic_attack_act) {
				// Every hero gains 1000 gauge after this skill, whichever side cast it.
				List<CharBase> heros = BattleControl.Instance.GetBattleHeros();
				foreach(CharBase ch in heros) {
					float addAct = 1000;
					ch.SetAtkCD(ch.GetAtkCD() + addAct);
					ch._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_act, "+" + addAct.ToString("f0"));
				}
			}
		}
	}

	/// <summary>
	/// Decides how many times a cast repeats. A normal attack uses the caster's _attackCount.
	/// Otherwise an _actionCount above 1 wins, then Random_count_enemy gives 4 to 7 (the upper
	/// bound is exclusive), then All_bullet uses the current bullet count. Everything else acts
	/// once.
	/// </summary>
	public int CalculationSkillActionCount(SkillBase skill, CharBase self)
	{
		int actionCount = 1;
		if (skill == null) {
			actionCount = self._attackCount;
		} else if (skill._actionCount > 1) {
			actionCount = skill._actionCount;
		} else if (skill._targetType == SkillBase.TargetType.Random_count_enemy) {
			actionCount = Random.Range(4, 8);
		} else if (skill._type == SkillBase.SkillType.All_bullet) {
			actionCount = self._bullet;
		}
		return actionCount;
	}

	/// <summary>
	/// Clears targetFriends and targetEnemies and then fills them. Living characters at positions
	/// 0–3 count as front row and those at 4 and up as back row; negative positions are in neither
	/// list. Cases that read friends or enemies directly, rather than the living lists, do not
	/// filter out the dead.
	/// </summary>
	public void CalculationSkillTarget(SkillBase skill, CharBase self, List<CharBase> friends, List<CharBase> enemies, ref List<CharBase> targetFriends, ref List<CharBase> targetEnemies)
	{
		targetFriends.Clear();
		targetEnemies.Clear();
		List<CharBase> alive_heros = new List<CharBase>();
		List<CharBase> alive_heros_back = new List<CharBase>();
		List<CharBase> alive_enemys = new List<CharBase>();
		List<CharBase> alive_enemys_back = new List<CharBase>();

		foreach (CharBase hero in friends) {
			if (!hero.IsDead() && hero._state._position >= 0 && hero._state._position < 4) {
				alive_heros.Add(hero);
			} else if (!hero.IsDead() && hero._state._position >= 4) {
				alive_heros_back.Add(hero);
			}
		}
		foreach (CharBase enemy in enemies) {
			if (!enemy.IsDead() && enemy._state._position >= 0 && enemy._state._position < 4) {
				alive_enemys.Add(enemy);
			} else if (!enemy.IsDead() && enemy._state._position >= 4) {
				alive_enemys_back.Add(enemy);
			}
		}
		if (skill == null) {
			if (enemies.Count > 0) {
				targetEnemies.Clear();
				// Normal-attack target: _attackAll takes every enemy, an _attackCount above 1
				// takes one random enemy from the whole list, and otherwise a random front-row
				// target is preferred.
				if (self._attackAll) {
					foreach (CharBase enemy in enemies) {
						targetEnemies.Add(enemy);
					}
				} else if (self._attackCount > 1) {
					CharBase target = null;
					int index = Random.Range(0, enemies.Count);
					target = enemies[index];
					if (target != null) {
						targetEnemies.Add(target);
					}
				} else {
					//普通攻击
					CharBase target = findOneRandomTarget(alive_enemys, alive_enemys_back);
					if (target != null) {
						targetEnemies.Add(target);
					}
				}
			}
		} else {
			switch (skill._targetType) {
			//自己
			case SkillBase.TargetType.Self:
				//目标为自己
				targetFriends.Add(self);
				break;
				
				//己方前面的人
			case SkillBase.TargetType.Front_friends:
				if (alive_heros.Count > 0) {
					foreach (CharBase hero in alive_heros) {
						targetFriends.Add(hero);
					}
				} else if (alive_heros_back.Count > 0) {
					foreach (CharBase hero in alive_heros_back) {
						targetFriends.Add(hero);
					}
				}
				break;
				
				//己方全部人
			case SkillBase.TargetType.All_friends:
				// All_friends adds every friend as passed, living or not.
				foreach (CharBase hero in friends) {
					targetFriends.Add(hero);
				}
				break;
				
				//生命值最低的友方
			case SkillBase.TargetType.One_lowhp_friend:
				if (friends.Count > 0) {
					CharBase tempHero = null;
					// Starting at 2 lets the first friend with an HP ratio below 2 become the
					// initial pick; the lowest ratio wins and ties keep the earlier friend.
					float lowHp = 2f;
					foreach (CharBase hero in friends) {
						if ((hero._state._hp / hero._charAttribute.Hp_max()) < lowHp) {
							tempHero = hero;
							lowHp = hero._state._hp / hero._charAttribute.Hp_max();
						}
					}
					
					if (tempHero != null) {
						targetFriends.Add(tempHero);
					}
				}
				break;
				
				//已死亡的友方
			case SkillBase.TargetType.One_dead_friend:
				if (friends.Count > 0) {
					
					// Searches BattleControl's hero list rather than friends and takes the first
					// dead hero with a non-negative position; friends only has to be non-empty.
					foreach (CharBase hero in BattleControl.Instance._this_battle_heros) {
						if (hero._state._position >= 0 && hero.IsDead()) {
							targetFriends.Add(hero);
							break;
						}
					}
				}
				break;
				
				//己方生命最少二人
			case SkillBase.TargetType.Two_lowhp_friend:
				if (friends.Count > 0) {
					CharBase tempHero = null;
					float lowHp = 2f;
					foreach (CharBase hero in friends) {
						if ((hero._state._hp / hero._charAttribute.Hp_max()) < lowHp) {
							tempHero = hero;
							lowHp = hero._state._hp / hero._charAttribute.Hp_max();
						}
					}
					
					if (tempHero != null) {
						targetFriends.Add(tempHero);
						
						// The second pass skips the first pick, so with a single friend only one
						// target is added.
						tempHero = null;
						lowHp = 2f;
						foreach (CharBase hero in friends) {
							if (!targetFriends.Contains(hero) && (hero._state._hp / hero._charAttribute.Hp_max()) < lowHp) {
								tempHero = hero;
								lowHp = hero._state._hp / hero._charAttribute.Hp_max();
							}
						}
						
						if (tempHero != null) {
							targetFriends.Add(tempHero);
						}
					}
				}
				break;
				
				//生命值最低的敌方
			case SkillBase.TargetType.One_lowhp_enemy:
				if (enemies.Count > 0) {
					CharBase tempEnemy = null;
					float lowHp = 2f;
					foreach (CharBase enemy in enemies) {
						if ((enemy._state._hp / enemy._charAttribute.Hp_max()) < lowHp) {
							tempEnemy = enemy;
							lowHp = enemy._state._hp / enemy._charAttribute.Hp_max();
						}
					}
					
					if (tempEnemy != null) {
						targetEnemies.Add(tempEnemy);
					}
				}
				break;
				
				//防御力最低的敌方
			case SkillBase.TargetType.One_lowdef_enemy:
				if (enemies.Count > 0) {
					CharBase tempEnemy = null;
					// Starting from float.MaxValue lets the first enemy become the initial pick.
					float lowDef = float.MaxValue;
					foreach (CharBase enemy in enemies) {
						if (enemy._charAttribute.Def() < lowDef) {
							tempEnemy = enemy;
							lowDef = enemy._charAttribute.Def();
						}
					}
					
					if (tempEnemy != null) {
						targetEnemies.Add(tempEnemy);
					}
				}
				break;
				
				//随机的一个敌方
			case SkillBase.TargetType.One_random_enemy:
				if (enemies.Count > 0) {
					int index = Random.Range(0, enemies.Count);
					CharBase target = enemies[index];
					if (target != null) {
						targetEnemies.Add(target);
					}
				}
				break;
				
				//随机的N个敌方
			case SkillBase.TargetType.Random_count_enemy:
				if (enemies.Count > 0) {
					CharBase target = null;
					// Only one random enemy is picked per call; CalculationSkillActionCount gives
					// 4 to 7 repetitions for this type.
					int index = Random.Range(0, enemies.Count);
					target = enemies[index];
					if (target != null) {
						targetEnemies.Add(target);
					}
				}
				break;
				
				//全部敌方
			case SkillBase.TargetType.All_enemies:
				foreach (CharBase enemy in enemies) {
					targetEnemies.Add(enemy);
				}
				break;
				
				//前排的一个敌方
			case SkillBase.TargetType.One_front_enemy:
				CharBase frontEnemy = findOneRandomTarget(alive_enemys, alive_enemys_back);
				if (frontEnemy != null) {
					targetEnemies.Add(frontEnemy);
				}
				break;
				
				//前排的一个友方
			case SkillBase.TargetType.One_front_friend:
				CharBase frontFriend = findOneRandomTarget(alive_heros, alive_heros_back);
				if (frontFriend != null) {
					targetFriends.Add(frontFriend);
				}
				break;
				
				//有负面buff的友方
			case SkillBase.TargetType.One_hasdebuffer_friend:
				// Picks the first friend that has any debuff and leaves the method at once with a
				// return. Otherwise it picks a random friend through findOneRandomTarget, with no
				// back row.
				CharBase finder = null;
				foreach(CharBase fr in friends) {
					List<BattleBuffer> buffers = new List<BattleBuffer>(fr._charAttribute._battleBuffer.Values);
					foreach (BattleBuffer entry in buffers) {
						if (entry.IsDebuffer()) {
							finder = fr;
							targetFriends.Add(finder);
							return;
						}
					}
				}
				
				if (finder == null) {
					finder = findOneRandomTarget(friends, null);
				}

				targetFriends.Add(finder);
				break;
				
				//前排敌方全体
			case SkillBase.TargetType.Front_enemies:
				// Takes the whole front row, or the whole back row when the front is empty.
				// Back_enemies below is the mirror image.
				if (alive_enemys.Count > 0) {
					
					foreach (CharBase enemy in alive_enemys) {
						targetEnemies.Add(enemy);
					}
				} else if (alive_enemys_back.Count > 0) {
					foreach (CharBase enemy in alive_enemys_back) {
						targetEnemies.Add(enemy);
					}
				}
				break;
				
				//后排敌方全体
			case SkillBase.TargetType.Back_enemies:
				if (alive_enemys_back.Count > 0) {
					foreach (CharBase enemy in alive_enemys_back) {
						targetEnemies.Add(enemy);
					}
				} else if (alive_enemys.Count > 0) {
					foreach (CharBase enemy in alive_enemys) {
						targetEnemies.Add(enemy);
					}
				}
				break;
				
				//扇形状攻击，前排一个、后排两个
			case SkillBase.TargetType.Sector_enemies: {
				// Sector: one front target plus the enemies at positions +4 and +5 behind it, so
				// front position 1 adds 5 and 6. When only the back row is alive, the target is a
				// back-row enemy on its own.
				CharBase targetTemp = findOneRandomTarget(alive_enemys, alive_enemys_back);
				if (targetTemp != null) {
					targetEnemies.Add(targetTemp);
					if (alive_enemys.Count > 0) {
						CharBase backTemp = findTargetByPosition(enemies, targetTemp._state._position + 4);
						if (backTemp != null) {
							targetEnemies.Add(backTemp);
						}
						backTemp = findTargetByPosition(enemies, targetTemp._state._position + 5);
						if (backTemp != null) {
							targetEnemies.Add(backTemp);
						}
					}
				}
			}
				break;
				
				//随机范围攻击
			case SkillBase.TargetType.Random_Range_enemies:
				if (enemies.Count > 0) {
					List<CharBase> tempList = null;
					// Picks a random centre, and RangeTargets adds its neighbours.
					CharBase targetTemp = findOneRandomTarget(alive_enemys, alive_enemys_back);
					if (alive_enemys.Count > 0) {
						tempList = RangeTargets(targetTemp, alive_enemys, enemies);
					} else {
						tempList = RangeTargets(targetTemp, alive_enemys, enemies);
					}
					if (tempList != null) {
						targetEnemies.AddRange(tempList);
					}
				}
				break;
				
				//范围攻击
			case SkillBase.TargetType.Range_enemies:
				// Tries every living front enemy as a centre, or every back enemy when the front
				// is empty, and keeps the largest group; ties keep the earlier centre. The
				// back-row loop passes the empty front list, so RangeTargets uses its back-row
				// pattern.
				List<CharBase> resultList = null;
				
				if (alive_enemys.Count > 0) {
					foreach (CharBase hero in alive_enemys) {
						List<CharBase> list = RangeTargets(hero, alive_enemys, enemies);
						if (resultList == null || list.Count > resultList.Count) {
							resultList = list;
						}
					}
				} else {
					foreach (CharBase hero in alive_enemys_back) {
						List<CharBase> list = RangeTargets(hero, alive_enemys, enemies);
						if (resultList == null || list.Count > resultList.Count) {
							resultList = list;
						}
					}
				}
				
				if (resultList != null) {
					targetEnemies.AddRange(resultList);
				}
				break;
				
			default:
				break;
			}
		}
	}
	
	//扇形攻击目标
	private List<CharBase> SectorTargets(CharBase target, List<CharBase> frontEnemies, List<CharBase> enemies)
	{
		List<CharBase> targets = new List<CharBase>();
		if (target != null) {
			targets.Add(target);
			
			if (frontEnemies.Count > 0) {
				CharBase targetTemp = findTargetByPosition(enemies, target._state._position+4);
				if (targetTemp != null) {
					targets.Add(targetTemp);
				}
				targetTemp = findTargetByPosition(enemies, target._state._position+5);
				if (targetTemp != null) {
					targets.Add(targetTemp);
				}
			}
		}
		return targets;
	}
	
	//范围攻击
	private List<CharBase> RangeTargets(CharBase target, List<CharBase> frontEnemies, List<CharBase> enemies)
	{
		// Builds an area around target by position. With a living front row it takes the centre,
		// position −1, position +1 only below 3, and +4 and +5 behind. Centre 2 gives 1, 3, 6 and
		// 7; centre 0 gives 1, 4 and 5. Otherwise, for a back-row centre, it takes +1, and −1 only
		// above 4. Lookups search the full enemies list.
		List<CharBase> targets = new List<CharBase>();
		if (target != null) {
			targets.Add(target);
			if (frontEnemies.Count > 0) {
				//中间攻击
				CharBase targetTemp = findTargetByPosition(enemies, target._state._position-1);
				if (targetTemp != null) {
					targets.Add(targetTemp);
				}
				
				if (target._state._position < 3) {
					targetTemp = findTargetByPosition(enemies, target._state._position+1);
					if (targetTemp != null) {
						targets.Add(targetTemp);
					}
				}
				//后排同样受到影响
				targetTemp = findTargetByPosition(enemies, target._state._position+4);
				if (targetTemp != null) {
					targets.Add(targetTemp);
				}
				targetTemp = findTargetByPosition(enemies, target._state._position+5);
				if (targetTemp != null) {
					targets.Add(targetTemp);
				}
			} else {
				CharBase targetTemp = findTargetByPosition(enemies, target._state._position+1);
				if (targetTemp != null) {
					targets.Add(targetTemp);
				}
				if (target._state._position > 4) {
					targetTemp = findTargetByPosition(enemies, target._state._position-1);
					if (targetTemp != null) {
						targets.Add(targetTemp);
					}
				}
			}
		}
		return targets;
	}
	
	/// <summary>
	/// Returns the first character at that position, or null for a negative position or no match.
	/// </summary>
	private CharBase findTargetByPosition(List<CharBase> targets, int position)
	{
		if (position >= 0) {
			foreach (CharBase target in targets) {
				if (target._state._position == position) {
					return target;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// The front row always comes first: a random front target when any exist, else a random back
	/// target, else null.
	/// </summary>
	private CharBase findOneRandomTarget(List<CharBase> fronts, List<CharBase> backs)
	{
		//前排需要率先被攻击
		if (fronts.Count > 0) {
			int index = Random.Range(0, fronts.Count);
			return fronts[index];
		} else if (backs.Count > 0) {
			int index = Random.Range(0, backs.Count);
			return backs[index];
		}

		return null;
	}

	/// <summary>
	/// Runs the pet's battle effects once per call. Four skills roll their value as a percent
	/// chance, and XianJi and HuanMan apply whenever their value is positive; each is independent.
	/// When any effect fired, the pet visual spawns once at the hero centre, carrying the JingHua
	/// message if one was built.
	/// </summary>
	public IEnumerator CastPetSkill(List<CharBase> _heros, List<CharBase> _enemys)
	{
		string petMessage = string.Empty;
		bool hasPetSkill = false;
		if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.JingHua) > 0 && Random.Range(0, 100) < MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.JingHua)) {
			// JingHua switches off one random map buffer, and it counts as fired only if a buffer
			// was returned.
			MapBuffer petBuffer = MapBufferManager.GetInstance().InvalidRandomBuffer();
			if (petBuffer != null) {
				hasPetSkill = true;
				petMessage = petBuffer._name + " " + Localization.Get("battle_nouse");
			}
		}
		if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.FenNu) > 0 && Random.Range(0, 100) < MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.FenNu)) {
			hasPetSkill = true;
			foreach (CharBase hero in _heros) {
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("pet_skill_name_FenNu"));
				// FenNu sets EP directly, so Invalid_ep_increase and BF_Add_ep_speed don't affect
				// it.
				hero.SetEp(hero._state._ep + 10);
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_act, Localization.Get("battle_ep") + "+10");
			}
		}
		if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.ShengJi) > 0 && Random.Range(0, 100) < MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.ShengJi)) {
			hasPetSkill = true;
			foreach (CharBase hero in _heros) {
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("pet_skill_name_ShengJi"));
				// ShengJi heals 5 percent of max HP: 100 for a hero with 2000.
				float addHp = hero._charAttribute.Hp_max() * 0.05f;
				hero.SetHp(hero._state._hp + addHp);
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Heal, "+" + Utils.GetBattleNumberStr(addHp));
			}
		}
		if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.HuoLi) > 0 && Random.Range(0, 100) < MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.HuoLi)) {
			hasPetSkill = true;
			foreach (CharBase hero in _heros) {
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("pet_skill_name_HuoLi"));
				float addMp = hero._charAttribute.Mp_max() * 0.05f;
				hero.SetMp(hero._state._mp + addMp);
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_mana, "+" + Utils.GetBattleNumberStr(addMp));
			}
		}
		if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.XianJi) > 0) {
			hasPetSkill = true;
			foreach (CharBase hero in _heros) {
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("pet_skill_name_XianJi"));
				// The XianJi gauge gain is the pet value times 10: a value of 5 gives 50.
				float act = MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.XianJi) * 10;
				hero.SetAtkCD(hero.GetAtkCD() + act);
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_act, "+" + act.ToString("f0"));
			}
		}
		if (MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.HuanMan) > 0) {
			hasPetSkill = true;
			foreach (CharBase enemy in _enemys) {
				BattleBuffer buffer = new BattleBuffer();
				buffer._duration = 2f;
				// HuanMan slows every enemy by the pet value with a base duration of 2, scaled by
				// AddBuffer.
				buffer._value = MapControl.Instance.GetPetSkillCurrentValue(PetSkill.SkillType.HuanMan);
				AddBuffer(enemy, "BF_Sub_Speed", buffer, false);
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_sub_speed"));
			}
		}

		if (hasPetSkill) {
			GameObject petShow = Resources.Load<GameObject> ("SkillEffects/BattlePet");
			Utils.Instance.QuickInstantiate(petShow, BattleControl.Instance._hero_center).GetComponent<BattlePet>().Setup(MapControl.Instance._pet_state.GetPet()._iconName, true, petMessage);
		}

		//延迟等待
		yield return new WaitForSeconds(0.1f);
	}

	public IEnumerator CastMapSkill(List<CharBase> heros, List<CharBase> enemys)
	{
		List<CharBase> _enemys = new List<CharBase>();
		List<CharBase> _heros = new List<CharBase>();
		foreach (CharBase hero in heros) {
			if (!hero.IsDead()) {
				_heros.Add(hero);
			}
		}
		foreach (CharBase enemy in enemys) {
			if (!enemy.IsDead()) {
				_enemys.Add(enemy);
			}
		}

		//混乱 令一个随机角色眩晕1回合、减速、禁魔
		if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Stun_one) && _heros.Count > 0) {
			// Each of the three map buffers picks its own random living hero, so one hero can
			// receive more than one debuff.
			int index = Random.Range(0, _heros.Count);
			CharBase hero = _heros[index];
			if (!hero.IsDead()) {
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_stun"));
				BattleBuffer buffer = new BattleBuffer();
				buffer._duration = 1;
				AddBuffer(hero, "BF_Stun", buffer, false);
			}
		}

		if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Slow_one) && _heros.Count > 0) {
			int index = Random.Range(0, _heros.Count);
			CharBase hero = _heros[index];
			if (!hero.IsDead()) {
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_slow"));
				BattleBuffer buffer = new BattleBuffer();
				buffer._duration = 3;
				AddBuffer(hero, "BF_Slow", buffer, false);
			}
		}

		if (MapBufferManager.GetInstance().HasBuffer(MapBuffer.MapBufferType.Forbid_magic_one) && _heros.Count > 0) {
			int index = Random.Range(0, _heros.Count);
			CharBase hero = _heros[index];
			if (!hero.IsDead()) {
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_forbidmagic"));
				BattleBuffer buffer = new BattleBuffer();
				buffer._duration = 2;
				AddBuffer(hero, "BF_Forbid_magic", buffer, false);
			}
		}

		//延迟等待
		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// Applies each HuFu the party holds, every one checked on its own, to the living heroes and
	/// enemies. One prefab is loaded once and reused for every effect's BattleHuFu visual on the
	/// affected character or side centre.
	/// </summary>
	public IEnumerator CastHufuSkill(List<CharBase> heros, List<CharBase> enemys)
	{
		List<CharBase> _enemys = new List<CharBase>();
		List<CharBase> _heros = new List<CharBase>();
		foreach (CharBase hero in heros) {
			if (!hero.IsDead()) {
				_heros.Add(hero);
			}
		}
		foreach (CharBase enemy in enemys) {
			if (!enemy.IsDead()) {
				_enemys.Add(enemy);
			}
		}

		//Temp List
		List<CharBase> targets = new List<CharBase>();

		GameObject hufushow = Resources.Load<GameObject> ("SkillEffects/BattleHuFu");
		//神龟的鳞片 给一个前排友方吸收100点伤害，持续1.5回合
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.WuGuiLinPian)) {
			foreach (CharBase hero in _heros) {
				// The front row is positions 0–3, and the shield goes to one of them at random.
				if (hero._state._position >= 0 && hero._state._position < 4) {
					targets.Add(hero);
				}
			}
			if (targets.Count > 0) {
				int index = Random.Range(0, targets.Count);
				CharBase hero = targets[index];
				
				Utils.Instance.QuickInstantiate(hufushow, hero.transform).GetComponent<BattleHuFu>().Setup("乌龟鳞片");

				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("hufu_WuGuiLinPian"));
				BattleBuffer bb1 = new BattleBuffer();
				// An absorb shield of 100 for a base duration of 1.5, scaled by AddBuffer.
				bb1._value = 100f;
				bb1._duration = 1.5f;
				AddBuffer(hero, "BF_Abs_all_damage", bb1, false);
			}
		}

		//野牛的角 对一个随机敌方施加一次眩晕、造成4倍等级的伤害，不可暴击
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.YeNiuJiao) && _enemys.Count > 0) {
			int index = Random.Range(0, _enemys.Count);
			CharBase enemy = _enemys[index];
			
			Utils.Instance.QuickInstantiate(hufushow, enemy.transform).GetComponent<BattleHuFu>().Setup("野牛角");

			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("hufu_YeNiuJiao"));
			BattleBuffer bb1 = new BattleBuffer();
			bb1._duration = 1f;
			AddBuffer(enemy, "BF_Stun", bb1, false);

			// Four times the level. It goes straight to HP with no defence, reduction or
			// shield.
			float damage = enemy._state._level * 4;
			enemy.SetHp(enemy._state._hp - damage);
			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(damage));
		}

		//风暴之球 对敌方全体造成 4x 等级伤害，不可暴击
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.FengBaoZhiQiu)) {

			Utils.Instance.QuickInstantiate(hufushow, BattleControl.Instance._enemy_center).GetComponent<BattleHuFu>().Setup("风暴之球");

			foreach (CharBase enemy in _enemys) {
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("hufu_FengBaoZhiQiu"));
				// A level 15 enemy loses 60, with no roll or immunity check.
				float damage = enemy._state._level * 4;
				enemy.SetHp(enemy._state._hp - damage);
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(damage));
			}
		}

		//坚果 眩晕一个随机敌方、持续1回合
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.JianGuo) && _enemys.Count > 0) {
			int index = Random.Range(0, _enemys.Count);
			CharBase enemy = _enemys[index];
			
			Utils.Instance.QuickInstantiate(hufushow, enemy.transform).GetComponent<BattleHuFu>().Setup("坚果");

			enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("hufu_JianGuo"));
			BattleBuffer bb1 = new BattleBuffer();
			bb1._duration = 1f;
			AddBuffer(enemy, "BF_Stun", bb1, false);
		}

		//金羽毛  全体 +200 速度
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.JinYuMao)) {

			Utils.Instance.QuickInstantiate(hufushow, BattleControl.Instance._hero_center).GetComponent<BattleHuFu>().Setup("金羽毛");

			foreach (CharBase hero in _heros) {
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("hufu_JinYuMao"));
				// A flat 200 gauge for every living hero.
				float act = 200;
				hero.SetAtkCD(hero.GetAtkCD() + act);
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_act, "+" + act.ToString("f0"));
			}
		}

		//猎豹雕像 随机给一个友方单位 +1000 点速度，如果触发，将会在出手次序中立刻出手一次
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.LieBaoDiaoXiang) && _heros.Count > 0) {
			int index = Random.Range(0, _heros.Count);
			CharBase hero = _heros[index];

			Utils.Instance.QuickInstantiate(hufushow, hero.transform).GetComponent<BattleHuFu>().Setup("猎豹雕像");

			hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("hufu_LieBaoDiaoXiang"));
			// 1000 gauge for one random living hero.
			float act = 1000;
			hero.SetAtkCD(hero.GetAtkCD() + act);
			hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Add_act, "+" + act.ToString("f0"));
		}

		//琥珀 随机给我方一个单位增加20%全属性，持续2回合
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.HuPo) && _heros.Count > 0) {
			int index = Random.Range(0, _heros.Count);
			CharBase hero = _heros[index];

			Utils.Instance.QuickInstantiate(hufushow, hero.transform).GetComponent<BattleHuFu>().Setup("琥珀");

			hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("hufu_HuPo"));
			BattleBuffer bb1 = new BattleBuffer();
			// A value of 20 for a base duration of 2 on BF_Add_all.
			bb1._value = 20f;
			bb1._duration = 2f;
			AddBuffer(hero, "BF_Add_all", bb1, false);
		}

		//烟斗 我方全体增加30闪避，持续3回合
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.YanDou)) {

			Utils.Instance.QuickInstantiate(hufushow, BattleControl.Instance._hero_center).GetComponent<BattleHuFu>().Setup("烟斗");

			foreach (CharBase hero in _heros) {
				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("hufu_YanDou"));
				BattleBuffer bb1 = new BattleBuffer();
				bb1._value = 30f;
				bb1._duration = 3f;
				AddBuffer(hero, "BF_Add_Dodge", bb1, false);
			}
		}

		//短笛 让敌方1-2个单位睡眠1回合
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.DuanDi) && _enemys.Count > 0) {
			List<CharBase> sleepEnemys = new List<CharBase>();
			int index = Random.Range(0, _enemys.Count);
			sleepEnemys.Add(_enemys[index]);
			
			if (_enemys.Count > 1) {
				int nextIndex = index;
				// Rolls again until the index differs; with at least two enemies this ends with
				// two distinct targets.
				while (nextIndex == index) {
					nextIndex = Random.Range(0, _enemys.Count);
				}
				sleepEnemys.Add(_enemys[nextIndex]);
			}

			foreach (CharBase enemy in sleepEnemys) {
				Utils.Instance.QuickInstantiate(hufushow, enemy.transform).GetComponent<BattleHuFu>().Setup("短笛");

				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("hufu_DuanDi"));
				BattleBuffer bb1 = new BattleBuffer();
				bb1._duration = 1f;
				AddBuffer(enemy, "BF_Sleep", bb1, false);
			}
		}

		//蜗牛壳 1~2 个随机友方单位增加 50% 伤害反弹
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.WoNiuKe) && _heros.Count > 0) {
			List<CharBase> thornsHeros = new List<CharBase>();
			int index = Random.Range(0, _heros.Count);
			thornsHeros.Add (_heros [index]);

			if (_heros.Count > 1) {
				int nextIndex = index;
				while (nextIndex == index) {
					nextIndex = Random.Range(0, _heros.Count);
				}
				thornsHeros.Add(_heros[nextIndex]);
			}

			foreach (CharBase hero in thornsHeros) {
				Utils.Instance.QuickInstantiate(hufushow, hero.transform).GetComponent<BattleHuFu>().Setup("蜗牛壳");

				hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("hufu_WoNiuKe"));
				// Changes the attribute's thorns percent directly rather than adding a timed
				// buffer, so no duration applies to it here.
				hero._charAttribute._thorns_percent += 50;
			}
		}

		//龙血坠饰 1个随机单位 +1.0倍攻击力，持续2回合
		if (MapControl.Instance.HasHufu(HuFu.HuFuType.LongXueZhuiShi) && _heros.Count > 0) {
			int index = Random.Range(0, _heros.Count);
			CharBase hero = _heros[index];
			
			Utils.Instance.QuickInstantiate(hufushow, hero.transform).GetComponent<BattleHuFu>().Setup("龙血坠饰");

			hero._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Buffer, Localization.Get("hufu_LongXueZhuiShi"));

			BattleBuffer bb1 = new BattleBuffer();
			// 100 percent attack and 100 percent magic attack under separate keys, each in its own
			// BattleBuffer.
			bb1._value = 100f;
			bb1._duration = 2f;
			AddBuffer(hero, "BF_Add_attack", bb1, false);

			bb1 = new BattleBuffer();
			bb1._value = 100f;
			bb1._duration = 2f;
			AddBuffer(hero, "BF_Add_attack_magic", bb1, false);
		}

		//延迟等待
		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// 战斗开始时 敌方护符
	/// </summary>
	/// <returns>The hufu debuffer.</returns>
	/// <param name="_cur_enemy">中符敌人.</param>
	/// <param name="_enemys">中符敌人相关联的敌人.</param>
	public IEnumerator CastHufuDebuffer(MapEnemyControl _cur_enemy, List<CharBase> _enemys)
	{
		//暗黑护符 令全部目标进入眩晕状态
		if (_cur_enemy._hufuDeBuffer.ContainsKey ("Stun")) {
			// Applies the map enemy's HuFu debuffs to every character in _enemys, with no immunity
			// check. The stun duration comes from the HuFu entry and is scaled by AddBuffer.
			foreach (CharBase enemy in _enemys) {
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Debuffer, Localization.Get("battle_stun"));
				BattleBuffer bb1 = new BattleBuffer();
				bb1._duration = _cur_enemy._hufuDeBuffer ["Stun"]._duration;
				AddBuffer(enemy, "BF_Stun", bb1, false);
			}
		}

		//亡灵护符 令全部目标按比例损失生命 HP
		if (_cur_enemy._hufuDeBuffer.ContainsKey ("Sub_hp")) {
			foreach (CharBase enemy in _enemys) {
				// Sub_hp takes a percent of max HP directly: 10 with 3000 max HP removes 300.
				float damage = enemy._charAttribute.Hp_max() * _cur_enemy._hufuDeBuffer ["Sub_hp"]._value / 100f;
				enemy.SetHp(enemy._state._hp - damage);
				enemy._charAttribute.AddBattleStatusMessage(BattleStatusMessage.StatusType.Damage, "-" + Utils.GetBattleNumberStr(damage));
			}
		}
		// Yields once, so the routine finishes on the next frame.
		yield return null;
	}
}

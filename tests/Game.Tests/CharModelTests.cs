// Tests of the game's own model classes: CharAttribute, CharState and BattleBuffer on the first
// hero of a new game past the guide (driven through CharBase.ResetAttribute, SkillHelper.CastSkill,
// CharBase.UpdateBattleStatus and CharState.AddExp), MapBufferManager.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CharModelTests
{
	// Casts a one-level skill of the given type from the hero on the hero, as a battle action does.
	static void Cast(CharBase hero, SkillBase.SkillType type, float value, float rounds)
	{
		SkillBase skill = new GameObject("skill").AddComponent<SkillBase>();
		skill._type = type;
		skill._value = value;
		skill._durationBase = rounds;
		skill._currentLevel = 1;
		SkillHelper.GetInstance().CastSkill(skill, hero, new List<CharBase> { hero }, new List<CharBase>());
	}

	[Fact]
	public void AttackComesFromLevelEquipmentAndBufferUntilTheBufferRunsOut()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			CharBase hero = DataControl.Instance._heros[0];
			hero._state._level = 10;
			hero.ResetAttribute();
			// Heroes count one level more: (0 + 4 * 11) * 0.6, and the passive skill adds 12 %.
			Assert.Equal(26.4f * 1.12f, hero._charAttribute.Attack(), 3);

			string json = "{\"type\":" + (int)Equipment.EquipmentType.Weapon_Sword + ",\"level\":10,\"star\":1,\"attrs\":[{\"attrtype\":"
				+ (int)EquipmentAtt.EquipmentAttType.Attack_Add + ",\"attrvalue\":20}]}";
			hero._state._equipments[6] = EquipmentGenerator.GetInstance().LoadEquipment(new JSONObject(json));
			hero.ResetAttribute();
			Assert.Equal(46.4f * 1.12f, hero._charAttribute.Attack(), 3);
			Assert.Equal(52, hero.Atk());

			// +50% attack for 1 round = 10 action frames from now.
			BattleControl.Instance._actionFrame = 5;
			Cast(hero, SkillBase.SkillType.Add_attack_percent, 50, 1);
			Assert.True(hero._charAttribute._battleBuffer.ContainsKey("BF_Add_attack"));
			Assert.Equal(46.4f * 1.12f * 1.5f, hero._charAttribute.Attack(), 3);
			Assert.Equal(BattleStatusMessage.StatusType.Buffer, hero._charAttribute._battleStatusMessage[0]._statusType);

			BattleControl.Instance._actionFrame = 14;
			hero.UpdateBattleStatus();
			Assert.Equal(46.4f * 1.12f * 1.5f, hero._charAttribute.Attack(), 3);

			BattleControl.Instance._actionFrame = 15;
			hero.UpdateBattleStatus();
			Assert.False(hero._charAttribute._battleBuffer.ContainsKey("BF_Add_attack"));
			Assert.Equal(46.4f * 1.12f, hero._charAttribute.Attack(), 3);
		}
	}

	[Fact]
	public void LevelUpCarriesExpOverAndGivesASkillPoint()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			CharState state = DataControl.Instance._heros[0]._state;
			Assert.Equal(1, state._level);
			Assert.Equal(0, state._skill_point);
			Assert.Equal(Economicystem.GetLevelUpExp(1), state.LevelUpExp());

			Assert.False(state.AddExp(state.LevelUpExp() - 1));
			Assert.Equal(1, state._level);

			// Two thresholds at once: level 1 -> 3, the rest carried over.
			int gain = Economicystem.GetLevelUpExp(1) + Economicystem.GetLevelUpExp(2) + 7 - state._exp;
			Assert.True(state.AddExp(gain));
			Assert.Equal(3, state._level);
			Assert.Equal(7, state._exp);
			Assert.Equal(2, state._skill_point);

			// At the level cap no more levels come, the exp stays.
			DataControl.Instance._maxLevel = 3;
			Assert.False(state.CanLevelUp());
			Assert.False(state.AddExp(100000));
			Assert.Equal(3, state._level);
			Assert.Equal(2, state._skill_point);
		}
	}

	[Fact]
	public void RemoveDebufferTakesOffTheDebuffAndKeepsTheBuff()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			CharBase hero = DataControl.Instance._heros[0];
			float def = hero._charAttribute.Def();
			float attack = hero._charAttribute.Attack();
			Cast(hero, SkillBase.SkillType.Add_attack_percent, 50, 3);
			Cast(hero, SkillBase.SkillType.De_def_percent, 40, 3);
			Assert.True(hero._charAttribute._battleBuffer["BF_Sub_def"].IsDebuffer());
			Assert.False(hero._charAttribute._battleBuffer["BF_Add_attack"].IsDebuffer());
			Assert.Equal(def * 0.6f, hero._charAttribute.Def(), 3);

			Cast(hero, SkillBase.SkillType.Remove_one_debuffer, 0, 0);
			Assert.False(hero._charAttribute._battleBuffer.ContainsKey("BF_Sub_def"));
			Assert.True(hero._charAttribute._battleBuffer.ContainsKey("BF_Add_attack"));
			Assert.Equal(def, hero._charAttribute.Def(), 3);
			Assert.Equal(attack * 1.5f, hero._charAttribute.Attack(), 3);
		}
	}

	/// <summary>
	/// The dream's curses: a locked one is not in force; InvalidRandomBuffer takes away one in
	/// force and never a locked one; ClearBuffer removes them all.
	/// </summary>
	[Fact]
	public void MapBuffer_LockedNotInForce_InvalidRandomTakesOneInForce_Clear()
	{
		MapBufferManager manager = MapBufferManager.GetInstance();
		manager.ClearBuffer();
		MapBuffer stun = manager.AddBufferWithType(MapBuffer.MapBufferType.Stun_one);
		MapBuffer locked = manager.AddBufferWithType(MapBuffer.MapBufferType.Slow_one);
		Assert.Equal(MapBuffer.MapBufferType.Stun_one, stun._type);
		Assert.True(manager.HasBuffer(MapBuffer.MapBufferType.Stun_one));
		Assert.False(manager.HasBuffer(MapBuffer.MapBufferType.Half_attack));
		locked._lock = true;
		Assert.False(manager.HasBuffer(MapBuffer.MapBufferType.Slow_one));

		Assert.Same(stun, manager.InvalidRandomBuffer());
		Assert.False(manager.HasBuffer(MapBuffer.MapBufferType.Stun_one));
		Assert.Null(manager.InvalidRandomBuffer());

		locked._lock = false;
		Assert.True(manager.HasBuffer(MapBuffer.MapBufferType.Slow_one));
		manager.ClearBuffer();
		Assert.False(manager.HasBuffer(MapBuffer.MapBufferType.Slow_one));
	}
}

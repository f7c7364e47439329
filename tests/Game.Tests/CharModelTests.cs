// Tests of the game's own character model classes (CharAttribute, CharState, BattleBuffer),
// driven through CharBase.ResetAttribute, SkillHelper.CastSkill and CharBase.UpdateBattleStatus.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CharModelTests {
	// A scene with what ResetAttribute and the buffer code reach: the map (charm slots, all empty),
	// the battle (action frame) and one hero at the given level.
	static HeroBase MakeHero(int level) {
		Engine.Reset();
		MapControl map = new GameObject("map").AddComponent<MapControl>();
		map._hufu_states = new HuFuStateControl[0];
		new GameObject("battle").AddComponent<BattleControl>();
		GameObject go = new GameObject("hero");
		HeroBase hero = go.AddComponent<HeroBase>();
		hero._charBasicAttribute = go.AddComponent<CharBasicAttribute>();
		hero._state._unlocked = true;
		hero._state._level = level;
		hero.ResetAttribute();
		return hero;
	}

	// Casts a one-level skill of the given type from the hero on the hero, as a battle action does.
	static void Cast(HeroBase hero, SkillBase.SkillType type, float value, float rounds) {
		SkillBase skill = new GameObject("skill").AddComponent<SkillBase>();
		skill._type = type;
		skill._value = value;
		skill._durationBase = rounds;
		skill._currentLevel = 1;
		SkillHelper.GetInstance().CastSkill(skill, hero, new List<CharBase> { hero }, new List<CharBase>());
	}

	[Fact]
	public void AttackComesFromLevelEquipmentAndBufferUntilTheBufferRunsOut() {
		HeroBase hero = MakeHero(10);
		// Heroes count one level more: (0 + 4 * 11) * 0.6.
		Assert.Equal(26.4f, hero._charAttribute.Attack(), 3);

		string json = "{\"type\":" + (int)Equipment.EquipmentType.Weapon_Sword + ",\"level\":10,\"star\":1,\"attrs\":[{\"attrtype\":"
			+ (int)EquipmentAtt.EquipmentAttType.Attack_Add + ",\"attrvalue\":20}]}";
		Equipment sword = EquipmentGenerator.GetInstance().LoadEquipment(new JSONObject(json));
		hero._state._equipments[6] = sword;
		hero.ResetAttribute();
		Assert.Equal(46.4f, hero._charAttribute.Attack(), 3);
		Assert.Equal(46, hero.Atk());

		// +50% attack for 1 round = 10 action frames from now.
		BattleControl.Instance._actionFrame = 5;
		Cast(hero, SkillBase.SkillType.Add_attack_percent, 50, 1);
		Assert.True(hero._charAttribute._battleBuffer.ContainsKey("BF_Add_attack"));
		Assert.Equal(69.6f, hero._charAttribute.Attack(), 3);
		Assert.Equal(BattleStatusMessage.StatusType.Buffer, hero._charAttribute._battleStatusMessage[0]._statusType);

		BattleControl.Instance._actionFrame = 14;
		hero.UpdateBattleStatus();
		Assert.Equal(69.6f, hero._charAttribute.Attack(), 3);

		BattleControl.Instance._actionFrame = 15;
		hero.UpdateBattleStatus();
		Assert.False(hero._charAttribute._battleBuffer.ContainsKey("BF_Add_attack"));
		Assert.Equal(46.4f, hero._charAttribute.Attack(), 3);
	}

	[Fact]
	public void LevelUpCarriesExpOverAndGivesASkillPoint() {
		Engine.Reset();
		DataControl data = new GameObject("data").AddComponent<DataControl>();
		data._maxLevel = 80;
		CharState state = new CharState();
		state._level = 1;
		state._exp = 10;
		Assert.Equal(Economicystem.GetLevelUpExp(1), state.LevelUpExp());

		Assert.False(state.AddExp(state.LevelUpExp() - 11));
		Assert.Equal(1, state._level);

		// Two thresholds at once: level 1 -> 3, the rest carried over.
		int gain = Economicystem.GetLevelUpExp(1) + Economicystem.GetLevelUpExp(2) + 7 - state._exp;
		Assert.True(state.AddExp(gain));
		Assert.Equal(3, state._level);
		Assert.Equal(7, state._exp);
		Assert.Equal(2, state._skill_point);

		// At the level cap no more levels come, the exp stays.
		data._maxLevel = 3;
		Assert.False(state.CanLevelUp());
		Assert.False(state.AddExp(100000));
		Assert.Equal(3, state._level);
		Assert.Equal(2, state._skill_point);
	}

	[Fact]
	public void RemoveDebufferTakesOffTheDebuffAndKeepsTheBuff() {
		HeroBase hero = MakeHero(10);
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

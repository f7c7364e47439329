// Tests of the battle's main loop (BattleControl.StartBattleAsyc, src/BattleControl.BattleLoop.cs): a new
// game past the guide; the first hero walks into the standing group of floor 1 at (5,6), made
// weaker through its difficulty ratio. (A win with its exp and gold:
// BattleTests.Awards_BossKeyGroup_ThenGoldGroup; an escape:
// BattleTests.Battle_ManaRefusal_Escape_AutoBattle; a loss: BattleTests.Death_DeadScreen_Tombstone_Resurrect.)
using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BattleLoopTests
{
	/// <summary>A new game past the guide, the game's random numbers seeded.</summary>
	static HostSession Game()
	{
		HostSession s = new HostSession(true, 7);
		s.NewGame();
		s.PassGuide();
		return s;
	}

	/// <summary>The standing group at (5,6), its difficulty ratio set.</summary>
	static MapEnemyControl Group(float ratio)
	{
		MapEnemyControl group = Array.Find(MapControl.Instance._tile_parent.GetComponentsInChildren<MapEnemyControl>(), e => e.name == "enemy_group_0");
		group._difficultyRatio = ratio;
		return group;
	}

	/// <summary>Along row 7 to (5,7), then a step down into the group: the battle opens; the auto-battle switch on.</summary>
	static void Engage(HostSession s)
	{
		s.Run("tap TouchControl.OnTouchRight", "wait 0.3", "tap TouchControl.OnTouchRight", "wait 0.3", "tap TouchControl.OnTouchRight", "wait 0.3",
			"tap TouchControl.OnTouchRight", "wait 0.3", "tap TouchControl.OnTouchDown");
		Assert.True(BattleControl.Instance._inBattle);
		s.Run("tap BattleControl.OnClickAutoBattle");
	}

	static void RunUntilOver(HostSession s)
	{
		for (int i = 0; i < 240 && BattleControl.Instance._inBattle; i++) {
			s.Run("wait 0.5");
		}
		s.Run("wait 5");
		Assert.False(BattleControl.Instance._inBattle);
	}

	[Fact]
	public void StartSkill_FiresBeforeFirstAction()
	{
		using (HostSession s = Game()) {
			Group(0.05f);
			CharBase hero = DataControl.Instance._heros[0];
			SkillBase start = Prefabs.Skill(hero.transform, "start_skill", SkillBase.SkillCastType.Start, SkillBase.SkillType.None,
				SkillBase.TargetType.Self, 0, 0, 10, 1);
			hero._skillTree._skillList.Add(start);
			float mp0 = hero._state._mp;

			Engage(s);
			float enemyHp = -1;
			float mp = mp0;
			// Every frame until the start skill has been paid for, nobody may have attacked yet.
			for (int i = 0; i < 200 && mp >= mp0; i++) {
				Engine.Step();
				mp = hero._state._mp;
				CharBase enemy = BattleControl.Instance.GetBattleEnemys().Count > 0 ? BattleControl.Instance.GetBattleEnemys()[0] : null;
				if (enemy != null) {
					if (enemyHp < 0 && enemy._state._hp > 0) {
						enemyHp = enemy._state._hp;
					}
					Assert.True(enemyHp < 0 || enemy._state._hp == enemyHp, "the enemy was hit before the start skill");
				}
				Assert.Equal(hero.HPMax(), hero._state._hp);
			}
			Assert.True(mp < mp0, "the start skill was not cast");
			Assert.Equal(0f, hero.GetAtkCD());

			// The battle then goes on to its end.
			RunUntilOver(s);
		}
	}
}

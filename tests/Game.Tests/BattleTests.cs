// Battle, death and the dream, played from the host's scenes with the
// player's commands: a battle met on floor 1, its awards, a party wipe and its death screen, and
// the dream dungeon opened by its keeper on floor 1.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BattleTests
{
	// ---------------------------------------------------------------- helpers

	/// <summary>From the start (1,7) of floor 1 to the standing group at (5,6): the battle begins.</summary>
	static void MeetStandingGroup(HostSession s)
	{
		s.Walk("RRRRD");
		Assert.True(BattleControl.Instance._inBattle);
	}

	/// <summary>Runs until a hero's action bar is up (or the battle is over).</summary>
	static void WaitTurn(HostSession s)
	{
		FieldInfo waiting = typeof(BattleControl).GetField("_waiting_action", BindingFlags.Instance | BindingFlags.NonPublic);
		for (int i = 0; i < 100 && BattleControl.Instance._inBattle && !(bool)waiting.GetValue(BattleControl.Instance); i++) {
			s.Run("wait 0.1");
		}
	}

	/// <summary>Basic attacks until the battle is over, then the awards' time.</summary>
	static void FightOut(HostSession s)
	{
		for (int i = 0; i < 60 && BattleControl.Instance._inBattle; i++) {
			WaitTurn(s);
			s.Run("tap BattleActionControl#0.OnSelected");
		}
		Assert.False(BattleControl.Instance._inBattle);
		s.Run("wait 4");
	}

	static MapEnemyControl Group(string name)
	{
		return (MapEnemyControl)HostCommands.FindActive("MapEnemyControl").Find(c => c.name == name);
	}

	/// <summary>Seeds the game's random numbers from here on (the UNITY_SEED setting), so a roll repeats.</summary>
	static void Seed(int seed)
	{
		Environment.SetEnvironmentVariable("UNITY_SEED", seed.ToString());
		typeof(UnityEngine.Random).GetMethod("Reseed", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		Environment.SetEnvironmentVariable("UNITY_SEED", null);
	}

	// ---------------------------------------------------------------- battle

	/// <summary>
	/// Stepping onto the standing group starts the battle. All stand at speed 100, so every
	/// bar fills in the same action frame and the hero (listed first) chooses before any enemy
	/// hits; each enemy then acts once before the hero's next turn. The active skill costs its
	/// mana, the rage skill the full rage bar and hits every enemy; the won battle closes the field.
	/// </summary>
	[Fact]
	public void Battle_FromEncounter_TurnOrder_ActiveAndManualSkills()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			CharBase hero = DataControl.Instance._heros[0];
			// Both of the group's enemies come.
			Seed(2);
			MeetStandingGroup(s);
			WaitTurn(s);
			string bar = s.Run("screen");
			Assert.Contains("UI Root/BattleAll [open]", bar);
			Assert.Contains("_battle_actions0/_name/_name: ui_battle_basic_atk", bar);
			Assert.Contains("_battle_actions1/_name/_name: hero0_skill_0", bar);
			Assert.Contains("_battle_actions1/_mp_cost/_mp_cost: MP:5", bar);
			Assert.Contains("_battle_actions2/_name/_name: hero0_skill_3", bar);
			Assert.Contains("_battle_actions2/_mp_cost/_mp_cost: ui_battle_ragefull", bar);
			Assert.Equal(hero._charAttribute.Hp_max(), hero._state._hp);
			List<CharBase> enemys = new List<CharBase>(BattleControl.Instance.GetBattleEnemys());
			Assert.Equal(2, enemys.Count);
			foreach (CharBase enemy in enemys) {
				Assert.Equal(100, enemy.Spd());
				Assert.Equal(hero.GetAtkCD(), enemy.GetAtkCD());
			}

			// The active skill: 5 mana, one enemy hit.
			s.Run("tap BattleActionControl#1.OnSelected");
			WaitTurn(s);
			Assert.Equal(15f, hero._state._mp);
			Assert.Contains("_cur_action_hero_mp/_cur_action_hero_mp: 15", s.Run("screen"));
			Assert.True(hero._state._hp < hero._charAttribute.Hp_max());
			Assert.Contains(enemys, e => e._state._hp < e._charAttribute.Hp_max());

			// The rage skill empties the rage bar and hits all the enemies left.
			Assert.Equal(100f, hero._state._ep);
			List<CharBase> left = BattleControl.Instance.GetBattleEnemys().FindAll(e => !e.IsDead());
			List<float> hps = left.ConvertAll(e => e._state._hp);
			s.Run("tap BattleActionControl#2.OnSelected", "wait 1");
			Assert.True(hero._state._ep < 100f);
			for (int i = 0; i < left.Count; i++) {
				Assert.True(left[i]._state._hp < hps[i]);
			}
			FightOut(s);
			string after = s.Run("screen");
			Assert.DoesNotContain("BattleAll [open]", after);
			Assert.Contains("UI Root/EnemyCountBg/EnemyCount: 1/2", after);
		}
	}

	/// <summary>
	/// A passive 40% mana-cost reduction lowers a skill's cost, also on a skill whose cost
	/// may not rise (as an enhancement sets it): 5 becomes 3, shown and paid.
	/// </summary>
	[Fact]
	public void Battle_ManaCostReduction_OnSkillThatMayNotCostMore()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			CharBase hero = DataControl.Instance._heros[0];
			hero._skillTree._skillList.Add(Prefabs.Skill(hero.transform, "thrift", SkillBase.SkillCastType.Passive, SkillBase.SkillType.Reduce_manacost,
				SkillBase.TargetType.Self, 40, 0, 0, 1));
			hero._skillTree._skillList.Find(k => k._name == "hero0_skill_0")._dontAddCost = true;
			hero.ResetAttribute();
			Seed(2);
			MeetStandingGroup(s);
			WaitTurn(s);
			Assert.Contains("_battle_actions1/_mp_cost/_mp_cost: MP:3", s.Run("screen"));
			s.Run("tap BattleActionControl#1.OnSelected");
			Assert.Equal(17f, hero._state._mp);
		}
	}

	/// <summary>
	/// Refusals and the ways out: a skill above the hero's mana is refused with a tip and the
	/// hero still chooses; a floor curse forbidding escape refuses it; a plain escape (a coin flip,
	/// tried until it works) ends the battle with the group still on the map and the party alive;
	/// with the automatic battle on, the next encounter is fought out without a choice.
	/// </summary>
	[Fact]
	public void Battle_ManaRefusal_Escape_AutoBattle()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			CharBase hero = DataControl.Instance._heros[0];
			hero.SetMp(2);
			Seed(2);
			MeetStandingGroup(s);
			WaitTurn(s);
			string refused = s.Run("tap BattleActionControl#1.OnSelected", "screen");
			Assert.Contains("_tip_label: tip_no_mp", refused);
			Assert.Contains("_battle_actions1/_name/_name: hero0_skill_0", refused);
			Assert.Equal(2f, hero._state._mp);

			MapBufferManager.GetInstance().AddBufferWithType(MapBuffer.MapBufferType.Invalid_escape);
			Assert.Contains("_tip_label: tip_cant_escape", s.Run("tap BattleControl.OnClickEscape", "wait 1", "screen"));
			Assert.True(BattleControl.Instance._inBattle);
			MapBufferManager.GetInstance().ClearBuffer();

			for (int i = 0; i < 20 && BattleControl.Instance._inBattle; i++) {
				WaitTurn(s);
				s.Run("tap BattleControl.OnClickEscape", "wait 0.5");
			}
			s.Run("wait 3");
			Assert.False(BattleControl.Instance._inBattle);
			Assert.False(hero.IsDead());
			Assert.False(DataControl.IsDead());
			string escaped = s.Run("screen");
			Assert.DoesNotContain("BattleAll [open]", escaped);
			Assert.Contains("UI Root/EnemyCountBg/EnemyCount: 2/2", escaped);
			// The party falls back to the tile it came from.
			Assert.Equal(new Vector2(4, 7), MapControl.Instance.GetPlayerPos());

			s.Walk("RD");
			Assert.True(BattleControl.Instance._inBattle);
			s.Run("tap BattleControl.OnClickAutoBattle");
			Assert.True(DataControl.Instance.GetIsAutoBattle());
			for (int i = 0; i < 60 && BattleControl.Instance._inBattle; i++) {
				s.Run("wait 1");
			}
			s.Run("wait 4");
			Assert.False(BattleControl.Instance._inBattle);
			Assert.Contains("UI Root/EnemyCountBg/EnemyCount: 1/2", s.Run("screen"));
		}
	}

	// ---------------------------------------------------------------- awards

	/// <summary>
	/// The standing group is a boss group holding the floor key. Its win gives the key (the
	/// ladder lights), boss exp (a level up) and gold, shown rising over the map, two or more
	/// pieces of gear into the bag, a pet and a guardian. With the guardian on the hero, a gold
	/// group then gives a diamond per kill, and exp to hero, guardian and pet.
	/// </summary>
	[Fact]
	public void Awards_BossKeyGroup_ThenGoldGroup()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			HeroBase hero = (HeroBase)DataControl.Instance._heros[0];
			MapEnemyControl boss = Group("enemy_group_0");
			MapEnemyControl gold = Group("enemy_group_1");
			boss._isBoss = true;
			boss._hasKey = true;
			gold._hasKey = false;
			gold._type = MapEnemyControl.MapEnemyType.Gold;
			Seed(2);
			MeetStandingGroup(s);
			s.Run("tap BattleControl.OnClickAutoBattle");
			// Frame by frame, so the seed below comes at the same frame of the win every time.
			for (int i = 0; i < 3000 && BattleControl.Instance._inBattle; i++) {
				s.Run("wait 0.02");
			}
			// The awards are rolled a second later: a roll where the boss leaves a pet; the game's
			// drop-everything switch makes the guardian (one time in two) come.
			Seed(13);
			DataControl.Instance._test_all_skill = true;
			string won = s.Run("wait 1.7", "screen");
			DataControl.Instance._test_all_skill = false;
			s.Run("wait 4");
			Assert.Contains("_tip_label: tip_got_key", won);
			Assert.Contains("UI Root/AwardTop/label_show(Clone)/Count: +" + boss._gold, won);
			Assert.Contains("UI Root/AwardTop/label_show(Clone)/Count: +" + boss._exp, won);
			Assert.True(DataControl.Instance.HasMapKey());
			Assert.True(MapControl.Instance.CanGoDown());
			Assert.True(hero._state._level > 1);
			Assert.True(boss._exp > 0 && boss._gold > 0);
			Assert.Contains("_gold_label: " + (200 + boss._gold), s.Run("screen"));
			Assert.True(BagControl.Instance.GetItems().Count >= 2);
			Assert.NotNull(MapControl.Instance._pet_state.GetPet());
			Assert.Single(GuardianSpiritManager.Instance._guards);

			GuardianSpirit guard = GuardianSpiritManager.Instance._guards[0];
			hero.SetGuard(guard);
			Pet pet = MapControl.Instance._pet_state.GetPet();
			int petExp = pet.Exp;
			float heroExp = hero._state._exp;
			for (int i = 0; i < 6 && !BattleControl.Instance._inBattle; i++) {
				s.Walk("R");
			}
			Assert.True(BattleControl.Instance._inBattle);
			for (int i = 0; i < 60 && BattleControl.Instance._inBattle; i++) {
				s.Run("wait 1");
			}
			s.Run("wait 4");
			int kills = gold._gold / (10 * Economicystem.GetEnemyGold(gold._ememyLevel));
			Assert.True(kills > 0);
			Assert.Equal(kills, (int)DataControl.Instance._diamond);
			Assert.Contains("_diamond_label: " + kills, s.Run("screen"));
			Assert.True(hero._state._exp > heroExp || hero._state._level > 2);
			Assert.True((int)guard._exp > 0);
			Assert.True(pet.Exp > petExp || pet.Level > 1);
		}
	}

	/// <summary>
	/// The training ground's group fights at the first hero's level (its level is -1), and
	/// its exp and gold are a kill's at that level.
	/// </summary>
	[Fact]
	public void Awards_TrainingGroup_AtHeroLevel()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			s.Run("tap MapControl.OnClickHome", "wait 2");
			s.Walk("UUUUULLLL");
			s.Run("tap TouchControl.OnTouchUp", "wait 1.5");
			MapEnemyControl group = Group("enemy_group_0");
			s.Walk("UU");
			WaitBattle(s);
			Assert.True(group._gold > 0);
			Assert.Equal(group._gold / Economicystem.GetEnemyGold(1) * Economicystem.GetEnemyExp(1), group._exp);
		}
	}

	// ---------------------------------------------------------------- death

	/// <summary>A wounded lone hero meets the standing group and falls: the party is wiped.</summary>
	static void Die(HostSession s)
	{
		DataControl.Instance._heros[0].SetHp(1);
		Seed(2);
		MeetStandingGroup(s);
		FightOut(s);
		Assert.True(DataControl.IsDead());
	}

	/// <summary>
	/// The wipe opens the hard-core death screen (score, three heirlooms) and leaves a
	/// tombstone where the party fell; the screen comes back at every load. Resurrecting without
	/// 300 diamonds is refused and opens the purchase dialog; with them, the game reloads alive,
	/// the tombstone gone.
	/// </summary>
	[Fact]
	public void Death_DeadScreen_Tombstone_Resurrect()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			Die(s);
			string dead = s.Run("screen");
			Assert.Contains("UI Root/DeadScreen [open]", dead);
			Assert.Contains("UI Root/DeadScreen/_score_v/_score_v: ", dead);
			Assert.Equal(3, HostCommands.FindActive("BagItemControl").FindAll(c => c.transform.parent.parent.name == "_item_parent").Count);
			Assert.Contains("blocked by UI Root/DeadScreen", s.Run("tap TouchControl.OnTouchOptionOpen"));

			// The game started again (the screen leaves no other way): the slot loads dead.
			Engine.LoadScene("Start");
			s.Run("wait 0.1", "tap SaveSlotControl#0.OnClickSelect", "tap TitleControl.OnClickStart", "wait 2");
			Assert.True(DataControl.IsDead());
			Assert.NotNull(DataControl.Instance._tombstone);
			Assert.Equal(0, DataControl.Instance._tombstone.MapIndex);
			Assert.Equal(new Vector2(5, 7), new Vector2(DataControl.Instance._tombstone.PosX, DataControl.Instance._tombstone.PosY));
			Assert.Equal(20, DataControl.Instance._tombstone.Gold);
			Assert.Contains("UI Root/DeadScreen [open]", s.Run("screen"));

			string refused = s.Run("tap DeadControl.OnClickResurrect", "screen");
			Assert.Contains("_buy_diamond_dlg [open]", refused);
			Assert.Contains("UI Root/DeadScreen [open]", refused);
			Assert.True(DataControl.IsDead());

			// The purchase dialog is over the death screen and closes.
			string closed = s.Run("tap Utils.OnCloseBuyDiamondDlg", "screen");
			Assert.DoesNotContain("blocked", closed);
			Assert.DoesNotContain("_buy_diamond_dlg [open]", closed);
			DataControl.Instance.AddDiamond(300);
			string alive = s.Run("tap DeadControl.OnClickResurrect", "wait 2", "screen");
			Assert.False(DataControl.IsDead());
			Assert.DoesNotContain("DeadScreen [open]", alive);
			Assert.Contains("_diamond_label: 0", alive);
			Assert.Null(DataControl.Instance._tombstone);
			Assert.Equal(DataControl.Instance._heros[0]._charAttribute.Hp_max(), DataControl.Instance._heros[0]._state._hp);
		}
	}

	/// <summary>
	/// The other way out: restarting clears the slot and starts a new game with the three
	/// heirlooms in the bag; the old tombstone lies on floor 1 and, stepped on after a battle,
	/// gives back a tenth of the gold and is gone.
	/// </summary>
	[Fact]
	public void Death_Restart_Heirlooms_TombstoneLooted()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			Die(s);
			s.Run("tap DeadControl.OnClickRestart", "wait 2");
			Assert.False(DataControl.IsDead());
			Assert.Contains("UI Root/FirstRun [open]", s.Run("screen"));
			Assert.Equal(3, BagControl.Instance.GetItems().Count);
			Assert.NotNull(DataControl.Instance._tombstone);

			s.PassGuide();
			// First the standing group, from its left; then the tombstone at (5,7).
			Seed(2);
			s.Walk("RRRDR");
			WaitBattle(s);
			Assert.Equal(1, DataControl.Instance.GetKillEnemyCount());
			int gold = DataControl.Instance._gold;
			s.Walk("UR");
			s.Run("wait 4");
			Assert.Null(DataControl.Instance._tombstone);
			Assert.Equal(gold + 20, (int)DataControl.Instance._gold);
			Assert.Empty(HostCommands.FindActive("MapTombstoneControl"));
			// Looting is no battle: the beaten group is not counted again.
			Assert.Equal(1, DataControl.Instance.GetKillEnemyCount());
		}
	}

	// ---------------------------------------------------------------- dream

	/// <summary>The battle runs out (automatic battle or the dream's won battles), then the awards and any floor change.</summary>
	static void WaitBattle(HostSession s)
	{
		if (BattleControl.Instance._inBattle && !DataControl.Instance.GetIsAutoBattle()) {
			// The battle screen's auto-battle switch, on.
			s.Run("tap BattleControl.OnClickAutoBattle");
		}
		for (int i = 0; i < 600 && BattleControl.Instance._inBattle; i++) {
			s.Run("wait 0.1");
		}
		s.Run("wait 4");
	}

	/// <summary>
	/// Up from the start of floor 1 and right to the dream's keeper at (9,8), any battle on the way
	/// fought automatically; its talk opens the dream and gives the bell charm.
	/// </summary>
	static void OpenDream(HostSession s)
	{
		Assert.False(TouchControl.Instance._dream_btn.activeSelf);
		Seed(2);
		foreach (char dir in "URRRRRRRR") {
			s.Walk(dir.ToString());
			WaitBattle(s);
		}
		Assert.Contains("UI Root/EventDlg/Title: ev_opendream_char_0", s.Run("screen"));
		Assert.Contains("_tip_label: tip_got_lingdang", s.Run("tap EventControl.OnClickNext", "wait 0.5", "screen"));
		Assert.True(DataControl.Instance.IsOpenDream());
		Assert.True(TouchControl.Instance._dream_btn.activeSelf);
		Assert.True(MapControl.Instance.HasHufu(HuFu.HuFuType.XingMengLingDang));
	}

	/// <summary>From (5,5) of a dream floor: the group at (3,5), then the one at (7,5); the player ends at (6,5).</summary>
	static void BeatDreamGroups(HostSession s)
	{
		s.Walk("LL");
		WaitBattle(s);
		s.Walk("RRR");
		WaitBattle(s);
	}

	/// <summary>
	/// The keeper opens the dream; with a record of floor 25 the player may start at floor 21.
	/// Floor 21 has a curse in force (its stone shows it), rare groups with an extra skill (one made
	/// a gold group here: a diamond per kill), and, once both groups are beaten, a chest with
	/// diamonds, gold and exp books; opening it saves the run and leads to floor 22. There a group
	/// is beaten, the game started again: it resumes on floor 22 with that group still beaten.
	/// </summary>
	[Fact]
	public void Dream_Open_CurseRareGoldChest_SaveAndLoad()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			OpenDream(s);
			DataControl.Instance.SetDreamRecord_Level(25);
			// The dream's battles are won at once (battles themselves are tested above).
			BattleControl.Instance._debug_direct_win = true;

			Assert.Contains("UI Root/DreamControl/_goto_dream_dlg [open]", s.Run("tap DreamControl.ShowGoToDreamDlg", "screen"));
			Assert.Contains("UI Root/DreamControl/_dream_goto_level_dlg [open]", s.Run("tap DreamControl.ConfirmGoToDream", "screen"));
			string floor = s.Run("tap DreamControl.OnClickChooseMapLevel3", "tap DreamControl.OnConfirmChooseMap", "wait 4", "screen");
			Assert.True(DreamControl.Instance.InDream());
			Assert.Equal(21, DreamControl.Instance.GetCurrentIndex());
			Assert.Contains("UI Root/MapDesc: ui_dream_title", floor);
			Assert.Contains("_tip_label: tip_in_dream", s.Run("tap DreamControl.ShowGoToDreamDlg", "screen"));

			MapBufferControl stone = (MapBufferControl)HostCommands.FindActive("MapBufferControl").Find(c => ((MapBufferControl)c)._mapBuffer != null);
			Assert.Equal(new Vector2(5, 3), stone._pos);
			Assert.True(MapBufferManager.GetInstance().HasBuffer(stone._mapBuffer._type));
			string curse = string.Join("\n", s.Walk("DD"), s.Run("screen"));
			Assert.Contains("_mapbuff_info_dlg/_title/_title: mapbuffer_name_" + stone._mapBuffer._type, curse);
			s.Run("tap MapBuffInfoControl.CloseMapBuff", "tap TouchControl.OnTouchUp", "wait 0.5");

			MapEnemyControl group0 = Group("dream_group_0");
			MapEnemyControl group1 = Group("dream_group_1");
			foreach (MapEnemyControl group in new[] { group0, group1 }) {
				Assert.NotEqual(MapEnemyControl.MapEnemyType.Normal, group._type);
				Assert.NotNull(group._additionSkill);
				Assert.Equal(41, group._ememyLevel);
			}
			group1._type = MapEnemyControl.MapEnemyType.Gold;
			BeatDreamGroups(s);
			Assert.Equal(7, (int)DataControl.Instance._diamond);
			Assert.Equal(2, DreamControl.Instance.GetKilledCount());
			MapDreamChestControl chest = (MapDreamChestControl)HostCommands.FindActive("MapDreamChestControl")[0];
			int diamonds = chest._diamond;
			Assert.True(diamonds >= 1 && chest._gold > 0 && chest._expBook > 0);
			int gold = DataControl.Instance._gold;
			s.Walk("LUU");
			s.Run("wait 4");
			Assert.Equal(7 + diamonds, (int)DataControl.Instance._diamond);
			Assert.True(DataControl.Instance._gold > gold);
			Assert.Equal(22, DreamControl.Instance.GetCurrentIndex());

			s.Walk("LL");
			WaitBattle(s);
			List<GameObject> enemies = new List<GameObject>(Group("dream_group_1")._enemy_objs);
			MapEnemyControl.MapEnemyType type = Group("dream_group_1")._type;
			Engine.LoadScene("Start");
			s.Run("wait 0.1", "tap SaveSlotControl#0.OnClickSelect", "tap TitleControl.OnClickStart", "wait 3");
			Assert.True(DreamControl.Instance.InDream());
			Assert.Equal(22, DreamControl.Instance.GetCurrentIndex());
			Assert.Equal(3, DreamControl.Instance.GetKilledCount());
			Assert.Contains("UI Root/EnemyCountBg/EnemyCount: 2/3", s.Run("screen"));
			Assert.Equal(enemies.ConvertAll(e => e.name), Group("dream_group_1")._enemy_objs.ConvertAll(e => e.name));
			Assert.Equal(type, Group("dream_group_1")._type);
			Assert.NotNull(Group("dream_group_1")._additionSkill);
		}
	}

	/// <summary>
	/// A first dream run starts at floor 1, played by the lone hero who met the keeper (the
	/// battles fought automatically). Floors without a chest lead on at once, floor 3 has its
	/// chest; on floor 5 the boss group shows once the two groups are beaten, and its chest holds
	/// four pieces of gear. On floor 6 the hero falls: the result shows the floor and the groups
	/// beaten (it takes the taps behind it), and the bell charm wakes the party out of the dream, alive,
	/// the record kept. The next fall, without a bell, ends on the death screen.
	/// </summary>
	[Fact]
	public void Dream_BossFloor_WakeByBell_ThenDeath()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			OpenDream(s);
			s.Run("tap DreamControl.ShowGoToDreamDlg", "tap DreamControl.ConfirmGoToDream", "wait 4");
			Assert.Equal(1, DreamControl.Instance.GetCurrentIndex());
			for (int floor = 1; floor < 5; floor++) {
				BeatDreamGroups(s);
				if (floor == 3) {
					s.Walk("LUU");
					s.Run("wait 4");
				}
				Assert.Equal(floor + 1, DreamControl.Instance.GetCurrentIndex());
			}

			// Hidden: looked up among all the scene's objects.
			MapEnemyControl boss = null;
			foreach (GameObject go in Engine.SceneObjects) {
				if (go != null && go.name == "dream_group_boss") {
					boss = go.GetComponent<MapEnemyControl>();
				}
			}
			Assert.False(boss.gameObject.activeSelf);
			BeatDreamGroups(s);
			Assert.True(boss.gameObject.activeSelf);
			Assert.True(boss._isBoss);
			Assert.Equal("dream_boss_0", boss._enemy_objs[0].name);
			Assert.Equal(5, DreamControl.Instance.GetCurrentIndex());
			int bag = BagControl.Instance.GetItems().Count;
			s.Walk("LUUU");
			WaitBattle(s);
			Assert.Equal(11, DreamControl.Instance.GetKilledCount());
			MapDreamChestControl chest = (MapDreamChestControl)HostCommands.FindActive("MapDreamChestControl")[0];
			Assert.Equal(4, chest._award_equips.Count);
			s.Walk("DU");
			s.Run("wait 4");
			Assert.Equal(bag + 4, BagControl.Instance.GetItems().Count);
			Assert.Equal(6, DreamControl.Instance.GetCurrentIndex());

			// The falls: the battles are lost at once.
			BattleControl.Instance._debug_direct_loss = true;
			s.Walk("LL");
			WaitBattle(s);
			string woke = s.Run("screen");
			Assert.Contains("UI Root/DreamControl/_dream_dead_dlg [open]", woke);
			Assert.Contains("_dream_dead_dlg/_dream_dead_title/_dream_dead_title: ui_dream_lost_in_dream", woke);
			Assert.Contains("_dream_dead_dlg/_dream_dead_level_count/_dream_dead_level_count: 6ui_score_floor_end", woke);
			Assert.Contains("_dream_dead_dlg/_dream_dead_kill_count/_dream_dead_kill_count: 11ui_score_group", woke);
			Assert.True(DreamControl.Instance._dream_dead_wake_btn.activeSelf);
			Assert.False(DreamControl.Instance._dream_dead_over_btn.activeSelf);
			Assert.False(DataControl.IsDead());
			Assert.False(DreamControl.Instance.InDream());
			Assert.False(MapControl.Instance.HasHufu(HuFu.HuFuType.XingMengLingDang));
			Assert.Equal(6, DataControl.GetDreamRecord_Level());
			// The result takes the taps behind it.
			Assert.Contains("blocked by UI Root/DreamControl/_dream_dead_dlg", s.Run("tap HuFuStateControl#0.OnClicked"));
			Assert.Contains("blocked by UI Root/DreamControl/_dream_dead_dlg", s.Run("tap HeroStateControl.OnClickHeroIcon"));
			string awake = s.Run("tap DreamControl.OnClickWake", "screen");
			Assert.DoesNotContain("_dream_dead_dlg [open]", awake);
			Assert.DoesNotContain("_dream_dead_title", awake);

			s.Run("tap DreamControl.ShowGoToDreamDlg", "tap DreamControl.ConfirmGoToDream", "wait 4");
			Assert.True(DreamControl.Instance.InDream());
			s.Walk("LL");
			WaitBattle(s);
			Assert.True(DreamControl.Instance._dream_dead_over_btn.activeSelf);
			Assert.True(DataControl.IsDead());
			Assert.Contains("UI Root/DeadScreen [open]", s.Run("tap DreamControl.OnClickDead", "wait 1", "screen"));
		}
	}
}

// The map as a player uses it from the host: moving, floors and the floor key, chests,
// doors and people, spring and trap tiles, the recovery bottles, the transport list and the way
// home. Each test starts a new game, past the guide on floor 1 at (1,7) (host/Prefabs.cs Floor,
// Town and Dream give the layout).
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MapPlayTests
{
	/// <summary>
	/// A new game past the guide. The game's random numbers are seeded, so the battles and the
	/// chests' rolls come out the same on every run.
	/// </summary>
	static HostSession Start(int seed = 7, bool passGuide = true)
	{
		HostSession s = new HostSession(true, seed);
		s.NewGame();
		if (passGuide) {
			s.PassGuide();
		}
		return s;
	}

	/// <summary>Lets the battle that has opened run to its end (the auto-battle switch is on).</summary>
	static void Fight(HostSession s)
	{
		if (BattleControl.Instance._inBattle && !DataControl.Instance.GetIsAutoBattle()) {
			// The battle screen's auto-battle switch, on.
			s.Run("tap BattleControl.OnClickAutoBattle");
		}
		for (int i = 0; i < 60 && BattleControl.Instance._battle_all.activeInHierarchy; i++) {
			s.Run("wait 1");
		}
		s.Run("wait 1");
	}

	static Vector2 Pos()
	{
		return MapControl.Instance.GetPlayerPos();
	}

	static CharBase Leader()
	{
		return DataControl.Instance._heros[0];
	}

	[Fact]
	public void Move_ButtonsKeysSwipe_WallStops_EnemyTakesItsTurn()
	{
		using (HostSession s = Start(7, false)) {
			// Before the guide is over, keys and swipes are refused.
			Vector2 start = Pos();
			s.Run("key RightArrow", "wait 0.3", "swipe Up", "wait 0.3");
			Assert.Equal(start, Pos());
			s.PassGuide();

			s.Run("tap TouchControl.OnTouchLeft", "wait 0.3");
			Assert.Equal(new Vector2(1, 7), Pos());

			s.Run("tap TouchControl.OnTouchRight", "wait 0.3");
			Assert.Equal(new Vector2(2, 7), Pos());
			s.Run("key RightArrow", "wait 0.3");
			Assert.Equal(new Vector2(3, 7), Pos());
			s.Run("swipe Right", "wait 0.3");
			Assert.Equal(new Vector2(4, 7), Pos());
			s.Run("swipe Down", "wait 0.3", "key DownArrow", "wait 0.3", "tap TouchControl.OnTouchDown", "wait 0.3");
			Assert.Equal(new Vector2(4, 4), Pos());
			// The wall at (3,4).
			s.Run("tap TouchControl.OnTouchLeft", "wait 0.3", "swipe Left", "wait 0.3", "key LeftArrow", "wait 0.3");
			Assert.Equal(new Vector2(4, 4), Pos());

			// The walking group at (8,7) sees the player within 3 steps and comes one step a turn;
			// waiting a turn lets it reach the player, and the battle opens.
			MapEnemyControl walker = Array.Find(MapControl.Instance._tile_parent.GetComponentsInChildren<MapEnemyControl>(), e => e.name == "enemy_group_1");
			s.Walk("UUURR", 0.3f);
			Assert.Equal(new Vector2(6, 7), Pos());
			Assert.Equal(new Vector2(7, 7), walker._pos);
			string battle = s.Run("key Space", "wait 0.5", "screen");
			Assert.Equal(new Vector2(6, 7), walker._pos);
			Assert.Contains("UI Root/BattleAll [open]", battle);

			// No step is taken while the battle is on.
			s.Run("swipe Left", "wait 0.3", "key LeftArrow", "wait 0.3");
			Assert.Equal(new Vector2(6, 7), Pos());
		}
	}

	/// <summary>
	/// The standing group at (5,6) beaten, the walking group lured down column 5 steps onto its
	/// tile: a beaten group no longer blocks it.
	/// </summary>
	[Fact]
	public void AWalkingGroupPassesABeatenGroupsTile()
	{
		using (HostSession s = Start()) {
			s.Walk("RRRDR", 0.3f);
			Fight(s);
			Assert.Equal(1, DataControl.Instance.GetKillEnemyCount());
			MapEnemyControl walker = Array.Find(MapControl.Instance._tile_parent.GetComponentsInChildren<MapEnemyControl>(), e => e.name == "enemy_group_1");
			s.Walk("UR", 0.3f);
			s.Run("key Space", "wait 0.3");
			s.Walk("DD", 0.3f);
			Assert.Equal(new Vector2(5, 7), walker._pos);
			s.Walk("D", 0.3f);
			Assert.Equal(new Vector2(5, 4), Pos());
			Assert.Equal(new Vector2(5, 6), walker._pos);
		}
	}

	[Fact]
	public void Floor_LadderNeedsTheKey_KeyLeadsDown_LadderUpLeadsBack()
	{
		using (HostSession s = Start()) {
			string refused = s.Walk("RRRDDDDDRRRRR", 0.3f) + s.Run("screen");
			Assert.Equal(new Vector2(8, 2), Pos());
			Assert.Equal(0, MapControl.Instance.GetCurMapIndex());
			Assert.Contains("tip_no_key", refused);

			// Both groups are beaten; one of them carries the floor key.
			s.Walk("UUUUU", 0.3f);
			Fight(s);
			s.Walk("DLLLLUUR", 0.3f);
			Fight(s);
			string won = s.Run("screen");
			Assert.Contains("EnemyCount: 0/2", won);
			Assert.True(DataControl.Instance.HasMapKey());
			TileControl ladder = Array.Find(MapControl.Instance._tile_parent.GetComponentsInChildren<TileControl>(), t => t._type == TileType.LadderDown);
			Assert.True(ladder._key_show.activeSelf);

			s.Walk("DDDDRRRRR", 0.3f);
			string floor2 = s.Run("wait 1", "screen");
			Assert.Equal(1, MapControl.Instance.GetCurMapIndex());
			Assert.Equal(new Vector2(5, 8), Pos());
			Assert.Contains("EnemyCount: 2/2", floor2);
			Assert.False(DataControl.Instance.HasMapKey());
			Assert.Equal(1, DataControl.Instance._last_map_index);
			Assert.Equal(1, DataControl.Instance._map_clear);

			// The ladder up: floor 1 again, below its ladder down; floor 1 is cleared, so its
			// ladder down needs no key now.
			s.Walk("U", 0.3f);
			s.Run("wait 1");
			Assert.Equal(0, MapControl.Instance.GetCurMapIndex());
			Assert.Equal(new Vector2(9, 1), Pos());
			Assert.Equal(0, DataControl.Instance._last_map_index);
			s.Walk("U", 0.3f);
			s.Run("wait 1");
			Assert.Equal(1, MapControl.Instance.GetCurMapIndex());
		}
	}

	[Fact]
	public void Chest_OpensOnce_GoldAndDrops_ThenThePopUps()
	{
		using (HostSession s = Start()) {
			// A battle first: the chest must not count its enemy killed once more.
			s.Walk("RRRDR", 0.3f);
			Fight(s);
			Assert.Equal(1, DataControl.Instance.GetKillEnemyCount());
			s.Walk("DLLLDDD", 0.3f);
			MapChestControl chest = Array.Find(MapControl.Instance._tile_parent.GetComponentsInChildren<MapChestControl>(), c => c._pos == new Vector2(1, 2));
			string opened = s.Run("wait 3", "screen");
			Assert.Equal(new Vector2(1, 3), Pos());
			Assert.True(chest._is_opened);
			Assert.True(DataControl.Instance.GetMapItemState(chest._index));
			Assert.True(DataControl.Instance._gold > 200);
			// The items go into the bag.
			Assert.NotEqual("", ObscuredPrefs.GetString("slot_0_bag_state", ""));
			Assert.Equal(1, DataControl.Instance.GetKillEnemyCount());
			// The rating pop-up (a 30 % roll; the seed makes it).
			Assert.Contains("UI Root/Utils/_req_comment_equip_dlg [open]", opened);
			// It takes the taps on the map until it and the rating request after it are closed.
			Assert.Contains("blocked by UI Root/Utils/_req_comment_equip_dlg", s.Run("tap TouchControl.OnTouchDown"));
			s.Run("tap Utils.OnCloseReqCommentEquip", "wait 2", "tap Utils.OnCloseReqComment", "wait 0.5");

			// An opened chest is solid and gives nothing more.
			int gold = (int)DataControl.Instance._gold;
			s.Walk("D", 0.3f);
			s.Run("wait 2");
			Assert.Equal(new Vector2(1, 3), Pos());
			Assert.Equal(gold, (int)DataControl.Instance._gold);

			// The diamond chest offers free diamonds.
			s.Walk("RDD", 0.3f);
			string diamond = s.Run("wait 2", "screen");
			Assert.Equal(new Vector2(2, 2), Pos());
			Assert.Contains("UI Root/DiamondStoreControl/_free_diamond_dlg [open]", diamond);
		}
	}

	[Fact]
	public void Door_OpensOnTheBump_Person_TalksAndBlocks()
	{
		using (HostSession s = Start()) {
			s.Walk("RRRDDDDDRRRR", 0.3f);
			MapDoorControl door = MapControl.Instance._tile_parent.GetComponentsInChildren<MapDoorControl>()[0];
			s.Walk("U", 0.3f);
			Assert.Equal(new Vector2(8, 2), Pos());
			Assert.False(door._closed_show.activeSelf);
			Assert.True(DataControl.Instance.GetMapItemState(door._index));
			s.Walk("U", 0.3f);
			Assert.Equal(new Vector2(8, 3), Pos());

			// The village chief: the first-run person is gone after the guide; the chief talks,
			// and stands in the way.
			s.Run("tap MapControl.OnClickHome", "wait 1");
			Assert.Empty(Array.FindAll(MapControl.Instance._tile_parent.GetComponentsInChildren<MapNPCControl>(), n => n.name == "tile_npc_cunzhang_firstrun"));
			s.Walk("UULLLLLLL", 0.3f);
			Assert.Equal(new Vector2(8, 4), Pos());
			string talk = s.Run("tap TouchControl.OnTouchDown", "wait 0.5", "screen");
			Assert.Equal(new Vector2(8, 4), Pos());
			Assert.Contains("UI Root/EventDlg/Title: ev_cunzhang_char_0", talk);
			Assert.Contains("UI Root/EventDlg/Content: ev_cunzhang_content_0", talk);
			// No step while the talk is open.
			s.Run("key LeftArrow", "wait 0.3", "swipe Left", "wait 0.3");
			Assert.Equal(new Vector2(8, 4), Pos());
			string over = s.Run("tap EventControl.OnClickNext", "screen");
			Assert.DoesNotContain("EventDlg", over);
			s.Walk("L", 0.3f);
			Assert.Equal(new Vector2(7, 4), Pos());
		}
	}

	[Fact]
	public void Trap_Hurts_Spring_Heals_OnceOnly()
	{
		using (HostSession s = Start()) {
			float max = Leader()._charAttribute.Hp_max();
			string trap = s.Walk("RRRDDDDDDRR", 0.3f) + s.Run("screen");
			Assert.Equal(new Vector2(6, 1), Pos());
			Assert.Contains("ui_lost_hp5%", trap);
			Assert.Equal(max * 0.95f, Leader()._state._hp, 3);

			string spring = s.Walk("LLUUUUUUULL", 0.3f) + s.Run("screen");
			Assert.Equal(new Vector2(2, 8), Pos());
			Assert.Contains("ui_restore_hp5%", spring);
			Assert.Equal(max, Leader()._state._hp, 3);

			// The potion is used up; the trap strikes again.
			s.Run("wait 1");
			Assert.DoesNotContain("ui_restore_hp", s.Walk("RL", 0.3f) + s.Run("screen"));
			s.Walk("RRDDDDDDDRR", 0.3f);
			Assert.Equal(new Vector2(6, 1), Pos());
			Assert.Equal(max * 0.95f, Leader()._state._hp, 3);
		}
	}

	[Fact]
	public void BuffStone_InTheDream_ShowsItsBuff()
	{
		using (HostSession s = Start()) {
			// A dream record from earlier runs lets the dream start on floor 21, where a buff is in force.
			ObscuredPrefs.SetInt("DreamRecord_LevelCount", 21);
			// The dream's keeper, far right on floor 1, opens the dream.
			s.Walk("URRRRRRRR", 0.3f);
			s.Run("tap EventControl.OnClickNext", "wait 1");
			Assert.True(DataControl.Instance.IsOpenDream());
			s.Run("tap DreamControl.ShowGoToDreamDlg", "tap DreamControl.ConfirmGoToDream", "tap DreamControl.OnConfirmChooseMap", "wait 3");
			Assert.Equal(21, DreamControl.Instance.GetCurrentIndex());
			Assert.Equal(new Vector2(5, 5), Pos());

			string info = s.Walk("DD", 0.3f) + s.Run("screen");
			Assert.Equal(new Vector2(5, 4), Pos());
			Assert.Contains("_mapbuff_info_dlg [open]", info);
			Assert.Contains("_title: mapbuffer_name_", info);
			Assert.Contains("_desc: mapbuffer_desc_", info);
			Assert.DoesNotContain("_mapbuff_info_dlg", s.Run("tap MapBuffInfoControl.CloseMapBuff", "screen"));
		}
	}

	[Fact]
	public void Bottles_UsedOnTheMap_RefilledByTheChief()
	{
		using (HostSession s = Start()) {
			float max = Leader()._charAttribute.Hp_max();
			string full = s.Run("tap UseMapItemControl.OnTouchFullHpMp", "screen");
			Assert.Contains("tip_max_status", full);
			Assert.Equal(3, DataControl.Instance._recover_bottle_count);

			s.Walk("RRRDDDDDDRR", 0.3f);
			Assert.Equal(new Vector2(6, 1), Pos());
			string used = s.Run("tap UseMapItemControl.OnTouchFullHpMp", "screen");
			Assert.Equal(max, Leader()._state._hp, 3);
			Assert.Contains("_recover_bottle_label: 2/3", used);
			for (int i = 0; i < 2; i++) {
				s.Walk("LR", 0.3f);
				s.Run("tap UseMapItemControl.OnTouchFullHpMp");
			}
			Assert.Equal(0, DataControl.Instance._recover_bottle_count);
			s.Walk("LR", 0.3f);
			string none = s.Run("tap UseMapItemControl.OnTouchFullHpMp", "screen");
			Assert.Contains("tip_no_recover_potion", none);
			Assert.Contains("_recover_bottle_label: 0/3", none);
			Assert.Equal(max * 0.95f, Leader()._state._hp, 3);

			s.Run("tap MapControl.OnClickHome", "wait 1");
			s.Walk("UULLLLLLLD", 0.3f);
			string refilled = s.Run("tap EventControl.OnClickNext", "screen");
			Assert.Contains("_recover_bottle_label: 3/3", refilled);
			Assert.Equal(3, DataControl.Instance._recover_bottle_count);
		}
	}

	[Fact]
	public void Transport_ListsTheFloors_TakesThePlayerThere()
	{
		using (HostSession s = Start()) {
			s.Run("tap MapControl.OnClickHome", "wait 1");
			string list = s.Walk("R", 0.3f) + s.Run("screen");
			Assert.Equal(new Vector2(15, 2), Pos());
			Assert.Contains("UI Root/TransportControl/_transport_dlg [open]", list);
			Assert.Contains("_show_lb: level_name_0 1\n", list);
			Assert.Contains("_show_lb: 秘境 100\n", list);
			Assert.Equal(100, HostCommands.FindActive("TransportTargetControl").Count);

			// Closed, the player stays in the village; reopened, a floor not yet reached is taken too.
			string closed = s.Run("tap TransportControl.OnCloseTransport", "screen");
			Assert.DoesNotContain("_transport_dlg", closed);
			Assert.Equal(-100, MapControl.Instance.GetCurMapIndex());
			s.Walk("R", 0.3f);
			string arrived = s.Run("tap TransportTargetControl#1.OnClickSelect", "wait 1", "screen");
			Assert.DoesNotContain("_transport_dlg", arrived);
			Assert.Equal(1, MapControl.Instance.GetCurMapIndex());
			Assert.Equal(new Vector2(5, 8), Pos());
			Assert.Equal(1, DataControl.Instance._last_map_index);
		}
	}

	[Fact]
	public void Home_ToTheVillage_AndBackDownItsLadder()
	{
		using (HostSession s = Start()) {
			string town = s.Run("tap MapControl.OnClickHome", "wait 1", "screen");
			Assert.Equal(-100, MapControl.Instance.GetCurMapIndex());
			Assert.Equal(new Vector2(15, 2), Pos());
			Assert.Contains("UI Root/MapDesc: 村庄", town);
			Assert.DoesNotContain("EnemyCount", town);
			Assert.Equal(-100, DataControl.Instance._last_map_index);

			s.Walk("UUR", 0.3f);
			string floor = s.Run("wait 1", "screen");
			Assert.Equal(0, MapControl.Instance.GetCurMapIndex());
			Assert.Equal(new Vector2(5, 8), Pos());
			Assert.Contains("UI Root/MapDesc: level_name_0 level_floor_after", floor);
		}
	}
}

// Tests of the map classes as MapControl drives them on floor 1 of a new game past the guide
// (host/Prefabs.cs Floor): the player starts at (1,7), the walking group at (8,7) sees 3 tiles,
// a chest stands at (1,2).
using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class MapTests
{
	static Vector2 Pos()
	{
		return MapControl.Instance.GetPlayerPos();
	}

	/// <summary>
	/// The group and the player step into each other's tiles in one turn: that swap is an
	/// encounter (MapControl.CheckBattle's second case), the battle opens and the player stays.
	/// (The group stepping onto a waiting player:
	/// MapPlayTests.Move_ButtonsKeysSwipe_WallStops_EnemyTakesItsTurn.)
	/// </summary>
	[Fact]
	public void EnemyTurn_SwapWithThePlayer_StartsItsBattle()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			MapEnemyControl walker = Array.Find(MapControl.Instance._tile_parent.GetComponentsInChildren<MapEnemyControl>(), e => e.name == "enemy_group_1");
			s.Walk("RRRRR", 0.3f);
			Assert.Equal(new Vector2(6, 7), Pos());
			Assert.Equal(new Vector2(7, 7), walker._pos);
			Assert.False(BattleControl.Instance._inBattle);

			string battle = s.Run("tap TouchControl.OnTouchRight", "wait 0.3", "screen");
			Assert.Equal(new Vector2(6, 7), walker._pos);
			Assert.Equal(new Vector2(7, 7), walker._last_pos);
			Assert.Equal(MoveDir.Left, walker._last_move_dir);
			Assert.Contains("UI Root/BattleAll [open]", battle);
			Assert.Equal(new Vector2(6, 7), Pos());
		}
	}

	/// <summary>An opened chest stays opened, and solid, when the floor is built again from the save.</summary>
	[Fact]
	public void OpenedChestStaysOpenedAfterTheMapStateIsReloaded()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			MapChestControl chest = Array.Find(MapControl.Instance._tile_parent.GetComponentsInChildren<MapChestControl>(), c => c._pos == new Vector2(1, 2));
			s.Walk("DDDDD", 0.3f);
			s.Run("wait 3");

			// The chest opened (MapPlayTests.Chest_OpensOnce_GoldAndDrops_ThenThePopUps); the game
			// scene again: the map state is read back from the save, the floor rebuilt.
			Engine.LoadScene("Game");
			Engine.Run(1);
			MapChestControl reloaded = Array.Find(MapControl.Instance._tile_parent.GetComponentsInChildren<MapChestControl>(), c => c._pos == new Vector2(1, 2));
			Assert.NotSame(chest, reloaded);
			Assert.True(reloaded._is_opened);
			Assert.True(reloaded._opened_show.activeSelf);
			Assert.False(reloaded._closed_show.activeSelf);
			// An opened chest is solid.
			MapControl.Instance.SetPlayerPos(new Vector2(1, 3));
			s.Walk("D", 0.3f);
			Assert.Equal(new Vector2(1, 3), Pos());
		}
	}
}

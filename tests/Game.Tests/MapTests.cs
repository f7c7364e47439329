using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The map classes as MapControl drives them: a floor prefab registered as "Maps/Map1" is loaded by
/// MapControl's own loader (Start -> Init -> LoadMap), then stepped on through PlayerMove*.
/// Floor 1 layout (x 1..5, y 1..3, all normal tiles but a block at (2,3)):
///   a boss group (no type roll) at (4,2), a chest at (4,3).
/// </summary>
[Collection("Engine")]
public class MapTests
{
	static readonly Vector2 Block = new Vector2(2, 3);
	static readonly Vector2 ChestPos = new Vector2(4, 3);
	static readonly Vector2 EnemyPos = new Vector2(4, 2);

	static T Make<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		return go.AddComponent<T>();
	}

	static object Field(object o, string name)
	{
		return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	static DataControl MakeData()
	{
		DataControl data = Make<DataControl>("DataControl");
		// No Start: the save is not loaded, the map state starts empty.
		data.enabled = false;
		data._heros = new CharBase[0];
		data._game_progress = GameProgress.GuideOver;
		return data;
	}

	static GameObject MakeMapPrefab(int enemySight)
	{
		GameObject map = new GameObject("Map1");
		for (int x = 1; x <= 5; x++)
		{
			for (int y = 1; y <= 3; y++)
			{
				TileControl tile = Make<TileControl>("tile_" + x + "_" + y, map.transform);
				tile._pos = new Vector2(x, y);
				tile._type = tile._pos == Block ? TileType.Block : TileType.Normal;
				tile.transform.localPosition = new Vector3(x * 100, y * 100, 0);
			}
		}

		MapEnemyControl enemy = Make<MapEnemyControl>("enemy", map.transform);
		enemy._pos = EnemyPos;
		enemy._isBoss = true;
		enemy._sight = enemySight;
		enemy.transform.localPosition = new Vector3(EnemyPos.x * 100, EnemyPos.y * 100, 0);
		EventContent talk = enemy.gameObject.AddComponent<EventContent>();
		talk._chat_chars = new string[] { "ev_enemy_name" };
		talk._chat_contents = new string[] { "ev_enemy_line" };

		MapChestControl chest = Make<MapChestControl>("chest", map.transform);
		chest._pos = ChestPos;
		chest._closed_show = new GameObject("closed");
		chest._closed_show.transform.parent = chest.transform;
		chest._opened_show = new GameObject("opened");
		chest._opened_show.transform.parent = chest.transform;
		chest._opened_show.SetActive(false);

		Engine.MakePrefab(map);
		return map;
	}

	/// <summary>
	/// The managers MapControl calls while loading and stepping, and the MapControl itself; the
	/// first frame starts it and loads floor 1 (saved last floor 0).
	/// </summary>
	static MapControl BuildGame(int enemySight)
	{
		Engine.Reset();
		MakeData();
		Make<SoundManager>("SoundManager");
		Make<Utils>("Utils");
		TouchControl touch = Make<TouchControl>("TouchControl");
		touch.enabled = false;
		touch._mouse_sign = new GameObject("mouse_sign");
		touch._map_move_btns = new GameObject("map_move_btns");
		touch._joystick = new GameObject("joystick");
		touch._joystick.AddComponent<Canvas>();

		EventControl events = Make<EventControl>("EventControl");
		events._event_dlg = new GameObject("event_dlg");
		events._event_dlg.SetActive(false);
		events._event_title = Make<UILabel>("event_title");
		events._event_content = Make<UILabel>("event_content");
		events._event_icon = Make<UITexture>("event_icon");
		events._notify_event_end_target = new GameObject[0];

		Resources.Register("Maps/Map1", MakeMapPrefab(enemySight));
		Resources.Register("SkillEffects/walk/0", new Texture2D(1, 1));
		GameObject zhalan = new GameObject("zhalan");
		zhalan.AddComponent<ZhaLanAppare>();
		Engine.MakePrefab(zhalan);

		Transform root = new GameObject("map_root").transform;
		MapControl map = Make<MapControl>("MapControl");
		map._tile_parent = new GameObject("tiles").transform;
		map._tile_parent.parent = root;
		map._player = new GameObject("player").transform;
		map._player.parent = root;
		map._player_top_mask = new GameObject("player_top_mask").transform;
		map._player_hint = new GameObject("player_hint");
		map._map_player_draw = new GameObject("player_draw");
		map._map_player_draw.AddComponent<UITexture>();
		map._map_player_draw.AddComponent<UITextureAnim>()._path = "walk";
		map._black_mask = new GameObject("black_mask");
		map._map_desc = Make<UILabel>("map_desc");
		map._zhoumu = Make<UILabel>("zhoumu", new GameObject("zhoumu_bg").transform);
		map._map_enemy_count = Make<UILabel>("enemy_count", new GameObject("enemy_count_bg").transform);
		map._map_prefabs = new GameObject[] { (GameObject)Resources.Load("Maps/Map1") };
		map._zhalan = zhalan;
		map._hero_states = new HeroStateControl[0];
		map._hufu_states = new HuFuStateControl[0];

		Engine.Step();
		return map;
	}

	static MapEnemyControl Enemy(MapControl map)
	{
		return map._tile_parent.GetComponentsInChildren<MapEnemyControl>()[0];
	}

	static MapChestControl Chest(MapControl map)
	{
		return map._tile_parent.GetComponentsInChildren<MapChestControl>()[0];
	}

	[Fact]
	public void BlockTileStopsTheStepNormalTileLetsItThrough()
	{
		MapControl map = BuildGame(0);
		map.SetPlayerPos(new Vector2(2, 2));

		map.PlayerMoveUp();
		Assert.Equal(new Vector2(2, 2), map.GetPlayerPos());
		Assert.True(map.CheckWallUp());

		map.PlayerMoveLeft();
		Assert.Equal(new Vector2(1, 2), map.GetPlayerPos());
		Assert.False(map.CheckWallDown());
	}

	[Fact]
	public void EnemyTurnMovesItTowardThePlayerAndTheSwapStartsItsEncounter()
	{
		MapControl map = BuildGame(2);
		map.SetPlayerPos(new Vector2(2, 2));
		MapEnemyControl enemy = Enemy(map);

		// A turn spent waiting: the group walks one tile toward the player, no encounter yet.
		map.PlayerMoveWait();
		Assert.Equal(new Vector2(3, 2), enemy._pos);
		Assert.Equal(EnemyPos, enemy._last_pos);
		Assert.Equal(MoveDir.Left, enemy._last_move_dir);
		Assert.False(EventControl.Instance._event_dlg.activeSelf);

		// The player steps right while the group steps left: they swap tiles, which is an
		// encounter; the group's event opens and the player stays.
		map.PlayerMoveRight();
		Assert.Equal(new Vector2(2, 2), enemy._pos);
		Assert.Equal(MoveDir.Left, enemy._last_move_dir);
		Assert.True(EventControl.Instance._event_dlg.activeSelf);
		Assert.Equal("ev_enemy_name", EventControl.Instance._event_title.text);
		Assert.Same(enemy, Field(EventControl.Instance, "_enemy"));
		Assert.Equal(new Vector2(2, 2), map.GetPlayerPos());
	}

	[Fact]
	public void OpenedChestStaysOpenedAfterTheMapStateIsReloaded()
	{
		MapControl map = BuildGame(0);
		MapChestControl chest = Chest(map);
		Assert.False(chest._is_opened);
		map.SetPlayerPos(new Vector2(3, 3));
		Assert.False(map.CheckWallRight());

		chest.Open();
		Assert.True(chest._opened_show.activeSelf);

		// A fresh DataControl reads the map state back from the stored prefs, then the floor is
		// loaded again from its prefab.
		Engine.ReloadPrefs();
		DataControl data = MakeData();
		typeof(DataControl).GetMethod("LoadMapState", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(data, null);
		map.GoToMap(0, true);
		Engine.Run(1);

		MapChestControl reloaded = Chest(map);
		Assert.NotSame(chest, reloaded);
		Assert.True(reloaded._is_opened);
		Assert.True(reloaded._opened_show.activeSelf);
		Assert.False(reloaded._closed_show.activeSelf);
		// An opened chest is solid.
		map.SetPlayerPos(new Vector2(3, 3));
		Assert.True(map.CheckWallRight());
	}
}

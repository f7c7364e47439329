/*
 * Runs the tile-based dungeon screen: it builds each floor from a map prefab or, with prefab
 * loading off, from a texture's pixel colours, sorts the floor's children into tiles, enemies,
 * chests, dream chests, buffers, NPCs and doors, and resolves each player step against those
 * collections before moving, opening something or starting a battle or event. Floor changes tear
 * down the previous floor's objects and rebuild through one of the two LoadMap coroutines, mostly
 * behind a black-mask fade. GoToMap sets _lock_opration so movement input is ignored until the
 * index-based LoadMap ends. Saved progress lives in DataControl.Instance; hufu slots, pets, on-map
 * drops and hero panels are kept here and reached through the static Instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class MapControl : MonoBehaviour
{
    /// <summary>
    /// Set from the constructor rather than Awake, so it is filled as soon as Unity creates the
    /// component; other controllers, and calls such as Instance.GetKey inside this class, reach the
    /// map through it.
    /// </summary>
    public static MapControl Instance;

    public Texture2D[] _tile_normal_town;
    public Texture2D[] _tile_block_town;

    /// <summary>
    /// When true, CheckBattle returns false before scanning enemies, so stepping onto or swapping
    /// with an enemy starts neither a battle nor the enemy's event.
    /// </summary>
    public bool _no_battle;
    /// <summary>
    /// Picks how LoadMap(int) builds a floor: true instantiates the Resources prefab
    /// Maps/Map{index+1}; false reads _maps[index] pixel by pixel and creates tiles through
    /// InitTile.
    /// </summary>
    public bool _load_from_prefab = true;
    public Texture2D[] _maps;

    /// <summary>
    /// In the index-based path its Length is used only by GoToMap to cap the floor index at Length
    /// - 1; the prefab actually loaded comes from Resources by name.
    /// </summary>
    public GameObject[] _map_prefabs;
    /// <summary>
    /// The boss, training and dream prefabs go through LoadMap(GameObject), which leaves
    /// _cur_map_index unchanged; the town prefab is instead picked by LoadMap(int) for index -100.
    /// </summary>
    public GameObject _map_boss_prefab;
    public GameObject _map_Train_prefab;
    public GameObject _map_Town_prefab;
    public GameObject _map_dream_prefab;

    /// <summary>
    /// Tile prefabs chosen by InitTile for the texture-based path; each must carry a TileControl,
    /// which InitTile configures with its cell and type.
    /// </summary>
    public GameObject _tile_normal_obj;
    public GameObject _tile_block_obj;
    public GameObject _tile_water_obj;
    public GameObject _tile_ladder_down_obj;
    public GameObject _tile_ladder_up_obj;

    /// <summary>
    /// Holds the instantiated floor root and its tiles; Utils.ClearChildren empties it on every
    /// reload, and the gate, tombstone and FinalAnimControl are placed or looked up beneath it.
    /// </summary>
    public Transform _tile_parent;
    public Transform _player;
    public Transform _player_top_mask;
    public GameObject _player_hint;

    public GameObject _map_player_draw;
    public UISpriteAnimation _player_buff;

    /// <summary>
    /// Player cell in grid coordinates; transform positions are this times 100 local units, so cell
    /// (5,5) sits at (500,500).
    /// </summary>
    private Vector2 _player_pos = Vector2.zero;
    /// <summary>
    /// Cell the player held before the last completed step, or the current cell after a wait;
    /// BattleLoss moves the player back to it.
    /// </summary>
    private Vector2 _player_last_pos = Vector2.zero;
    /// <summary>
    /// Grid cell to tile. Filled with Dictionary.Add, so two tiles with the same _pos in one floor
    /// make the load throw ArgumentException; a cell missing here counts as a wall in CheckWall.
    /// </summary>
    private Dictionary<Vector2, TileControl> _tiles = new Dictionary<Vector2, TileControl>();
    private List<MapEnemyControl> _enemys = new List<MapEnemyControl>();
    private List<MapChestControl> _chests = new List<MapChestControl>();
    private List<MapDreamChestControl> _dreamchests = new List<MapDreamChestControl>();
    private List<MapNPCControl> _npcs = new List<MapNPCControl>();
    private List<MapDoorControl> _doors = new List<MapDoorControl>();
    private List<MapBufferControl> _mapbuffers = new List<MapBufferControl>();
    /// <summary>
    /// Upper bounds for PlayerMoveRight and PlayerMoveUp. The texture path sets them to the texture
    /// size; the prefab paths raise them to the largest tile coordinate + 1 they see, starting from
    /// 10.
    /// </summary>
    private int _mapwidth = 10;
    private int _mapheight = 10;
    /// <summary>
    /// Both include hidden enemies; RefreshEnemyCount subtracts _hidden_enemy_count from each side
    /// to leave hidden ones out of the label. Example: 12 enemies with 2 hidden, after 3 visible
    /// kills the label reads 7/10.
    /// </summary>
    private int _total_enemy_count;
    private int _hidden_enemy_count;

    /// <summary>
    /// Set by LoadMap(int) only when the saved tombstone's MapIndex equals the loaded index;
    /// CheckTombStone clears it after collecting.
    /// </summary>
    private MapTombstoneControl _tombstoneControl;
    public GameObject _tombstonePrefab;

    /// <summary>
    /// Current floor: 0 and up are dungeon floors, -100 is the town. GoToMap caps it at
    /// _map_prefabs.Length - 1 and GoDown clamps it to at least 0; special maps leave it alone.
    /// </summary>
    private int _cur_map_index;
	public GameObject _black_mask; 
	public UILabel _map_desc;
	public UILabel _zhoumu;
	public BattleAwardControl _chest_award;
    public BattleAwardControl _battle_award;
    public GameObject _transport_effect;

	/// <summary>
	/// Keeps Init from running twice when it is called before or besides Start.
	/// </summary>
	private bool _inited = false;

	/// <summary>
	/// Overrides the saved start floor in Init, and only when running in the Windows or macOS
	/// editor.
	/// </summary>
	public int _debug_map_index = -1;
	/// <summary>
	/// Starts true so movement is ignored until Init; GoToMap sets it again for each floor change
	/// and LoadMap(int) clears it near its end.
	/// </summary>
	private bool _lock_opration = true;

    /// <summary>
    /// Enemy difficulty multiplier per floor index, 61 entries for floors 0 to 60. LoadMap(int)
    /// adds the zhoumu count in whole units on top: floor index 10 (1.01) at zhoumu 1 gives 2.01.
    /// </summary>
    float[] _map_difficult = new float[] {0.91f, 0.92f, 0.93f, 0.94f, 0.95f, 0.96f, 0.97f, 0.98f, 0.99f, 1.00f,
            1.01f, 1.02f, 1.03f, 1.04f, 1.05f, 1.05f, 1.05f, 1.05f, 1.05f, 1.05f, 1.06f, 1.07f, 1.08f, 1.09f,
            1.10f, 1.11f, 1.12f, 1.13f, 1.14f, 1.15f, 1.31f, 1.33f, 1.35f, 1.37f, 1.39f, 1.41f, 1.43f, 1.45f,
            1.47f, 1.49f, 1.50f, 1.52f, 1.54f, 1.56f, 1.58f, 1.60f, 1.62f, 1.64f, 1.66f, 1.68f, 1.60f, 1.62f,
            1.64f, 1.66f, 1.68f, 1.70f, 1.72f, 1.74f, 1.76f, 1.78f, 1.80f};

    /// <summary>
    /// Base enemy and chest level per floor index, also 61 entries. LoadMap(int) adds zhoumu *
    /// _levelPerZhoumu: floor index 10 is level 11, and at zhoumu 2 with _levelPerZhoumu 30 it
    /// becomes 71.
    /// </summary>
    int[] _map_level = new int[]{1, 2, 2, 3, 4, 5, 6, 7, 8, 9,
11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39,
39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 50, 51, 52, 53, 54, 55, 56, 57, 58, 60, 60};

    /// <summary>
    /// Owned pets, capped at 30 by DropPetToMap; _cur_pet_index points into this list, with -1
    /// meaning no active pet, in which case SetCurPet hands null to the pet panel.
    /// </summary>
    private List<Pet> _pets = new List<Pet>();
    private int _cur_pet_index = -1;

	/// <summary>
	/// Drop objects not taken straight into a slot or the bag stay on the floor; they are tracked
	/// here so the next LoadMap destroys them, and pickup code removes them through RemoveHuFuOnMap
	/// or RemoveItemOnMap.
	/// </summary>
	public List<GameObject> _hufu_on_map = new List<GameObject>();
	public List<GameObject> _item_on_map = new List<GameObject>();
	public GameObject _hufudrop_obj;
	public GameObject _equipmentdrop_obj;
	public GameObject _petdrop_obj;
    public GameObject _guarddrop_obj;
	public GameObject _breaddrop_obj;
	public GameObject _mohundrop_obj;
	public GameObject _expbookdrop_obj;

	public GameObject _map_kill_effect;
	public GuideControl _guide;
	public GameObject _hire_dlg;

	/// <summary>
	/// Last enemy handed to BattleControl.StartBattle by CheckBattle.
	/// </summary>
	private MapEnemyControl _battle_enemy;
    public UILabel _map_enemy_count;

    /// <summary>
    /// Hero panels, filled in sort order by RefreshMapHeroState; the first panel's parent is
    /// toggled as the whole group by ShowMapHeroState.
    /// </summary>
    public HeroStateControl[] _hero_states;
    /// <summary>
    /// Hufu slots; each slot's _locked flag and held HuFu drive AddHuFu, HasHufu, HasValidHuFuSlot
    /// and UseHuFu.
    /// </summary>
    public HuFuStateControl[] _hufu_states;
    public PetStateControl _pet_state;

    public OpenJiTanControl _open_jitan;

    public Transform _topui_all;
    public GameObject _label_show_obj;

    /// <summary>
    /// Copied from LoadMap's firstLoad argument; when false, the gold-enemy chance drops to 3% and
    /// the floor root's entry EventContent is skipped.
    /// </summary>
    public bool _firstLoadCurrentMap = true;

    public GameObject _pet_btn;
    public GameObject _zhalan;
    /// <summary>
    /// Gate of the current floor, replaced on each index-based load and kept so ShowZhaLan can
    /// reveal it later.
    /// </summary>
    private ZhaLanAppare _cur_zhalan;

	public MapControl()
	{
		Instance = this;
    }

    /// <summary>
    /// Remaining invisible steps, set to 50 by the LieBaoDiaoXiang hufu and counted down by
    /// CheckInvisible on each move.
    /// </summary>
    int _invisibleStep = 0;
    /// <summary>
    /// Slot shown by the hufu browser; ShowPreHuFu and ShowNextHuFu clamp it to 0 ..
    /// _hufu_states.Length - 1.
    /// </summary>
    int _curshowing_hufu_index = 0;

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Chooses the start floor from DataControl's saved last index, then loads either the current
    /// dream floor or that floor with firstLoad false, so the entry event is not replayed and the
    /// revisit gold chance applies.
    /// </summary>
    public void Init()
    {
		if(_inited){return;}
		_inited = true;
        _cur_map_index = DataControl.Instance._last_map_index;

		if(_debug_map_index >= 0)
		{
			if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
			{
				_cur_map_index = _debug_map_index;
			}
		}

        if (DataControl.Instance._initIsIndream)
        {
            StartCoroutine(GoToCurrentDreamMap(false));
        }
        else
        {
            // With delay 0 LoadMap(int) reaches no yield, so StartCoroutine runs the whole load
            // before returning and the floor exists by the time the next line runs.
            StartCoroutine(LoadMap(_cur_map_index, true, 0, false));
        }
		_lock_opration = false;

        // The hero panels are filled at the end of the frame, while the hufu slots' lock states
        // are refreshed at once.
        StartCoroutine(RefreshMapHeroStateAsyc());
        RefreshHuFuState();
    }

    public void ShowMapHeroState(bool isshow)
    {
        _hero_states[0].transform.parent.gameObject.SetActive(isshow);
    }

    private IEnumerator RefreshMapHeroStateAsyc()
    {
        yield return new WaitForEndOfFrame();
        RefreshMapHeroState();
    }

    /// <summary>
    /// Fills hero panels for heroes with a formation position of 0 or more, in sort order, and
    /// hides the rest. The comparator reads _heros by _char_index, so it relies on each hero's
    /// _char_index matching its place in _heros.
    /// </summary>
    public void RefreshMapHeroState()
    {
        List<int> indexs = new List<int>();
        foreach (CharBase cb in DataControl.Instance._heros)
        {
            indexs.Add(cb._char_index);
        }
        // Sorts descending on (10 - position, or 0 when unplaced) * 100, plus 10 if unlocked,
        // minus _char_index. Example: position 0, unlocked, index 2 scores 1008 and comes before
        // position 1, unlocked, index 0 at 910.
        indexs.Sort((int c1, int c2)=>{
            CharState cs_c1 = DataControl.Instance._heros[c1]._state;
            CharState cs_c2 = DataControl.Instance._heros[c2]._state;
            int in_order_1 = (cs_c1._position == -1) ? 0 : (10 - cs_c1._position);
            int in_order_2 = (cs_c2._position == -1) ? 0 : (10 - cs_c2._position);
            int order_1 = in_order_1 * 100 + (cs_c1._unlocked ? 1 : 0) * 10 - cs_c1._char_index;
            int order_2 = in_order_2 * 100 + (cs_c2._unlocked ? 1 : 0) * 10 - cs_c2._char_index;
            return order_1 > order_2 ? -1 : 1;
        });
        int order = 0;
        foreach (int index in indexs)
        {
            CharBase hero = DataControl.Instance._heros[index];
            if (hero._state._position >= 0)
            {
                // Positioned heroes beyond the panel count get no panel.
                if (order < _hero_states.Length)
                {
                    _hero_states[order].Setup(hero as HeroBase);
                    order++;
                }
            }
        }
        for (int s = order; s < _hero_states.Length; s ++)
        {
            _hero_states[s].gameObject.SetActive(false);
        }
    }
	/// <summary>
	/// Fades the mask to opaque over 0.5 s, back to clear over 0.5 s, then hides it; loads started
	/// alongside with a 0.5 s delay swap the floor while the screen is fully black.
	/// </summary>
	private IEnumerator ShowBlackMask(float delay)
	{
		yield return new WaitForSeconds(delay);
		_black_mask.SetActive(true);
		TweenColor.Begin(_black_mask, 0.5f, new Color(0,0,0,1));
		yield return new WaitForSeconds(0.5f);
		TweenColor.Begin(_black_mask, 0.5f, new Color(0,0,0,0));
		yield return new WaitForSeconds(0.5f);
		_black_mask.SetActive(false);
	}

    /// <summary>
    /// Sets a fixed label text and loads the boss prefab after 0.5 s under the mask fade; unlike
    /// GoToMap it does not set _lock_opration. GoTrainMap follows the same path with the training
    /// prefab.
    /// </summary>
    public void GoBossMap()
    {
		StartCoroutine(ShowBlackMask(0));
		_map_desc.text = "角斗场";
        StartCoroutine(LoadMap(_map_boss_prefab, 0.5f));
    }

    public void GoTrainMap()
    {
		StartCoroutine(ShowBlackMask(0));
		_map_desc.text = "训练场";
        StartCoroutine(LoadMap(_map_Train_prefab, 0.5f));
    }

    /// <summary>
    /// Returns from a special map to _cur_map_index, which special loads do not change; up_position
    /// true places the player by the up ladder or transport exit, and firstLoad false skips the
    /// entry event.
    /// </summary>
    public void GoAwayFromSpecialMap()
    {
		StartCoroutine(ShowBlackMask(0));
        StartCoroutine(LoadMap(_cur_map_index, true, 0.5f, false));
    }

    /// <summary>
    /// Descending is allowed if any one holds: the floor is already cleared (_map_clear &gt;
    /// index), a JinYaoShi hufu sits in an unlocked slot, DataControl holds a map key, no enemies
    /// remain, or the current index is 59.
    /// </summary>
    public bool CanGoDown()
    {
        bool haskey = false;
        if (DataControl.Instance._map_clear > _cur_map_index)
        {
            haskey = true;
        }
        if (HasHufu(HuFu.HuFuType.JinYaoShi))
        {
            haskey = true;
		}
		if (DataControl.Instance.HasMapKey())
		{
			haskey = true;
		}
		if (_enemys.Count == 0)
		{
			haskey = true;
		}
		if (_cur_map_index == 59)
		{
			haskey = true;
		}
        return haskey;
    }

    public void GoToMap51()
    {
        GoDown(Vector2.zero);
    }

    /// <summary>
    /// Moves one floor down, using a key only when the current floor is not yet cleared. Example:
    /// with _map_clear 3, leaving floor 3 uses a key (3 &lt; 4) while leaving floor 2 does not. The
    /// new floor loads with firstLoad true, SetMapClear is called for it, and pet exp is granted
    /// for the floor just left.
    /// </summary>
    public bool GoDown(Vector2 goto_pos)
    {
        if (!CanGoDown())
        {
            Utils.Instance.ShowTip(Localization.Get("tip_no_key"), 0);
            return false;
        }
        TouchControl.Instance.SetMoveBlock();
        if (DataControl.Instance._map_clear < _cur_map_index + 1)
        {
            DataControl.Instance.UseMapKey();
        }
        // Analytics records the old floor as finished and the new one as started.
        Umeng.GA.FinishLevel(_cur_map_index.ToString());
        _cur_map_index++;
        if (_cur_map_index < 0)
        {
            _cur_map_index = 0;
        }
        Umeng.GA.StartLevel(_cur_map_index.ToString());

        // A zero position, as GoToMap51 passes, means no walk animation; otherwise the player
        // slides to that cell in 0.3 s and faces the direction of travel.
        if (goto_pos.x != 0 || goto_pos.y != 0)
        {
            iTween.MoveTo(_player.gameObject, iTween.Hash("x", goto_pos.x * 100, "y", goto_pos.y * 100, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.linear));
            _map_player_draw.GetComponent<UITextureAnim>().Play();
            if (goto_pos.x > _player_pos.x)
            {
                _map_player_draw.transform.localScale = new Vector3(1,1,1);
            }
            else
            {
                _map_player_draw.transform.localScale = new Vector3(-1,1,1);
            }
        }
        // GoToMap caps the index and the load starts after 0.5 s, so the lines below run before
        // the new floor exists, with the capped index.
        GoToMap(_cur_map_index, true, true);
        DataControl.Instance.SetMapClear(_cur_map_index, false);
        _cur_map_index = Mathf.Max(0, _cur_map_index);
        StartCoroutine(RecoverWithHufu());
        int pet_exp = Economicystem.GetMapPetExp(_cur_map_index - 1);
        BattleAwardControl.Instance.AddPetExp(pet_exp);
        return true;
    }

    /// <summary>
    /// Applied on each descent: +20% of max HP with HuiFuYaoJi, then 0.2 s later +20% of max MP
    /// with MoFaGuoZhi, and the TanSuo pet skill value granted as exp.
    /// </summary>
    private IEnumerator RecoverWithHufu()
    {
        if (HasHufu(HuFu.HuFuType.HuiFuYaoJi))
        {
            foreach (CharBase hero in DataControl.Instance._heros)
            {
                hero.SetHp(hero._state._hp + hero._charAttribute.Hp_max() * 0.2f);
            }
            ShowPlayerBuff(Color.green);
            SoundManager.Instance.PlaySound("sound_eff_impact_heal");
            yield return new WaitForSeconds(0.2f);
        }
        if (HasHufu(HuFu.HuFuType.MoFaGuoZhi))
        {
            foreach (CharBase hero in DataControl.Instance._heros)
            {
                hero.SetMp(hero._state._mp + hero._charAttribute.Mp_max() * 0.2f);
            }
            ShowPlayerBuff(Color.blue);
            SoundManager.Instance.PlaySound("sound_eff_impact_heal");
        }
        if (GetPetSkillCurrentValue(PetSkill.SkillType.TanSuo) > 0)
        {
            StartCoroutine(BattleAwardControl.Instance.AddExpAsyc((int)GetPetSkillCurrentValue(PetSkill.SkillType.TanSuo)));
        }
        yield return null;
    }

    /// <summary>
    /// Locks input, plays the door sound and mask, caps index at _map_prefabs.Length - 1 (negative
    /// values such as -100 pass unchanged) and loads after 0.5 s so the swap happens while the mask
    /// is opaque.
    /// </summary>
    public void GoToMap(int index, bool down_or_up, bool firstLoad = false)
    {
        _lock_opration = true;
        SoundManager.Instance.PlaySound("opendoor");
        StartCoroutine(ShowBlackMask(0));
        _cur_map_index = Mathf.Min(_map_prefabs.Length - 1, index);
        StartCoroutine(LoadMap(_cur_map_index, down_or_up, 0.5f, firstLoad)); 
    }

    /// <summary>
    /// No key or range check: the index is decremented and loaded with up_position false, so the
    /// player appears one cell below the down ladder.
    /// </summary>
    public bool GoUp()
    {
        _cur_map_index--;
        GoToMap(_cur_map_index, false, false);
        return true;
    }

    /// <summary>
    /// Special-map loader: clears the current floor like LoadMap(int), instantiates the given
    /// prefab and sorts its children, but sets no difficulty, level, item states, gate, tombstone
    /// or key, and puts the player at cell (5,5).
    /// </summary>
    IEnumerator LoadMap(GameObject mapPrefab, float delay)
    {
        if (delay > 0)
        {
		    yield return new WaitForSeconds(delay);
        }
		// Unity's Destroy takes effect at the end of the frame, so the lists can be cleared right
		// after these loops.
		foreach (KeyValuePair<Vector2, TileControl> p in _tiles)
		{
			Destroy(p.Value.gameObject);
		}
		foreach (MapEnemyControl enemy in _enemys)
		{
			Destroy(enemy.gameObject);
		}
		foreach (MapChestControl chest in _chests)
		{
			Destroy(chest.gameObject);
		}      
        foreach (MapDreamChestControl chest in _dreamchests)
        {
            Destroy(chest.gameObject);
        }
        foreach (MapBufferControl buffer in _mapbuffers)
        {
            Destroy(buffer.gameObject);
        }
		foreach (MapNPCControl npc in _npcs)
        {
            if (npc != null && npc.gameObject != null)
            {
                Destroy(npc.gameObject);
            }
		}
		foreach (MapDoorControl door in _doors)
		{
			Destroy(door.gameObject);
		}      
		foreach (GameObject go in _hufu_on_map)
		{
			Destroy(go);
		}
		foreach (GameObject go in _item_on_map)
		{
			Destroy(go);
		}        
        // Also removes the previous floor root and anything else parented under _tile_parent.
        Utils.ClearChildren(_tile_parent);
        _tiles.Clear();
		_enemys.Clear();
		_chests.Clear();
        _dreamchests.Clear();
        _mapbuffers.Clear();
        _npcs.Clear();
        _doors.Clear();
		_hufu_on_map.Clear();
		_item_on_map.Clear();
        Transform newmap = Utils.Instance.QuickInstantiate(mapPrefab, _tile_parent).transform;

        // Each child is classified by the first component found, in the order buffer, enemy,
        // chest, dream chest, NPC, door, tile; LoadMap(int) checks enemy first and buffer fourth.
        for (int i = 0; i < newmap.childCount; i ++)
        {
            MapBufferControl buffer = newmap.GetChild(i).GetComponent<MapBufferControl>();
            if (buffer != null)
            {
                _mapbuffers.Add(buffer);
                continue;
            }
            MapEnemyControl enemy = newmap.GetChild(i).GetComponent<MapEnemyControl>();
			if (enemy != null)
			{                
                // Bosses with a main equipment take the saved boss level instead of the prefab's.
                if (enemy._isBoss && enemy._mainEquipment >= 0)
                {
                    enemy._ememyLevel = DataControl.Instance._bossLevel;
                }
				_enemys.Add(enemy);
				continue;                
			}
			MapChestControl chest = newmap.GetChild(i).GetComponent<MapChestControl>();
			if (chest != null)
			{
				_chests.Add(chest);
				continue;                
			}
            MapDreamChestControl dreamchest = newmap.GetChild(i).GetComponent<MapDreamChestControl>();
            if (dreamchest != null)
            {
                _dreamchests.Add(dreamchest);
                continue;
            }
			MapNPCControl npc = newmap.GetChild(i).GetComponent<MapNPCControl>();
			if (npc != null)
			{
				_npcs.Add(npc);
				continue;
			}
			MapDoorControl door = newmap.GetChild(i).GetComponent<MapDoorControl>();
			if (door != null)
			{
				_doors.Add(door);
				continue;
			}
			TileControl control = newmap.GetChild(i).GetComponent<TileControl>();
			if (control != null)
			{
				_tiles.Add(control._pos, control);
				if (_mapwidth < control._pos.x + 1)
                {
					_mapwidth = (int)control._pos.x + 1;
				}
				if(_mapheight < control._pos.y + 1)
				{
					_mapheight = (int)control._pos.y + 1;
				}
			}
		}

        // Special maps do not use ladder tiles for placement; the player starts at cell (5,5).
        _player_pos = new Vector2(5, 5);
        _player.localPosition = new Vector3(_player_pos.x * 100, _player_pos.y * 100, 0);
        _hidden_enemy_count = 0;
		// Counts every enemy on the special map; this loader leaves _hidden_enemy_count at 0, so
		// the label shows all of them.
		_total_enemy_count = _enemys.Count;
        RefreshEnemyCount();
        // Only the dream map is a dream floor; the boss arena and the training ground are not.
        if (mapPrefab == _map_dream_prefab)
            DreamControl.Instance.RefreshDreamMap(_enemys, _mapbuffers, _dreamchests);
    }

    /// <summary>
    /// Ten-floor bands: 0–9 use level_name_0 up to 60–69 with level_name_6, 70–99 return fixed
    /// literals, and any other index, including -100, returns an empty string. Example: index 23
    /// gives level_name_2.
    /// </summary>
    public static string GetMapName(int index)
    {
        string name_pre_fix = string.Empty;
        if (index >= 0 && index < 10)
        {
            name_pre_fix = Localization.Get("level_name_0");
        }
        else if (index >= 10 && index < 20)
        {
            name_pre_fix = Localization.Get("level_name_1");
        }
        else if (index >= 20 && index < 30)
        {
            name_pre_fix = Localization.Get("level_name_2");
        }
        else if (index >= 30 && index < 40)
        {
            name_pre_fix = Localization.Get("level_name_3");
        }
        else if (index >= 40 && index < 50)
        {
            name_pre_fix = Localization.Get("level_name_4");
        }
        else if (index >= 50 && index < 60)
        {
            name_pre_fix = Localization.Get("level_name_5");
        }
        else if (index >= 60 && index < 70)
        {
            name_pre_fix = Localization.Get("level_name_6");
        }
        else if (index >= 70 && index < 80)
        {
            name_pre_fix = "破碎虚空";
        }
        else if (index >= 80 && index < 90)
        {
            name_pre_fix = "地底核心";
        }
        else if (index >= 90 && index < 100)
        {
            name_pre_fix = "秘境";
        }
        return name_pre_fix;
    }

	/// <summary>
	/// Main floor loader: derives difficulty and level, records the index, waits, tears down the
	/// old floor, builds the new one from texture or prefab, assigns persistent ids and enemy
	/// rarities, places the player, gate and tombstone, then unlocks input, hands out the map key
	/// and starts the floor music.
	/// </summary>
	IEnumerator LoadMap(int index, bool up_position, float delay, bool firstLoad)
	{
        // The player sprite fades out here and back in after the delay, covering the jump to the
        // new position.
        TweenAlpha.Begin(_map_player_draw.gameObject, 0.5f, 0);
        _firstLoadCurrentMap = firstLoad;

	    float difficultyRatio = 1.0f;
	    int mapLevel = 1;     

        int zhoumu = DataControl.Instance.GetZhoumu();
        // Shows a tip when GetZhoumu returns 1 and the floor is index 0.
        if (zhoumu == 1 && index == 0)
        {
            Utils.Instance.ShowTip(Localization.Get("tip_redequip_levelup_enable"), 1);
        }
        // Indices outside 0–99, such as the town at -100, keep ratio 1.0 and level 1 before the
        // zhoumu bonus.
        if (index >= 0 && index < 100)
        {
            difficultyRatio = _map_difficult[index];
            mapLevel = _map_level[index];
        }

        // Each zhoumu adds _levelPerZhoumu levels and a whole 1.0 to the ratio; floor index 0
        // (0.91, level 1) at zhoumu 2 with _levelPerZhoumu 30 becomes ratio 2.91, level 61.
        if (zhoumu > 0)
        {
            mapLevel += zhoumu * DataControl.Instance._levelPerZhoumu;
            difficultyRatio += zhoumu;
        }

        // Saved before the delay, so the target floor is recorded while the fade is still running.
        DataControl.Instance.SetLastMapIndex(index);
		if(delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}
        TweenAlpha.Begin(_map_player_draw.gameObject, 0.5f, 1);
        if (index >= 0)
        {
            // Floor numbers on screen are 1-based: index 4 shows floor 5. The zhoumu label shows
            // zhoumu + 1 and is hidden at zhoumu 0.
            _map_desc.text = GetMapName(index) + " " + string.Format(Localization.Get("level_floor_after"), index + 1);
            if (zhoumu > 0)
            {
                _zhoumu.text = (zhoumu + 1).ToString();
                _zhoumu.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                _zhoumu.transform.parent.gameObject.SetActive(false);
            }
        }
        else if (index == -100)
        {
            _map_desc.text = "村庄";
        }
        else
        {
            // Any other negative index is treated as floor 0 from here on, so it loads Maps/Map1
            // and numbers item states from 0; the label keeps its previous text.
            index = 0;
        }
		foreach (KeyValuePair<Vector2, TileControl> p in _tiles)
		{
			Destroy(p.Value.gameObject);
		}
		foreach (MapEnemyControl enemy in _enemys)
		{
			Destroy(enemy.gameObject);
		}
		foreach (MapChestControl chest in _chests)
		{
			Destroy(chest.gameObject);
		}
        foreach (MapDreamChestControl chest in _dreamchests)
        {
            Destroy(chest.gameObject);
        }
        foreach (MapBufferControl buffer in _mapbuffers)
        {
            Destroy(buffer.gameObject);
        }
		foreach (MapNPCControl npc in _npcs)
        {
            if (npc != null && npc.gameObject != null)
            {
                Destroy(npc.gameObject);
            }
		}
		foreach (MapDoorControl door in _doors)
		{
			Destroy(door.gameObject);
		}    
		foreach (GameObject go in _hufu_on_map)
		{
			Destroy(go);
		}
		foreach (GameObject go in _item_on_map)
		{
			Destroy(go);
		}
        Utils.ClearChildren(_tile_parent);
        _tiles.Clear();
		_enemys.Clear();
		_chests.Clear();
        _dreamchests.Clear();
        _mapbuffers.Clear();
		_npcs.Clear();
		_doors.Clear();
		_hufu_on_map.Clear();
		_item_on_map.Clear();


		// Non-hidden Normal and Blue enemies from this load; one of them is preferred as the key
		// carrier.
		List<MapEnemyControl> normalEnemys = new List<MapEnemyControl>();
        if (!_load_from_prefab)
        {
            // Texture path: one tile per pixel, with the pixel's x and y as the cell.
            Texture2D map = _maps[index];
            _mapwidth = map.width;
            _mapheight = map.height;
            for (int x = 0; x < map.width; x++)
            {
                for (int y = 0; y < map.height; y++)
                {
                    Color c = map.GetPixel(x, y);
                    // Near-yellow (red and green above 0.9, blue below 0.1) is the up ladder,
                    // exact green the down ladder, black a block, blue water, anything else a
                    // normal tile. Unlike the prefab path, the player stands on the ladder cell
                    // itself.
                    if (c.r > 0.9f && c.g > 0.9f && c.b < 0.1f)
                    {
                        _tiles.Add(new Vector2(x, y), InitTile(TileType.LadderUp, new Vector2(x, y)));
                        if (up_position)
                        {
                            _player_pos.x = x;
                            _player_pos.y = y;
                            _player.localPosition = new Vector3(_player_pos.x * 100, _player_pos.y * 100, 0);
                        }
                    }
                    else if (c == Color.green)
                    {
                        _tiles.Add(new Vector2(x, y), InitTile(TileType.LadderDown, new Vector2(x, y)));
                        if (!up_position)
                        {
                            _player_pos.x = x;
                            _player_pos.y = y;
                            _player.localPosition = new Vector3(_player_pos.x * 100, _player_pos.y * 100, 0);
                        }
                    }
                    else if (c == Color.black)
                    {
                        _tiles.Add(new Vector2(x, y), InitTile(TileType.Block, new Vector2(x, y)));
                    }
                    else if (c == Color.blue)
                    {
                        _tiles.Add(new Vector2(x, y), InitTile(TileType.Water, new Vector2(x, y)));
                    }
                    else
                    {
                        _tiles.Add(new Vector2(x, y), InitTile(TileType.Normal, new Vector2(x, y)));
                    }
                }
            }
        }
        else
        {
            GameObject map_prefab = null;
            if (index < 0)
            {
                if (index == -100)
                {
                    map_prefab = _map_Town_prefab;
                }
                else
                {
                    map_prefab = (GameObject)Resources.Load("Maps/Map1");
                }
            }
            else
            {
                // Floor index n loads the Resources prefab Maps/Map{n+1}, so index 0 loads
                // Maps/Map1.
                map_prefab = (GameObject)Resources.Load("Maps/Map" + (index + 1));
            }

            Transform newmap = Utils.Instance.QuickInstantiate(map_prefab, _tile_parent).transform;
            // Counter for persistent ids: each enemy and chest, in child order, gets mapStateIndex
            // + index * 100 as a string, so the third numbered object on floor index 3 is "302".
            // Reordering a prefab's children changes which saved state belongs to which object.
            int mapStateIndex = 0;
            _hidden_enemy_count = 0;
            for (int i = 0; i < newmap.childCount; i ++)
            {
                MapEnemyControl enemy = newmap.GetChild(i).GetComponent<MapEnemyControl>();
                if (enemy != null)
                {
                    enemy._difficultyRatio = difficultyRatio;
                    enemy._ememyLevel = mapLevel;
                    if (enemy._isBoss && enemy._mainEquipment >= 0)
                    {
                        enemy._ememyLevel = DataControl.Instance._bossLevel;
                    }
                    if (enemy._isBoss)
                    {
                        enemy._bossMf = 30;
                        if (enemy._is_hidden)
                        {
                            enemy._bossMf = 45;
                        }
                        enemy._index = (mapStateIndex + index * 100).ToString();
                        mapStateIndex ++;
                        // A saved true state removes this boss from the floor before it is added
                        // to _enemys or counted.
                        if (DataControl.Instance.GetMapItemState(enemy._index))
                        {
                            Destroy(newmap.GetChild(i).gameObject);
                            continue;
                        }                        
                    }
                    else
                    {
                        enemy._index = (mapStateIndex + index * 100).ToString();
                        mapStateIndex++;
                        // Same for ordinary enemies: a saved true state removes them before the
                        // rarity roll.
                        if (DataControl.Instance.GetMapItemState(enemy._index))
                        {
                            Destroy(newmap.GetChild(i).gameObject);
                            continue;
                        }
                        // Rarity roll 0–99 against cumulative thresholds. goldChance is 4, or 20
                        // while _cur_map_index is 5 or less, and 3 on any load that is not a first
                        // load. Floor 10 on first load: 0–3 Gold, 4–7 Rare, 8–19 Blue, 20–99
                        // Normal. Floor 2 on first load: Gold covers 0–19, so Rare and Blue cannot
                        // occur.
                        int randomValue = UnityEngine.Random.Range(0, 100);
                        int goldChance = 4;
                        if (_cur_map_index <= 5)
                        {
                            goldChance = 20;
                        }

                        if (!_firstLoadCurrentMap)
                        {
                            goldChance = 3;
                        }


                        if (randomValue < goldChance)
                        {
                            // Gold enemies get x0.8 difficulty on floors up to 5 and x1.1 later.
                            enemy._type = MapEnemyControl.MapEnemyType.Gold;
                            if (_cur_map_index <= 5)
                            {
                                enemy._difficultyRatio *= 0.8f;
                            }
                            else
                            {
                                enemy._difficultyRatio *= 1.1f;
                            }
                        }
                            
                        else if (randomValue < 8)
                        {
                            // Rare: x1.2 difficulty on floors up to 5, x1.5 later, _bossMf 20, and
                            // an extra skill from RareEnemySkillManager.
                            enemy._bossMf = 20;
                            enemy._type = MapEnemyControl.MapEnemyType.Rare;
                            if (_cur_map_index <= 5)
                            {
                                enemy._difficultyRatio *= 1.2f;
                            }
                            else
                            {
                                enemy._difficultyRatio *= 1.5f;
                            }
                            enemy._additionSkill = RareEnemySkillManager.Instance.GetOneSkill();
                        }
                        else if (randomValue < 20)
                        {
                            // Blue: x1.2 difficulty and _bossMf 10.
                            enemy._bossMf = 10;
                            enemy._type = MapEnemyControl.MapEnemyType.Blue;
                            enemy._difficultyRatio *= 1.2f;
                            if (!enemy._is_hidden)
                            {
                                normalEnemys.Add(enemy);
                            }
                        }
                        else
                        {
                            if (!enemy._is_hidden)
                            {
                                normalEnemys.Add(enemy);
                            }
                            enemy._type = MapEnemyControl.MapEnemyType.Normal;
                        }
                    }
                    // Hidden enemies, boss or not, get another x1.2 and are counted so the enemy
                    // label can leave them out. Example: a hidden Rare on floor index 10 ends at
                    // 1.01 * 1.5 * 1.2 = 1.818.
                    if (enemy._is_hidden)
                    {
                        _hidden_enemy_count ++;
                        enemy._difficultyRatio *= 1.2f;
                    }
                    _enemys.Add(enemy);                    
                    continue;
                }

                MapChestControl chest = newmap.GetChild(i).GetComponent<MapChestControl>();
                if (chest != null)
                {
                    // Chests take the floor level; a saved true state shows them as opened, but
                    // they stay in _chests, so CheckOpenedChest treats their cell as a wall.
                    chest._level = mapLevel;

                    chest._index = (mapStateIndex + index * 100).ToString();
                    mapStateIndex ++;
                    if (DataControl.Instance.GetMapItemState(chest._index))
                    {
                        chest.SetState(true);
                    }
                    else
                    {
                        chest.SetState(false);
                    }
                    _chests.Add(chest);
                    continue;
                }

                MapDreamChestControl dreamchest = newmap.GetChild(i).GetComponent<MapDreamChestControl>();
                if (dreamchest != null)
                {
                    _dreamchests.Add(dreamchest);
                    continue;
                }

                MapBufferControl buffer = newmap.GetChild(i).GetComponent<MapBufferControl>();
                if (buffer != null)
                {
                    _mapbuffers.Add(buffer);
                    continue;
                }

                MapNPCControl npc = newmap.GetChild(i).GetComponent<MapNPCControl>();
                if (npc != null)
                {
                    _npcs.Add(npc);
                    continue;
                }

                MapDoorControl door = newmap.GetChild(i).GetComponent<MapDoorControl>();
                if (door != null)
                {
                    _doors.Add(door);
                    continue;
                }

                TileControl control = newmap.GetChild(i).GetComponent<TileControl>();
                if (control != null)
                {
                    _tiles.Add(control._pos, control);
                    if (_mapwidth < control._pos.x + 1)
                    {
                        _mapwidth = (int)control._pos.x + 1;
                    }
                    if (_mapheight < control._pos.y + 1)
                    {
                        _mapheight = (int)control._pos.y + 1;
                    }
                    // The entry tile decides the spawn: LadderUp or TransportOut when up_position
                    // is true, LadderDown when it is false. The player stands one cell below it;
                    // if several tiles match, the last in child order wins.
                    if ((control._type == TileType.LadderUp && up_position) || (control._type == TileType.LadderDown && !up_position) || (control._type == TileType.TransportOut && up_position))
                    {
                        _player_pos = control._pos - new Vector2(0, 1);
                        _player.localPosition = new Vector3(_player_pos.x * 100, _player_pos.y * 100, 0);
                    }
                    continue;
                }
            }

            // The gate is placed at the player's start, just under the entry tile. It appears only
            // once game progress reaches GuideOver, or later through ShowZhaLan.
            GameObject zhalan = Utils.Instance.QuickInstantiate(_zhalan, newmap);
            zhalan.transform.localPosition = new Vector3(_player_pos.x * 100, (_player_pos.y + 1) * 100 - 30, 0);
            _cur_zhalan = zhalan.GetComponentInChildren<ZhaLanAppare>();
            if (DataControl.Instance._game_progress >= GameProgress.GuideOver)
            {
                _cur_zhalan.StartAppare();
            }

            StartCoroutine(DelaySolveMapItem());

            //tombstone
            if (DataControl.Instance._tombstone != null && DataControl.Instance._tombstone.MapIndex == index)
            {
                // The tombstone is placed at its saved cell, not relative to the player.
                GameObject tombstoneObj = Utils.Instance.QuickInstantiate(_tombstonePrefab, newmap);
                _tombstoneControl = tombstoneObj.GetComponent<MapTombstoneControl>();
                _tombstoneControl._tombstone = DataControl.Instance._tombstone;
                tombstoneObj.transform.localPosition = new Vector3(DataControl.Instance._tombstone.PosX * 100, DataControl.Instance._tombstone.PosY * 100, 0);
            }

            // Town placement follows game progress: GameStart1 shrinks the player to near zero at
            // (10,5), other stages before GuideOver use (10,1), GuideOver uses (15,2), and the
            // sprite faces left.
            if (_cur_map_index == -100)
            {
                if (DataControl.Instance._game_progress == GameProgress.GameStart1)
                {
                    _player.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                    _player_pos = new Vector2(10, 5);
                }
                else if (DataControl.Instance._game_progress != GameProgress.GuideOver)
                {
                    _player_pos = new Vector2(10, 1);
                }
                else
                {
                    _player_pos = new Vector2(15, 2);
                }
                _player.localPosition = new Vector3(_player_pos.x * 100, _player_pos.y * 100, 0);

                _map_player_draw.transform.localScale = new Vector3(-1,1,1);

                _player_top_mask.localScale = new Vector3(3, 3, 3);
            }
            else
            {
                // In the GameStart1 stage a dungeon floor hides the player sprite and forces cell
                // (5,5).
                if (DataControl.Instance._game_progress == GameProgress.GameStart1)
                {
                    _map_player_draw.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                    _player_pos = new Vector2(5, 5);
                    _player.localPosition = new Vector3(_player_pos.x * 100, _player_pos.y * 100, 0);
                }
                _player_top_mask.localScale = new Vector3(1, 1, 1);
            }

            // Applies the hufu-dependent player mask scale and queues RefreshMapTrapShow for 2 s
            // later.
            OnHufuSetup();
            // The floor root's own EventContent is entered only on first loads, so reloads and
            // returns do not replay it.
            if (firstLoad)
            {
				EventContent event_content = newmap.GetComponent<EventContent>();
				if (event_content != null)
				{
                    EnterEvent(event_content, null);
				}
            }

            // A child named Widget, when present, gets a HideFarObject component added.
            Transform widget = newmap.Find("Widget");
            if (widget != null)
            {
                widget.gameObject.AddComponent<HideFarObject>();
            }
        }
		// Input is unlocked here; on the prefab path this comes after the player has been placed.
		_lock_opration = false;
        // On floor 0 the dungeon guide starts while progress is short of GuideOver.
        if (index == 0 && DataControl.Instance._game_progress != GameProgress.GuideOver)
        {
            _guide.FirstGoToDungeon();
        }


		// Counted after removed bosses and enemies were skipped, so it covers what remains on the
		// floor, hidden ones included.
		_total_enemy_count = _enemys.Count;
		// A key is handed out only when this floor is not yet cleared, no key is held and enemies
		// exist. Random.Range with ints excludes the upper bound, so each list entry can be
		// chosen. A non-hidden Normal or Blue enemy is preferred; otherwise any enemy, boss or
		// hidden one included, may get it.
		if(DataControl.Instance._map_clear < _cur_map_index + 1 && !DataControl.Instance.HasMapKey() && _enemys.Count > 0)
		{
            if (normalEnemys.Count > 0)
            {
                int keyIndex = UnityEngine.Random.Range(0, normalEnemys.Count);
                normalEnemys[keyIndex]._hasKey = true;
            }
            else
            {
                int keyIndex = UnityEngine.Random.Range(0, _enemys.Count);
                _enemys[keyIndex]._hasKey = true;
            }
		}

        RefreshEnemyCount();

        // Music changes per ten floors through integer division: index 23 plays back2, index 5
        // plays back0.
        SoundManager.Instance.PlayBackGround("back" + index / 10);
        // Transport markers are refreshed at the end of every index-based load, for both build
        // paths.
        RefreshMapTransportShow();
	}

    public void ShowZhaLan()
    {
        if (_cur_zhalan != null)
        {
            _cur_zhalan.StartAppare();
        }
    }

    /// <summary>
    /// Waits through three end-of-frame points, then clears the tile item on every cell shared with
    /// an NPC or a chest. A cell holding both an NPC and a chest has RemoveItem called twice.
    /// </summary>
    IEnumerator DelaySolveMapItem()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        foreach (KeyValuePair<Vector2, TileControl> p in _tiles)
        {
            foreach (MapNPCControl npc in _npcs)
            {
                if (p.Key.x == npc._pos.x)
                {
                    if (p.Key.y == npc._pos.y)
                    {
                        p.Value.RemoveItem();
                        break;
                    }
                }
            }
            foreach (MapChestControl chest in _chests)
            {
                if (p.Key.x == chest._pos.x)
                {
                    if (p.Key.y == chest._pos.y)
                    {
                        p.Value.RemoveItem();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Changes only the logical cell; the _player transform is not moved.
    /// </summary>
    public void SetPlayerPos(Vector2 pos)
    {
        _player_pos = pos;
    }

	/// <summary>
	/// Stops after the first match, which also keeps the foreach from continuing over a list it
	/// just modified.
	/// </summary>
	public void RemoveNPC(GameObject go)
	{
		foreach (MapNPCControl npc in _npcs)
		{
            if (go.GetComponent<MapNPCControl>() == npc)
            {
				_npcs.Remove(npc);
				Destroy(npc.gameObject);
				break;
			}
		}
	}

    /// <summary>
    /// Builds one tile for the texture path; any type not listed keeps the normal tile prefab. The
    /// tile is placed at cell * 100 and told its cell and type through SetUp.
    /// </summary>
    TileControl InitTile(TileType type, Vector2 pos)
    {
        GameObject tile_prefab = _tile_normal_obj;
        if (type == TileType.Block)
        {
            tile_prefab = _tile_block_obj;
        }
        else if (type == TileType.Normal)
        {
            tile_prefab = _tile_normal_obj;
        }
        else if (type == TileType.LadderDown)
        {
            tile_prefab = _tile_ladder_down_obj;
        }
        else if (type == TileType.LadderUp)
        {
            tile_prefab = _tile_ladder_up_obj;
        }
        else if (type == TileType.Water)
        {
            tile_prefab = _tile_water_obj;
        }

        GameObject tileObj = Utils.Instance.QuickInstantiate(tile_prefab, _tile_parent);
        tileObj.transform.localPosition = new Vector3(pos.x * 100, pos.y * 100, 0);
        TileControl ctrl = tileObj.GetComponent<TileControl>();
        ctrl.SetUp(pos, type);
        return ctrl;
    }

    void Update()
    {
    }

    /// <summary>
    /// Neighbour probes for the player's current cell: a cell counts as a wall when CheckWall says
    /// so or it holds an opened chest; unopened chests do not block here. CheckWall enters a tile's
    /// EventContent even on these queries.
    /// </summary>
    public bool CheckWallLeft()
    {        
        Vector2 pos = new Vector2(_player_pos.x - 1, _player_pos.y);
        if (CheckWall(pos, false))
        {
            return true;
        }
        if (CheckOpenedChest(pos))
        {
            return true;
        }
        return false;
    }

    public bool CheckWallRight()
    {
        Vector2 pos = new Vector2(_player_pos.x + 1, _player_pos.y);
        if (CheckWall(pos, false))
        {
            return true;
        }
        if (CheckOpenedChest(pos))
        {
            return true;
        }
        return false;
    }

    public bool CheckWallUp()
    {
        Vector2 pos = new Vector2(_player_pos.x, _player_pos.y + 1);
        if (CheckWall(pos, false))
        {
            return true;
        }        
        if (CheckOpenedChest(pos))
        {
            return true;
        }
        return false;
    }

    public bool CheckWallDown()
    {
        Vector2 pos = new Vector2(_player_pos.x, _player_pos.y - 1);
        if (CheckWall(pos, false))
        {
            return true;
        }
        if (CheckOpenedChest(pos))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true for anything outside x &gt; 0 and y &gt; 0, so row 0 and column 0 are never
    /// walkable, and for cells with no tile; (3,0) is a wall without any lookup. For an existing
    /// tile its EventContent is entered first, then CanPass(real_go) decides.
    /// </summary>
    bool CheckWall(Vector2 target_pos, bool real_go)
    {
        if (target_pos.x <= 0 || target_pos.y <= 0)
        {
            return true;
        }
		if (_tiles.ContainsKey(target_pos) && _tiles[target_pos] != null)
		{
            EventContent event_content = _tiles[target_pos].GetComponent<EventContent>();
            if (event_content != null)
            {
                EnterEvent(event_content, null);
            }
            if (_tiles[target_pos].CanPass(real_go))
            {
                return false;
            }
		}
        return true;
    }

    /// <summary>
    /// Called only by GoToTargetPos after CheckWall returned false, which requires the cell to be
    /// in _tiles; the indexer would throw KeyNotFoundException for a missing cell.
    /// </summary>
    void CheckItem(Vector2 target_pos)
    {
        if (target_pos.x <= 0 || target_pos.y <= 0)
        {
            return;
        }
        if (_tiles[target_pos] != null)
        {
            _tiles[target_pos].CheckItem();
        }
    }

    /// <summary>
    /// True only for exact opposites; NotMove pairs with nothing, so waits never count as a swap.
    /// </summary>
    bool DirConverse(MoveDir dir1, MoveDir dir2)
    {
        if ((dir1 == MoveDir.Up && dir2 == MoveDir.Down) || 
            (dir1 == MoveDir.Down && dir2 == MoveDir.Up) ||
            (dir1 == MoveDir.Left && dir2 == MoveDir.Right) ||
            (dir1 == MoveDir.Right && dir2 == MoveDir.Left))
        {
            return true;
        }
        return false;
    }

	/// <summary>
	/// Objects with _is_chest give generated equipment and gold through _chest_award, switch to
	/// opened, and run ActionAfterOpenChest; the others are passed to OpenJiTan.
	/// </summary>
	void OpenChest(MapChestControl chest)
	{
        SoundManager.Instance.PlaySound("openchest");
        if (chest._is_chest)
        {
            List<Equipment> equips = new List<Equipment>();

            // Random.Range(1, _star + 2) gives 1 to _star + 1 items, so a 2-star chest yields 1 to
            // 3. Each item's magic-find is _star * 5 + 5: 15 for 2 stars, 22.5 if the chest is
            // hidden.
            int item_count = UnityEngine.Random.Range(1, chest._star + 2);
            // Sum of Mf() over every hero in _heros, passed to the generator as is.
            float playerAveMF = 0;
            foreach (CharBase hero in DataControl.Instance._heros)
            {
                playerAveMF += hero._charAttribute.Mf();
            }
            for (int i = 0; i < item_count; i ++)
            {
                float equipMF = chest._star * 5 + 5;
                if (chest._is_hidden)
                {
                    equipMF *= 1.5f;
                }
                // Each item's level is drawn from chest level - 1 to chest level + 1.
                equips.Add(EquipmentGenerator.GetInstance().Generator(UnityEngine.Random.Range(chest._level - 1, chest._level + 2), equipMF, playerAveMF));
            }
            float gold = Economicystem.GetChestGold(chest._level);
            float petexp = Economicystem.GetChestPetExp(chest._level);
			// Gold is the chest's base amount within ±25%.
			_chest_award.ShowBattleAward(equips, 0, UnityEngine.Random.Range(gold * 0.75f, gold * 1.25f), 0, petexp, false, chest.transform, null, null, false);
            chest.Open();
            StartCoroutine(ActionAfterOpenChest(chest));
        }
        else
        {
            OpenJiTan(chest);
        }
	}

    /// <summary>
    /// After 1.5 s a chest with _has_diamond opens the free-diamond dialog; any other chest calls
    /// ReqComment.
    /// </summary>
    private IEnumerator ActionAfterOpenChest(MapChestControl chest)
    {
        yield return new WaitForSeconds(1.5f);
        if (chest._has_diamond)
        {
            DiamondStoreControl.Instance.ShowFreeDiamondDlg();
        }
        else
        {
            Utils.Instance.ReqComment();
        }
    }

    /// <summary>
    /// Dream chests carry fixed rewards. _expBook also sets the mohun count, so 3 drops 3 exp books
    /// and 3 mohun. Inside a dream, DreamControl is told and the free-diamond dialog appears with a
    /// ShowFreeDiamondPercent percent chance.
    /// </summary>
    void OpenDreamChest(MapDreamChestControl chest)
    {
        SoundManager.Instance.PlaySound("openchest");
        _chest_award.ShowBattleAward(chest._award_equips, chest._diamond, chest._gold, 0, 0, false, chest.transform, null, null, false);
        if (chest._expBook > 0)
        {
            DropExpBookToMap(chest._expBook, chest.transform);
            DropMohunToMap(chest._expBook, chest.transform);
        }
        if (chest._guard != null)
        {
            DropGuardToMap(chest._guard, chest.transform, true);
        }
        chest.Open();
        if (DreamControl.Instance.InDream())
        {
            DreamControl.Instance.OnOpenChest();
            if (UnityEngine.Random.Range(0, 100) < DataControl.Instance.ShowFreeDiamondPercent())
            {
                DiamondStoreControl.Instance.ShowFreeDiamondDlg();
            }
        }
    }

    /// <summary>
    /// An active dream chest blocks the step whether or not it is open; the first touch opens it.
    /// </summary>
    bool CheckDreamChest(Vector2 player_target_pos)
    {
        foreach (MapDreamChestControl chest in _dreamchests)
        {
            if (chest._pos == player_target_pos && chest.gameObject.activeSelf)
            {
                if (!chest._is_opened)
                {
                    OpenDreamChest(chest);
                }
                return true;
            }
        }
        return false;
    }

    bool CheckOpenedChest(Vector2 player_target_pos)
    {
        foreach (MapChestControl chest in _chests)
        {
            if (chest._pos == player_target_pos && chest._is_opened)
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Normal mode: any chest on the cell blocks the step, and an unopened one is opened. onlycheck
	/// mode, used for hints, returns true only for an unopened chest and opens nothing.
	/// </summary>
	bool CheckChest(Vector2 player_target_pos, bool onlycheck = false)
	{
		foreach (MapChestControl chest in _chests)
		{
			if (chest._pos == player_target_pos)
			{
				if(!onlycheck)
				{
					if (!chest._is_opened)
					{
						OpenChest(chest);
					}
					return true;
				}
				else
				{
					if(chest._is_opened)
					{
						return false;
					}
					else
					{
						return true;
					}
				}
			}
		}
        return false;
	}

    /// <summary>
    /// An active buffer on the target cell shows its info and blocks the step.
    /// </summary>
    bool CheckMapBuff(Vector2 player_target_pos)
    {
        foreach (MapBufferControl buffer in _mapbuffers)
        {
            if (buffer._pos == player_target_pos && buffer.gameObject.activeSelf)
            {
                MapBuffInfoControl.Instance.ShowMapBuff(buffer._mapBuffer);
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Used for hints only: true when a key-carrying enemy stands on the cell.
	/// </summary>
	bool CheckEnemy(Vector2 player_target_pos)
	{
        foreach (MapEnemyControl enemy in _enemys)
		{
            if (enemy != null && enemy._pos == player_target_pos && enemy._hasKey)
			{
				return true;
			}
		}
        return false;
	}

	/// <summary>
	/// Only NPCs active in the hierarchy count. Without onlycheck it enters the NPC's EventContent
	/// and invokes, by name, the method in _invoke_func on this component. The return value is the
	/// NPC's _block, so a non-blocking NPC lets the step continue and gets no hint.
	/// </summary>
	bool CheckNPC(Vector2 player_target_pos, bool onlycheck = false)
	{
		foreach (MapNPCControl npc in _npcs)
		{
            if (npc != null && npc.gameObject.activeInHierarchy)
            {
                if (npc._pos == player_target_pos)
                {
                    if (!onlycheck)
                    {
                        EventContent event_content = npc.GetComponent<EventContent>();
                        if (event_content != null)
                        {
                            EnterEvent(event_content, null);
                        }
                        if (npc._invoke_func != string.Empty)
                        {
                            Invoke(npc._invoke_func, 0);
                        }
                    }
                    return npc._block;
                }
            }
		}
		return false;

	}

    /// <summary>
    /// Bounces the hint to full scale over 0.5 s; LateHidePlayerHint shrinks it again after 1 s.
    /// </summary>
    public void ShowPlayerHint()
    {
        iTween.ScaleTo(_player_hint, iTween.Hash("x", 1, "y", 1, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
        StartCoroutine(LateHidePlayerHint());
    }

    /// <summary>
    /// Priority for one neighbour: a tile with an EventContent, a blocking NPC, an unopened chest,
    /// then a key-carrying enemy.
    /// </summary>
    bool CheckHint(Vector2 to_check)
    {
        
		if(_tiles.ContainsKey(to_check) && _tiles[to_check] != null)
		{
            EventContent event_content = _tiles[to_check].GetComponent<EventContent>();
            if (event_content != null)
            {
                ShowPlayerHint();
                return true;
            }
        }
        if (CheckNPC(to_check, true))
        {
            ShowPlayerHint();
            return true;
        }
        if (CheckChest(to_check, true))
        {
            ShowPlayerHint();
            return true;
        }
        if (CheckEnemy(to_check))
        {
            ShowPlayerHint();
            return true;
        }
        return false;
    }
	/// <summary>
	/// Checks left, right, down, up and stops at the first hit, so one step shows at most one hint.
	/// </summary>
	void CheckAround(Vector2 player_target_pos)
	{
        if (CheckHint(new Vector2(player_target_pos.x - 1, player_target_pos.y)))
        {
            return;
        }
        if (CheckHint(new Vector2(player_target_pos.x + 1, player_target_pos.y)))
        {
            return;
        }
        if (CheckHint(new Vector2(player_target_pos.x, player_target_pos.y - 1)))
        {
            return;
        }
        if (CheckHint(new Vector2(player_target_pos.x, player_target_pos.y + 1)))
        {
            return;
        }
    }

    IEnumerator LateHidePlayerHint()
    {
        SoundManager.Instance.PlaySound("hint");
        yield return new WaitForSeconds(1);
        _player_hint.transform.localScale = new Vector3(0.001f, 0.001f, 1);
    }

    void OpenTombStone(MapTombstoneControl tombstone_control)
    {
        _battle_award.ShowBattleAward(tombstone_control._tombstone.Equips, 0, tombstone_control._tombstone.Gold, tombstone_control._tombstone.Exp, 10, true, tombstone_control.transform, null, null, false);
    }

    /// <summary>
    /// Collected by walking onto its saved cell: rewards are shown, the object is destroyed after
    /// 0.5 s, the save entry deleted and the reference cleared. It does not block the step.
    /// </summary>
    bool CheckTombStone(Vector2 player_target_pos)
    {
        if (_tombstoneControl != null && _tombstoneControl.gameObject.activeInHierarchy && _tombstoneControl._tombstone.PosX == player_target_pos.x && _tombstoneControl._tombstone.PosY == player_target_pos.y)
        {
            OpenTombStone(_tombstoneControl);
            Destroy(_tombstoneControl.gameObject, 0.5f);
            _tombstoneControl = null;
            DataControl.Instance.DeleteTombstone();
            return true;
        }
        return false;
    }

    /// <summary>
    /// A Colorless door does not block; any other door on the cell opens and blocks this step.
    /// </summary>
    bool CheckDoor(Vector2 player_target_pos)
    {
        foreach (MapDoorControl door in _doors)
        {
            if (door._pos == player_target_pos)
            {
                if (door._type == MapDoorControl.DoorType.Colorless)
                {
                    return false;
                }
                door.Open();
                return true;
            }
        }
        return false;
    }

    void EnterEvent(EventContent content, MapEnemyControl enemy)
    {
        EventControl.Instance.ShowEvent(content, enemy);
    }

    /// <summary>
    /// A battle starts when an active enemy is on the target cell, or when player and enemy swap:
    /// the enemy moved opposite to the player, from the target cell onto the player's cell.
    /// Example: player at (3,4) moving Right to (4,4), enemy moved Left from (4,4) to (3,4). An
    /// enemy with EventContent opens its event instead. Only the first match is handled.
    /// </summary>
    bool CheckBattle(MoveDir player_dir, Vector2 player_last_pos, Vector2 player_target_pos)
    {
        if (_no_battle)
        {
            return false;
        }
        foreach (MapEnemyControl enemy in _enemys)
        {
            if (enemy.gameObject.activeSelf)
            {
                if ((DirConverse(player_dir, enemy._last_move_dir) && player_last_pos == enemy._pos && enemy._last_pos == player_target_pos)
                    || enemy._pos == player_target_pos)
                {
                    if (enemy.GetComponent<EventContent>() != null)
                    {
                        EnterEvent(enemy.GetComponent<EventContent>(), enemy);
                    }
                    else
                    {
                        _battle_enemy = enemy;
                        BattleControl.Instance.StartBattle(_battle_enemy);
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the enemy from _enemys before informing DreamControl, so the list it receives no
    /// longer holds it. Outside a dream the last kill calls GetKey on ladder-down tiles, and an
    /// enemy tagged AllFinalBoss also triggers OnGameClear.
    /// </summary>
    public void DestroyEnemy(MapEnemyControl enemy, bool withDelay = true)
    {
        if (enemy == null)
        {
            return;
        }

        if (_enemys.Contains(enemy))
        {
            _enemys.Remove(enemy);
        }

        if (DreamControl.Instance.InDream())
        {
            DreamControl.Instance.OnKillEnemy(enemy, _enemys);
        }

        // withDelay plays the kill effect, fade and shrink; otherwise the object is just
        // deactivated.
        if (withDelay)
        {
            StartCoroutine(KillEnemyAsyc(enemy));
        }
        else
        {
            enemy.gameObject.SetActive(false);
        }
        if (enemy._is_hidden)
        {
            _hidden_enemy_count --;
        }
        RefreshEnemyCount();
        DataControl.Instance.AddKillEnemyCount(1);
        if (enemy.gameObject.tag == "AllFinalBoss")
        {
            Umeng.GA.FinishLevel(_cur_map_index.ToString());
            OnGameClear();
        }
        if (!DreamControl.Instance.InDream() && _enemys.Count <= 0)
        {
            Instance.GetKey();
        }
    }

    /// <summary>
    /// Advances zhoumu, sets progress to GuideOver, uses a map key, resets the last and cleared
    /// floor to 0 and clears saved map states.
    /// </summary>
    private void OnGameClear()
    {
        int zhoumu = DataControl.Instance.GetZhoumu();
        zhoumu ++;
        Umeng.Analytics.Event("clear_zhoumu", zhoumu.ToString());
        DataControl.Instance.SaveZhoumu(zhoumu);
        DataControl.Instance.SaveGameProgress(GameProgress.GuideOver);
        DataControl.Instance.UseMapKey();
        DataControl.Instance.SetLastMapIndex(0);
        DataControl.Instance.SetMapClear(0, true);
        DataControl.Instance.ClearMapState(true);
    }

    /// <summary>
    /// Shrinks the enemy to near zero instead of destroying it; the object stays under the floor
    /// root until the next load clears it.
    /// </summary>
    private IEnumerator KillEnemyAsyc(MapEnemyControl enemy)
    {
        Utils.Instance.QuickInstantiate(_map_kill_effect, enemy.transform);
        yield return new WaitForSeconds(0.3f);
        TweenAlpha.Begin(enemy.gameObject, 0.3f, 0);
        yield return new WaitForSeconds(0.3f);
        enemy.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
    }

    /// <summary>
    /// Every block check runs, with no early exit, so a tile event from CheckWall and a chest, NPC
    /// or door action can all fire for one target. If nothing blocks, enemies take their turn
    /// before the battle check, so swaps are judged on their new positions; invisibility skips the
    /// battle check.
    /// </summary>
    void GoToTargetPos(Vector2 target_pos, MoveDir dir)
    {
        bool need_abort = false;
		if(CheckWall(target_pos, true))
		{
            need_abort = true;
        }
        if (CheckDreamChest(target_pos))
        {
            need_abort = true;
        }
        if (CheckChest(target_pos))
		{
			need_abort = true;
		}
        if (CheckMapBuff(target_pos))
        {
            need_abort = true;
        }
		if(CheckNPC(target_pos))
		{
			need_abort = true;
		}
        if (CheckDoor(target_pos))
        {
            need_abort = true;
        }
		if (!need_abort)
		{
			GoTurn();
            if (CheckInvisible() || !CheckBattle(dir, _player_pos, target_pos))
			{
                // Commits the move: tombstone pickup, last cell recorded for BattleLoss, 0.3 s
                // tween, tile item, then neighbour hints.
                CheckTombStone(target_pos);
                _player_last_pos = _player_pos;
                _player_pos = target_pos;
				iTween.MoveTo(_player.gameObject, iTween.Hash("x", _player_pos.x * 100, "y", _player_pos.y * 100, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.linear));
                CheckItem(_player_pos);
				CheckAround(target_pos);
			}
			else
			{
				// A battle or event started, so the player stays on the current cell.
				TouchControl.Instance.SetMoveBlock();

			}
		}
		else
		{
			TouchControl.Instance.SetMoveBlock();
		}
	}

    /// <summary>
    /// Counts down per move. From 50, moves 1 to 49 return true and skip the battle check; move 50
    /// reaches 0, fades the sprite back in and returns false, so that move can start a battle.
    /// PlayerMoveWait does not call this, so waiting while invisible can still start a battle.
    /// </summary>
    private bool CheckInvisible()
    {
        if (_invisibleStep > 0)
        {
            _invisibleStep --;
            if (_invisibleStep == 0)
            {
                TweenAlpha.Begin(_map_player_draw.gameObject, 0.15f, 1.0f);
                return false;
            }
            else
            {
                return true;
            }
        }
        return false;
    }

	/// <summary>
	/// Ignored while locked or at x 0 or less; faces left before moving. Left and right moves flip
	/// the sprite, up and down keep its facing.
	/// </summary>
	public void PlayerMoveLeft()
	{
		if (_lock_opration)
		{
			return;
		}
        if(_player_pos.x <= 0)
        {
            return;
        }		
		_map_player_draw.transform.localScale = new Vector3(-1, 1, 1);
        Vector2 target_pos = new Vector2(_player_pos.x - 1, _player_pos.y);
        GoToTargetPos(target_pos, MoveDir.Left);
        _map_player_draw.GetComponent<UITextureAnim>().Play();
	}

	public void PlayerMoveRight()
	{
		if (_lock_opration)
		{
			return;
		}
        if (_player_pos.x >= _mapwidth)
        {
            return;
        }		
		_map_player_draw.transform.localScale = new Vector3(1, 1, 1);
        Vector2 target_pos = new Vector2(_player_pos.x + 1, _player_pos.y);
        GoToTargetPos(target_pos, MoveDir.Right);
        _map_player_draw.GetComponent<UITextureAnim>().Play();
    }

	public void PlayerMoveUp()
	{
		if (_lock_opration)
		{
			return;
		}
        if (_player_pos.y >= _mapheight)
        {
            return;
        }
        Vector2 target_pos = new Vector2(_player_pos.x, _player_pos.y + 1);
        GoToTargetPos(target_pos, MoveDir.Up);
        _map_player_draw.GetComponent<UITextureAnim>().Play();
    }

	public void PlayerMoveDown()
	{
		if (_lock_opration)
		{
			return;
		}
        if (_player_pos.y <= 0)
        {
            return;
        }
        Vector2 target_pos = new Vector2(_player_pos.x, _player_pos.y - 1);
        GoToTargetPos(target_pos, MoveDir.Down);
        _map_player_draw.GetComponent<UITextureAnim>().Play();
    }

    /// <summary>
    /// Enemies move and a battle starts if one steps onto the player's cell; with NotMove no swap
    /// can match. _player_last_pos becomes the current cell, so a battle lost here leaves the
    /// player in place.
    /// </summary>
    public void PlayerMoveWait()
    {
		if (_lock_opration)
		{
			return;
		}
        _player_last_pos = _player_pos;
        GoTurn();
        CheckBattle(MoveDir.NotMove, _player_last_pos, _player_last_pos);
    }

	void GoTurn()
	{
		foreach(MapEnemyControl enemy in _enemys)
		{
			enemy.GoTurn();
		}
	}

    public Vector2 GetPlayerPos()
    {
        return _player_pos;
    }

    /// <summary>
    /// indexobj must be a string holding an integer; int.Parse throws otherwise.
    /// </summary>
    IEnumerator AddHero(object indexobj)
    {
        int index = int.Parse((string)indexobj);
        DataControl.Instance.UnlockHero(index);
        yield break;
    }

    /// <summary>
    /// Drops a TiShenMuBei hufu at the player and equips it when a slot is free.
    /// </summary>
    public IEnumerator MuShiHuFu()
    {
        DropHuFuToMap(HuFu.SetupHuFuByType(HuFu.HuFuType.TiShenMuBei), true, _player);

        yield break;
    }

#region tile_special_effects
    /// <summary>
    /// Index -100 passes GoToMap's cap and loads the town prefab.
    /// </summary>
    public void OnClickHome()
    {
        GoToMap(-100, true, false);
    }

    public void OpenShop()
    {
        ShopControl.Instance.OnTouchShop();
    }

    public void RefreshNPCState()
    {
        foreach (MapNPCControl npc in _npcs)
        {
            npc.RefreshState();
        }
    }

    /// <summary>
    /// Each hire method opens HireControl with its own fixed argument.
    /// </summary>
    public void HireDunQiShi()
    {
        HireControl.Instance.Show(3);
    }

    public void HireDaoZei()
    {
        HireControl.Instance.Show(5);
    }

    public void HireMiFaShi()
    {
        HireControl.Instance.Show(7);
    }

    public void OpenTransport()
    {
        TransportControl.Instance.OnTouchTransport();
    }

    public int GetCurMapIndex()
    {
        return _cur_map_index;
    }

    /// <summary>
    /// Refills through FullBottle and flashes the yellow buff.
    /// </summary>
    public void MeetCunZhang()
    {
        DataControl.Instance.FullBottle();
        ShowPlayerBuff(Color.yellow);
    }

    /// <summary>
    /// Restores 5% of each hero's HPMax, 10% with ShengMingLvYe, scaled up by the ZiYang pet skill
    /// as a percent bonus. Example: 10% with ZiYang 50 gives 10 * 150 / 100 = 15%, and the label
    /// reads 15%. Every hero in _heros is healed, placed or not.
    /// </summary>
    public void OnGetMapHp()
    {
        float percent = 0.05f;
        if (HasHufu(HuFu.HuFuType.ShengMingLvYe))
        {
            percent = 0.1f;
        }
        if (GetPetSkillCurrentValue(PetSkill.SkillType.ZiYang) > 0)
        {
            percent = percent * (100 + GetPetSkillCurrentValue(PetSkill.SkillType.ZiYang)) / 100;
        }
        foreach (CharBase hero in DataControl.Instance._heros)
        {
            hero.SetHp(hero._state._hp + hero.HPMax() * percent);
        }
        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
        ShowPlayerBuff(Color.green);
        int pet_exp = Economicystem.GetPotionPetExp();
        BattleAwardControl.Instance.AddPetExp(pet_exp);
        RefreshMapHeroState();
        GameObject labelObj = Utils.Instance.QuickInstantiate(_label_show_obj, _topui_all);
        UILabel label = labelObj.GetComponentInChildren<UILabel>();
        label.text = Localization.Get("ui_restore_hp") + (percent * 100).ToString("0") + "%";
        label.color = Color.green;
        iTween.MoveTo(labelObj, iTween.Hash("y", labelObj.transform.localPosition.y + 50, "islocal", true, "time", 1));
        Destroy(labelObj, 1);
    }

    /// <summary>
    /// Same formula as OnGetMapHp applied to mana, including the ShengMingLvYe check and the ZiYang
    /// bonus.
    /// </summary>
    public void OnGetMapMp()
    {
        float percent = 0.05f;
        if (HasHufu(HuFu.HuFuType.ShengMingLvYe))
        {
            percent = 0.1f;
        }
        if (GetPetSkillCurrentValue(PetSkill.SkillType.ZiYang) > 0)
        {
            percent = percent * (100 + GetPetSkillCurrentValue(PetSkill.SkillType.ZiYang)) / 100;
        }
        foreach (CharBase hero in DataControl.Instance._heros)
        {
            hero.SetMp(hero._state._mp + hero.MPMax() * percent);
        }
        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
        ShowPlayerBuff(Color.white);
        int pet_exp = Economicystem.GetPotionPetExp();
        BattleAwardControl.Instance.AddPetExp(pet_exp);
        RefreshMapHeroState();
        GameObject labelObj = Utils.Instance.QuickInstantiate(_label_show_obj, _topui_all);
        UILabel label = labelObj.GetComponentInChildren<UILabel>();
        label.text = Localization.Get("ui_restore_mp") + (percent * 100).ToString("0") + "%";
        label.color = new Color(0, 0.5f, 1);
        iTween.MoveTo(labelObj, iTween.Hash("y", labelObj.transform.localPosition.y + 50, "islocal", true, "time", 1));
        Destroy(labelObj, 1);
    }

    /// <summary>
    /// TiaoYue's value acts as a dodge percent: with 30, rolls 0–29 of 0–99 avoid the trap.
    /// Otherwise placed heroes lose 5% of max HP; big1 also takes 5% MP and big2 takes 10% of both.
    /// </summary>
    public void OnMeetTrap()
    {
        SoundManager.Instance.PlaySound("trap");
        if (GetPetSkillCurrentValue(PetSkill.SkillType.TiaoYue) > 0 && UnityEngine.Random.Range(0, 100) < GetPetSkillCurrentValue(PetSkill.SkillType.TiaoYue))
        {
            return;
        }
        CutAllHeroHPMP(0.05f, 0);
    }

    public void OnMeetTrap_big1()
    {
        SoundManager.Instance.PlaySound("trap");
        if (GetPetSkillCurrentValue(PetSkill.SkillType.TiaoYue) > 0 && UnityEngine.Random.Range(0, 100) < GetPetSkillCurrentValue(PetSkill.SkillType.TiaoYue))
        {
            return;
        }
        CutAllHeroHPMP(0.05f, 0.05f);
    }

    public void OnMeetTrap_big2()
    {
        SoundManager.Instance.PlaySound("trap");
        if (GetPetSkillCurrentValue(PetSkill.SkillType.TiaoYue) > 0 && UnityEngine.Random.Range(0, 100) < GetPetSkillCurrentValue(PetSkill.SkillType.TiaoYue))
        {
            return;
        }
        CutAllHeroHPMP(0.1f, 0.1f);
    }

    /// <summary>
    /// Hits only unlocked, placed, living heroes and leaves at least 1. Example: max HP 500, 5% is
    /// 25; with 20 HP left the hero ends at 1, not -5. The label shows whole percents.
    /// </summary>
    private void CutAllHeroHPMP(float hp_percent, float mp_percent)
    {
        foreach (CharBase hero in DataControl.Instance._heros)
        {
            if (hero._state._unlocked == true && hero._state._position >= 0 && !hero.IsDead())
            {
                float value = hero._charAttribute.Hp_max() * hp_percent;
                float new_value = Mathf.Max(1, hero._state._hp - value);
                hero.SetHp(new_value);
                if (mp_percent > 0)
                {
                    float value_mp = hero._charAttribute.Mp_max() * mp_percent;
                    float new_value_mp = Mathf.Max(1, hero._state._mp - value_mp);
                    hero.SetMp(new_value_mp);
                }
            }
        }
        RefreshMapHeroState();
        GameObject labelObj = Utils.Instance.QuickInstantiate(_label_show_obj, _topui_all);
        UILabel label = labelObj.GetComponentInChildren<UILabel>();
        label.text = Localization.Get("ui_lost_hp") + (int)(hp_percent * 100) + "%";
        if (mp_percent > 0)
        {
            label.text = Localization.Get("ui_lost_hp") + (int)(hp_percent * 100) + "%" + Localization.Get("ui_lost_mp_add") + (int)(mp_percent * 100) + "%";
        }
        label.color = Color.red;
        iTween.MoveTo(labelObj, iTween.Hash("y", labelObj.transform.localPosition.y + 50, "islocal", true, "time", 1));
        Destroy(labelObj, 1);
    }

    /// <summary>
    /// Tints the buff sprite and restarts its animation.
    /// </summary>
    public void ShowPlayerBuff(Color color)
    {
        _player_buff.GetComponent<UISprite>().color = color;
        _player_buff.ResetToBeginning();
    }

    public void MeetZhangLao()
    {
        ZhanglaoControl.Instance.Show();
    }
#endregion

    /// <summary>
    /// A step that starts a battle updates neither position field, so this returns the player to
    /// the cell held before the last completed step.
    /// </summary>
    public void BattleLoss()
    {
        _player_pos = _player_last_pos;
        iTween.MoveTo(_player.gameObject, iTween.Hash("x", _player_pos.x * 100, "y", _player_pos.y * 100, "islocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeOutSine));
    }

    /// <summary>
    /// Negative indices such as the town hide the counter.
    /// </summary>
    private void RefreshEnemyCount()
    {
        if (_cur_map_index >= 0)
        {
            _map_enemy_count.transform.parent.gameObject.SetActive(true);
            _map_enemy_count.text = (_enemys.Count - _hidden_enemy_count) + "/" + (_total_enemy_count - _hidden_enemy_count );
        }
        else
        {
            _map_enemy_count.transform.parent.gameObject.SetActive(false);
        }
    }

    public void OpenStore()
    {
        ShopControl.Instance.OnTouchShop();
    }

    /// <summary>
    /// Refills through FullBottle and calls Reset(true) on every hero.
    /// </summary>
    public void MeetRecoverLight()
    {
        SoundManager.Instance.PlaySound("map_recover");
        DataControl.Instance.FullBottle();
        foreach (CharBase hero in DataControl.Instance._heros)
        {
            hero.Reset(true);
        }
        ShowPlayerBuff(Color.white);
        Utils.Instance.ShowTip(Localization.Get("tip_heal"), 1);
    }

#region pet
    public List<Pet> GetPetList()
    {
        return _pets;
    }

    public int GetCurPetIndex()
    {
        return _cur_pet_index;
    }

    /// <summary>
    /// Takes the caller's list as is and shows the pet button only when it is non-empty.
    /// </summary>
    public void SetPet(List<Pet> pets)
    {
        _pets = pets;
        _pet_btn.SetActive(_pets.Count > 0);
    }

    /// <summary>
    /// -1 clears the pet panel; any other value must be a valid index into _pets. Saving happens
    /// only when need_save is true.
    /// </summary>
    public void SetCurPet(int index, bool need_save = false)
    {
        _cur_pet_index = index;
        if (_cur_pet_index == -1)
        {
            StartCoroutine(_pet_state.Setup(null)); 
        }
        else
        {
            StartCoroutine(_pet_state.Setup(_pets[_cur_pet_index]));
        }

        if (need_save)
        {
            DataControl.Instance.SavePet(_pets, _cur_pet_index);
        }
    }

    /// <summary>
    /// Indices at or past the end are ignored; the change is saved with the current active index.
    /// </summary>
    public void ReplacePet(int index, Pet newpet)
    {
        if (index >= _pets.Count)
        {
            return;
        }
        _pets[index] = newpet;
        DataControl.Instance.SavePet(_pets, _cur_pet_index);
    }

    public void RefreshPetState()
    {
        SetCurPet(_cur_pet_index, true);
    }

    /// <summary>
    /// Reward sizes are computed before removal with integer maths. Example: star 3, level 25 gives
    /// 75 / 10 = 7, so 8 or 9 items (the Range upper bound is excluded) and 3 * (1 + 2) = 9 bread.
    /// Releasing a pet of 4 stars or more also drops a newly generated pet.
    /// </summary>
    public void DropPet(int index, bool has_reward)
    {
        if (index < 0 || index >= _pets.Count)
        {
            return;
        }
        Pet pet = _pets[index];

        //free pet reward
        int item_min = 1 + pet.Star * pet.Level / 10;
        int item_max = 3 + pet.Star * pet.Level / 10;
        int pet_star = pet.Star;
        int bread_count = pet_star * (1 + pet.Level / 10);
        if (has_reward)
        {
            Utils.Instance.ShowTip(Localization.Get("pet_free_before") + _pets[index]._descname + " " + Localization.Get("tip_release_pet"), 0);
        }

        _pets.RemoveAt(index);
        // If the released pet was active, the first remaining pet becomes active, or -1 when none
        // are left; a pet before the active one shifts it down. Then the index is clamped to the
        // shortened list.
        if (index == _cur_pet_index)
        {
            if (_pets.Count > 0)
            {
                _cur_pet_index = 0;
            }
            else
            {
                _cur_pet_index = -1;
            }
        }
        else if (index < _cur_pet_index)
        {
            _cur_pet_index--;
        }
        if (_cur_pet_index > _pets.Count - 1)
        {
            _cur_pet_index = _pets.Count - 1;
        }
        SetCurPet(_cur_pet_index, true);

        if (has_reward)
        {
            DropItemToMap(ConsumeItemGenerator.GetInstance().Generator(UnityEngine.Random.Range(item_min, item_max), true), _player);
            DropBreadToMap(bread_count, _player);
            if (pet_star >= 4)
            {
                DropPetToMap(Pet.GeneratePet(3), null, true);
            }
        }
    }

    /// <summary>
    /// Returns 0 when no pet is active, so callers treat no pet like a zero skill value.
    /// </summary>
    public float GetPetSkillCurrentValue(PetSkill.SkillType skillType)
    {
        if (_pet_state.GetPet() != null)
        {
            return _pet_state.GetPet().GetSkillCurrentValue(skillType);
        }
        return 0;
    }

    /// <summary>
    /// With pos 0 or more that slot is set directly, without checking its lock or content and
    /// without saving. With a negative pos the first unlocked empty slot is used, saved after 0.2
    /// s, and the state-change hook runs; false means no slot was free.
    /// </summary>
    public bool AddHuFu(HuFu hufu, float delay, int pos)
    {
        if (pos >= 0)
        {
            StartCoroutine(_hufu_states[pos].Setup(hufu, delay));
            return true;
        }
        foreach (HuFuStateControl state in _hufu_states)
        {
            if (!state._locked && state.GetHuFu() == null)
            {
                StartCoroutine(state.Setup(hufu, delay));
                DataControl.Instance.SaveHuFu(0.2f);
                OnHuFuStateChanged(hufu);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// ZhenShiZhiTong refreshes trap markers and JinYaoShi transport markers, each 5 s later.
    /// </summary>
    private void OnHuFuStateChanged(HuFu hufu)
    {
        if (hufu._type == HuFu.HuFuType.ZhenShiZhiTong)
        {
            Invoke("RefreshMapTrapShow", 5);
        }
        else if (hufu._type == HuFu.HuFuType.JinYaoShi)
        {
            Invoke("RefreshMapTransportShow", 5);
        }
    }

    /// <summary>
    /// Equips first when asked. The drop object appears 50 units above the source with a random ±80
    /// horizontal offset, fades in and bounces down 60 units in 0.5 s; the other Drop methods use
    /// the same animation. If not equipped, it stays on the floor and is tracked in _hufu_on_map.
    /// </summary>
    public void DropHuFuToMap(HuFu hufu, bool is_auto_equip, Transform source)
    {
        if (source == null)
        {
            source = _player;
        }
        if (is_auto_equip && hufu != null)
        {
            is_auto_equip = MapControl.Instance.AddHuFu(hufu, 3, -1);
        }
        GameObject item_obj = Utils.Instance.QuickInstantiate(_hufudrop_obj, source.parent);
        item_obj.transform.localPosition = source.localPosition + new Vector3(UnityEngine.Random.Range(-80f, 80f), 50, 0);
        TweenAlpha.Begin(item_obj, 0.5f, 1);
        iTween.MoveTo(item_obj, iTween.Hash("y", item_obj.transform.localPosition.y - 60, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
        item_obj.GetComponent<ItemDropControl>().Setup(hufu, is_auto_equip);
        if (!is_auto_equip)
        {
            _hufu_on_map.Add(item_obj);
        }
        OnHuFuStateChanged(hufu);
    }

    /// <summary>
    /// Guards are added up to 50; past that a tip shows and the drop still appears, marked as not
    /// taken. This drop is not tracked for cleanup.
    /// </summary>
    public bool DropGuardToMap(GuardianSpirit guard, Transform source, bool generate_dropitem = true)
    {
        bool is_equiped = false;
        if (GuardianSpiritManager.Instance._guards.Count < 50)
        {
            GuardianSpiritManager.Instance.AddGuard(guard);
            is_equiped = true;
        }
        else
        {
            Utils.Instance.ShowTip(Localization.Get("tip_max_guard"), 0);
        }
        if (generate_dropitem)
        {
            if (source == null)
            {
                source = _player;
            }
            GameObject item_obj = Utils.Instance.QuickInstantiate(_guarddrop_obj, source.parent);
            item_obj.transform.localPosition = source.localPosition + new Vector3(UnityEngine.Random.Range(-80f, 80f), 50, 0);
            TweenAlpha.Begin(item_obj, 0.5f, 1);
            iTween.MoveTo(item_obj, iTween.Hash("y", item_obj.transform.localPosition.y - 60, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
            item_obj.GetComponent<ItemDropControl>().Setup(guard, is_equiped);
        }
        return is_equiped;
    }

    /// <summary>
    /// Pets are added up to 30. When no pet is active index 0 is made active; the list is non-empty
    /// on both branches, so index 0 exists. The list is saved whether or not the pet was added.
    /// </summary>
    public bool DropPetToMap(Pet pet, Transform source, bool generate_dropitem = true)
    {
        bool is_equiped = false;
        if (_pets.Count < 30)
        {
            _pets.Add(pet);
            is_equiped = true;
        }
        else
        {
            Utils.Instance.ShowTip(Localization.Get("tip_max_pet"), 0);
        }
        if (_cur_pet_index < 0)
        {
            SetCurPet(0);
        }
        DataControl.Instance.SavePet(_pets, _cur_pet_index);
        if (generate_dropitem)
        {
            if (source == null)
            {
                source = _player;
            }
            GameObject item_obj = Utils.Instance.QuickInstantiate(_petdrop_obj, source.parent);
            item_obj.transform.localPosition = source.localPosition + new Vector3(UnityEngine.Random.Range(-80f, 80f), 50, 0);
            TweenAlpha.Begin(item_obj, 0.5f, 1);
            iTween.MoveTo(item_obj, iTween.Hash("y", item_obj.transform.localPosition.y - 60, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
            item_obj.GetComponent<ItemDropControl>().Setup(pet, is_equiped);
        }
        _pet_btn.SetActive(_pets.Count > 0);
        return is_equiped;
    }

    /// <summary>
    /// Generates a potion on the player's own tile when that cell is in _tiles; source plays no
    /// part in placement.
    /// </summary>
    public void DropPotionToMap(Transform source)
    {
        if (source == null)
        {
            source = _player;
        }
        if (_tiles.ContainsKey(_player_pos))
        {
            TileControl tc = _tiles[_player_pos];
            tc.GeneratePotion();
        }
    }

    /// <summary>
    /// The count is credited to DataControl before the drop is shown, and the drop is marked as
    /// taken, so it is not tracked for cleanup. The bread and exp book drops below work the same
    /// way.
    /// </summary>
    public void DropMohunToMap(int count, Transform source)
    {
        DataControl.Instance.AddMohun(count);
        if (source == null)
        {
            source = _player;
        }
        GameObject item_obj = Utils.Instance.QuickInstantiate(_mohundrop_obj, source.parent);
        item_obj.transform.localPosition = source.localPosition + new Vector3(UnityEngine.Random.Range(-80f, 80f), 50, 0);
        TweenAlpha.Begin(item_obj, 0.5f, 1);
        iTween.MoveTo(item_obj, iTween.Hash("y", item_obj.transform.localPosition.y - 60, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
        Mohun item = new Mohun();
        item._count = count;
        item_obj.GetComponent<ItemDropControl>().Setup(item, true);
    }

    public void DropBreadToMap(int count, Transform source)
    {
        DataControl.Instance.AddBread(count);
        if (source == null)
        {
            source = _player;
        }
        GameObject item_obj = Utils.Instance.QuickInstantiate(_breaddrop_obj, source.parent);
        item_obj.transform.localPosition = source.localPosition + new Vector3(UnityEngine.Random.Range(-80f, 80f), 50, 0);
        TweenAlpha.Begin(item_obj, 0.5f, 1);
        iTween.MoveTo(item_obj, iTween.Hash("y", item_obj.transform.localPosition.y - 60, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
        Bread item = new Bread();
        item._count = count;
        item_obj.GetComponent<ItemDropControl>().Setup(item, true);
    }

    public void DropExpBookToMap(int count, Transform source)
    {
        DataControl.Instance.AddExpBook(count);
        if (source == null)
        {
            source = _player;
        }
        GameObject item_obj = Utils.Instance.QuickInstantiate(_expbookdrop_obj, source.parent);
        item_obj.transform.localPosition = source.localPosition + new Vector3(UnityEngine.Random.Range(-80f, 80f), 50, 0);
        TweenAlpha.Begin(item_obj, 0.5f, 1);
        iTween.MoveTo(item_obj, iTween.Hash("y", item_obj.transform.localPosition.y - 60, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
        ExpBook item = new ExpBook();
        item._count = count;
        item_obj.GetComponent<ItemDropControl>().Setup(item, true);
    }

    /// <summary>
    /// Invoked by name from OnHufuSetup and OnHuFuStateChanged.
    /// </summary>
    private void RefreshMapTrapShow()
    {
        foreach (var pair in _tiles)
        {
            pair.Value.RefreshTrapShow();
        }
    }

    private void RefreshMapTransportShow()
    {
        foreach (var pair in _tiles)
        {
            pair.Value.RefreshTransportShow();
        }
    }

    /// <summary>
    /// The bag gets the item first; if it refuses, the drop stays on the floor and is tracked so
    /// the next load removes it.
    /// </summary>
    public void DropEquipmentToMap(Equipment equipment, Transform source)
    {
        bool has_equiped = BagControl.Instance.AddItem(equipment, -1, false);
        if (source == null)
        {
            source = _player;
        }
        GameObject item_obj = Utils.Instance.QuickInstantiate(_equipmentdrop_obj, source.parent);
        item_obj.transform.localPosition = source.localPosition + new Vector3(UnityEngine.Random.Range(-80f, 80f), 50, 0);
        TweenAlpha.Begin(item_obj, 0.5f, 1);
        iTween.MoveTo(item_obj, iTween.Hash("y", item_obj.transform.localPosition.y - 60, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
        item_obj.GetComponent<ItemDropControl>().Setup(equipment, has_equiped);
        if (!has_equiped)
        {
            _item_on_map.Add(item_obj);
        }
    }

    /// <summary>
    /// Unlike the other drops, source must not be null here; there is no fallback to the player.
    /// </summary>
    public void DropItemToMap(ConsumeItem item, Transform source)
    {
        bool has_equiped = BagControl.Instance.AddItem(item, -1, false);
        GameObject item_obj = Utils.Instance.QuickInstantiate(_equipmentdrop_obj, source.parent);
        item_obj.transform.localPosition = source.localPosition + new Vector3(UnityEngine.Random.Range(-80f, 80f), 50, 0);
        TweenAlpha.Begin(item_obj, 0.5f, 1);
        iTween.MoveTo(item_obj, iTween.Hash("y", item_obj.transform.localPosition.y - 60, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeOutBounce));
        item_obj.GetComponent<ItemDropControl>().Setup(item, has_equiped);
        if (!has_equiped)
        {
            _item_on_map.Add(item_obj);
        }
    }

    /// <summary>
    /// Dispatches by runtime type; is_auto_equip matters only for hufu, and any other ItemBase type
    /// is ignored.
    /// </summary>
    public void DropItemToMap(ItemBase item, bool is_auto_equip, Transform source)
    {
        if (item is HuFu)
        {
            DropHuFuToMap(item as HuFu, is_auto_equip, source);
        }
        else if (item is Equipment)
        {
            DropEquipmentToMap(item as Equipment, source);
        }
        else if (item is ConsumeItem)
        {
            DropItemToMap(item as ConsumeItem, source);
        }
    }

	public void RemoveHuFuOnMap(GameObject go)
	{
		if (_hufu_on_map.Contains(go))
		{
			_hufu_on_map.Remove(go);
		}
	}

    public void RemoveItemOnMap(GameObject go)
    {
        if (_item_on_map.Contains(go))
        {
            _item_on_map.Remove(go);
        }
    }

    /// <summary>
    /// Moves an equipped hufu back onto the floor, tracked for cleanup, empties its slot and saves
    /// 1 s later.
    /// </summary>
    public void DropHuFu(HuFu hufu)
    {
        foreach (HuFuStateControl state in _hufu_states)
        {
            if (state.GetHuFu() == hufu)
            {
                DropHuFuToMap(hufu, false, _player);
                StartCoroutine(state.Setup(null, 0));
                DataControl.Instance.SaveHuFu(1);
                return;
            }
        }
    }

	/// <summary>
	/// Scans a square of 2 * range + 1 cells per side centred on the player; range 5 covers 11 x 11
	/// = 121 cells. Each enemy is added at most once, as it has one _pos.
	/// </summary>
	List<MapEnemyControl> FindEnemys(int range)
	{
        List<MapEnemyControl> findenemys = new List<MapEnemyControl>();
        for (int i = -range; i <= range; i ++)
        {
            for (int j = -range; j <= range; j ++)
            {
                Vector2 checkpos = new Vector2(_player_pos.x + i, _player_pos.y + j);
                foreach (MapEnemyControl enemy in _enemys)
                {
                    if (enemy != null && enemy._pos == checkpos)
                    {
                        findenemys.Add(enemy);
                    }
                }
            }
        }
		return findenemys;
	}

    /// <summary>
    /// Finds the slot holding this hufu, empties it unless the hufu is NanGuaDeng inside a dream or
    /// XingMengLingDang, then applies the effect. Those two stay equipped; their cases may instead
    /// show a tip and return early, which skips OnHuFuStateChanged and the panel refresh.
    /// </summary>
    public void UseHuFu(HuFu hufu)
    {
        foreach (HuFuStateControl state in _hufu_states)
        {
            if (state.GetHuFu() == hufu)
            {
                bool is_delete = true;
                if (DreamControl.Instance.InDream() && hufu._type == HuFu.HuFuType.NanGuaDeng)
                {
                    is_delete = false;
                }
                if (hufu._type == HuFu.HuFuType.XingMengLingDang)
                {
                    is_delete = false;
                }
                if (is_delete)
                {
                    StartCoroutine(state.Setup(null, 0));
                    DataControl.Instance.SaveHuFu(0);
                }
                
                switch (hufu._type)
                {
                    case HuFu.HuFuType.HuiFuYaoJi:
                        foreach (CharBase hero in DataControl.Instance._heros)
                        {
                            hero.SetHp(hero._charAttribute.Hp_max());
                        }
                        ShowPlayerBuff(Color.green);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        break;
                    case HuFu.HuFuType.MoFaGuoZhi:
                        foreach (CharBase hero in DataControl.Instance._heros)
                        {
                            hero.SetMp(hero._charAttribute.Mp_max());
                        }
                        ShowPlayerBuff(Color.blue);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        break;
                    case HuFu.HuFuType.WuGuiLinPian:
                        DataControl.Instance.AddGold(1000);
                        SoundManager.Instance.PlaySound("interface_coin_change");
                        break;
                    // Sub_hp debuffs keep the larger of old and new value per enemy: YeNiuJiao 30,
                    // DuPingGuo 40, FengBaoZhiQiu 60, halved for bosses, so 30 becomes 15. Each
                    // reaches enemies within 5 cells.
                    case HuFu.HuFuType.YeNiuJiao:
                        List<MapEnemyControl> ymj_enemys = FindEnemys(5);
                        foreach (MapEnemyControl enemy in ymj_enemys)
                        {
                            HufuDebuffer item = new HufuDebuffer();
                            item._value = 30;
                            if (enemy._isBoss)
                            {
                                item._value /= 2;
                            }
                            item.key = "Sub_hp";
                            if (enemy._hufuDeBuffer.ContainsKey(item.key))
                            {
                                enemy._hufuDeBuffer[item.key]._value = Mathf.Max(enemy._hufuDeBuffer[item.key]._value, item._value);
                            }
                            else
                            {
                                enemy._hufuDeBuffer.Add(item.key, item);
                            }
                            Utils.Instance.QuickInstantiate(_map_kill_effect, enemy.transform);
                        }
                        break;
                    case HuFu.HuFuType.TiShenMuBei:
                        foreach (HeroBase hero in DataControl.Instance._heros)
                        {
                            hero.Recover();
                        }
                        ShowPlayerBuff(Color.yellow);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        RefreshMapHeroState();
                        break;
                    case HuFu.HuFuType.JinYaoShi:
                        DataControl.Instance.AddGold(2500);
                        SoundManager.Instance.PlaySound("interface_coin_change");
                        break;
                    // Grants 3000 exp to living, placed heroes in BattleControl's hero list rather
                    // than DataControl's.
                    case HuFu.HuFuType.YuanGuXueShi:
                        foreach (HeroBase hero in BattleControl.Instance._heros)
                        {
                            if (hero.IsDead() || hero._state._position < 0)
                            {
                                continue;
                            }
                            hero.AddExp(3000);
                        }
                        Instance.RefreshMapHeroState();
                        break;
                    case HuFu.HuFuType.CunQianGuan:
                        DataControl.Instance.AddGold(1000 * DataControl.Instance.GetHeroMaxLevel());
                        SoundManager.Instance.PlaySound("interface_coin_change");
                        break;
                    case HuFu.HuFuType.MoFaPing:
                        foreach (CharBase hero in DataControl.Instance._heros)
                        {
                            hero.SetMp(hero.MPMax());
                        }
                        ShowPlayerBuff(Color.blue);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        break;
                    case HuFu.HuFuType.NengLiangPing:
                        foreach (CharBase hero in DataControl.Instance._heros)
                        {
                            hero.SetEp(100);
                        }
                        ShowPlayerBuff(Color.yellow);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        break;
                    case HuFu.HuFuType.ShengMingLvYe:
                        foreach (CharBase hero in DataControl.Instance._heros)
                        {
                            hero.SetHp(hero._state._hp + hero._charAttribute.Hp_max() * 0.5f);
                            hero.SetMp(hero._state._mp + hero._charAttribute.Mp_max() * 0.5f);
                        }
                        ShowPlayerBuff(Color.yellow);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        break;
                    // Outside a dream, clears saved map states and reloads the current floor with
                    // firstLoad false.
                    case HuFu.HuFuType.NanGuaDeng:
                        if (DreamControl.Instance.InDream())
                        {
                            Utils.Instance.ShowTip(Localization.Get("tip_cant_reset_map"), 0);
                            return;
                        }
                        DataControl.Instance.ClearMapState(false);
                        GoToMap(GetCurMapIndex(), true);
                        break;
                    // Level is min(_maxLevel, hero max level); at zhoumu above 0 it is raised to
                    // at least zhoumu * _levelPerZhoumu + floor index, then +10. Example:
                    // _maxLevel 40 and hero max 35 give 35; at zhoumu 1, _levelPerZhoumu 30, floor
                    // 12 it becomes 42 + 10 = 52. One 4-star item is generated.
                    case HuFu.HuFuType.XingYunSaiZi:
                        List<Equipment> equips = new List<Equipment>();
                        int maxLevel = Mathf.Min(DataControl.Instance._maxLevel, DataControl.Instance.GetHeroMaxLevel());
                        if (DataControl.Instance.GetZhoumu() > 0)
                        {
                            maxLevel = Mathf.Max(maxLevel, DataControl.Instance.GetZhoumu() * DataControl.Instance._levelPerZhoumu + _cur_map_index);
                            maxLevel += 10;
                        }
                        Equipment equipment = EquipmentGenerator.GetInstance().GeneratorWithStar(maxLevel, 4);
                        equips.Add(equipment);
                        StartCoroutine(_battle_award.AddEquipmentAsyc(equips, null, null, _player.transform));
                        break;
                    case HuFu.HuFuType.FengBaoZhiQiu:
                        List<MapEnemyControl> fbzq_enemys = FindEnemys(5);
                        foreach (MapEnemyControl enemy in fbzq_enemys)
                        {
                            HufuDebuffer item = new HufuDebuffer();
                            item._value = 60;
                            if (enemy._isBoss)
                            {
                                item._value /= 2;
                            }
                            item.key = "Sub_hp";
                            if (enemy._hufuDeBuffer.ContainsKey(item.key))
                            {
                                enemy._hufuDeBuffer[item.key]._value = Mathf.Max(enemy._hufuDeBuffer[item.key]._value, item._value);
                            }
                            else
                            {
                                enemy._hufuDeBuffer.Add(item.key, item);
                            }
                            Utils.Instance.QuickInstantiate(_map_kill_effect, enemy.transform);
                        }
                        break;
                    case HuFu.HuFuType.ZhenShiZhiTong:
                        DataControl.Instance.AddGold(2000);
                        SoundManager.Instance.PlaySound("interface_coin_change");
                        break;
                    case HuFu.HuFuType.DuPingGuo:
                        List<MapEnemyControl> dpg_enemys = FindEnemys(5);
                        foreach (MapEnemyControl enemy in dpg_enemys)
                        {
                            HufuDebuffer item = new HufuDebuffer();
                            item._value = 40;
                            if (enemy._isBoss)
                            {
                                item._value /= 2;
                            }
                            item.key = "Sub_hp";
                            if (enemy._hufuDeBuffer.ContainsKey(item.key))
                            {
                                enemy._hufuDeBuffer[item.key]._value = Mathf.Max(enemy._hufuDeBuffer[item.key]._value, item._value);
                            }
                            else
                            {
                                enemy._hufuDeBuffer.Add(item.key, item);
                            }
                            Utils.Instance.QuickInstantiate(_map_kill_effect, enemy.transform);
                        }
                        break;
                    // Stun debuffs keep the longer duration per enemy: JianGuo 4, FeiZao 6, halved
                    // for bosses.
                    case HuFu.HuFuType.JianGuo:
                        List<MapEnemyControl> jg_enemys = FindEnemys(5);
                        foreach (MapEnemyControl enemy in jg_enemys)
                        {
                            HufuDebuffer item = new HufuDebuffer();
                            item._duration = 4;
                            if (enemy._isBoss)
                            {
                                item._duration /= 2;
                            }
                            item.key = "Stun";
                            if (enemy._hufuDeBuffer.ContainsKey(item.key))
                            {
                                enemy._hufuDeBuffer[item.key]._duration = Mathf.Max(enemy._hufuDeBuffer[item.key]._duration, item._duration);
                            }
                            else
                            {
                                enemy._hufuDeBuffer.Add(item.key, item);
                            }
                            Utils.Instance.QuickInstantiate(_map_kill_effect, enemy.transform);
                        }
                        break;
                    // Two or three items. Random.Range(2, 6) gives 2 to 5 and is raised to at
                    // least 3, so 3 comes up half the time and 4 and 5 a quarter each; a separate
                    // 1% roll makes it 6. Level follows the XingYunSaiZi rule.
                    case HuFu.HuFuType.XingYunLiHe:
                        List<Equipment> xyrl_equips = new List<Equipment>();
                        int xyrl_count = UnityEngine.Random.Range(2, 4);
                        for (int i = 0; i < xyrl_count; i ++)
                        {
                            int star = UnityEngine.Random.Range(2, 6);
                            star = Mathf.Max(3, star);
                            if (UnityEngine.Random.Range(0, 100) < 1)
                            {
                                star = 6;
                            }
                            int xyrl_maxLevel = Mathf.Min(DataControl.Instance._maxLevel, DataControl.Instance.GetHeroMaxLevel());
                            if (DataControl.Instance.GetZhoumu() > 0)
                            {
                                xyrl_maxLevel = Mathf.Max(xyrl_maxLevel, DataControl.Instance.GetZhoumu() * DataControl.Instance._levelPerZhoumu + _cur_map_index);
                                xyrl_maxLevel += 10;
                            }
                            Equipment xyrl_equipment = EquipmentGenerator.GetInstance().GeneratorWithStar(xyrl_maxLevel, star);
                            xyrl_equips.Add(xyrl_equipment);
                        }
                        StartCoroutine(_battle_award.AddEquipmentAsyc(xyrl_equips, null, null, _player.transform));
                        break;
                    case HuFu.HuFuType.JinYuMao:
                        DataControl.Instance.AddGold(10000);
                        SoundManager.Instance.PlaySound("interface_coin_change");
                        break;
                    // Starts 50 invisible steps, as counted by CheckInvisible, and draws the
                    // player at alpha 0.2.
                    case HuFu.HuFuType.LieBaoDiaoXiang:
                        _invisibleStep = 50;
                        TweenAlpha.Begin(_map_player_draw.gameObject, 0.15f, 0.2f);
                        break;
                    // Kills non-boss enemies within 3 cells; FindEnemys returns its own list, so
                    // DestroyEnemy removing them from _enemys does not disturb this loop.
                    case HuFu.HuFuType.HuPo:
                        List<MapEnemyControl> hp_enemys = FindEnemys(3);
                        foreach (MapEnemyControl enemy in hp_enemys)
                        {
                            if (!enemy._isBoss)
                            {
                                DestroyEnemy(enemy, true);
                            }
                        }
                        break;
                    case HuFu.HuFuType.YuanGuYouChong:
                        DataControl.Instance.AddDiamond(10);
                        SoundManager.Instance.PlaySound("interface_coin_change");
                        break;
                    // Usable only inside a dream, where it shows the dream result; it stays in its
                    // slot.
                    case HuFu.HuFuType.XingMengLingDang:
                        if (!DreamControl.Instance.InDream())
                        {
                            Utils.Instance.ShowTip(Localization.Get("tip_cant_use_lingdang"), 0);
                            return;
                        }
                        DreamControl.Instance.ShowDreamDeadResult();
                        break;
                    // Adds 2 to the magic attack item attribute of living, placed heroes, saves it
                    // and recomputes attributes; ZhanGu and WoNiuKe do the same for attack and
                    // defence.
                    case HuFu.HuFuType.AoFaZhiShu:
                        foreach (var hero in BattleControl.Instance._heros)
                        {
                            if (hero.IsDead() || hero._state._position < 0)
                            {
                                continue;
                            }
                            CharItemAttribute item = hero._charItemAttribute;
                            item._attack_magic = item._attack_magic + 2;
                            DataControl.Instance.SaveHeroAttribute(hero._char_index);
                            hero.ResetAttribute();
                        }
                        ShowPlayerBuff(Color.yellow);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        break;
                    case HuFu.HuFuType.ZhanGu:
                        foreach (var hero in BattleControl.Instance._heros)
                        {
                            if (hero.IsDead() || hero._state._position < 0)
                            {
                                continue;
                            }
                            CharItemAttribute item = hero._charItemAttribute;
                            item._attack = item._attack + 2;
                            DataControl.Instance.SaveHeroAttribute(hero._char_index);
                            hero.ResetAttribute();
                        }
                        ShowPlayerBuff(Color.yellow);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        break;
                    case HuFu.HuFuType.YanDou:
                        foreach (CharBase hero in DataControl.Instance._heros)
                        {
                            hero.SetEp(100);
                            hero.SetMp(hero.MPMax());
                        }
                        ShowPlayerBuff(Color.yellow);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        break;
                    case HuFu.HuFuType.DuanDi:
                        DataControl.Instance.AddGold(10000);
                        SoundManager.Instance.PlaySound("interface_coin_change");
                        break;
                    case HuFu.HuFuType.YangPiJuan:
                        foreach (HeroBase hero in BattleControl.Instance._heros)
                        {
                            if (hero.IsDead() || hero._state._position < 0)
                            {
                                continue;
                            }
                            hero.AddExp(10000);
                        }
                        Instance.RefreshMapHeroState();
                        break;
                    case HuFu.HuFuType.FeiZao:
                        List<MapEnemyControl> fz_enemys = FindEnemys(5);
                        foreach (MapEnemyControl enemy in fz_enemys)
                        {
                            HufuDebuffer item = new HufuDebuffer();
                            item._duration = 6;
                            if (enemy._isBoss)
                            {
                                item._duration /= 2;
                            }
                            item.key = "Stun";
                            if (enemy._hufuDeBuffer.ContainsKey(item.key))
                            {
                                enemy._hufuDeBuffer[item.key]._duration = Mathf.Max(enemy._hufuDeBuffer[item.key]._duration, item._duration);
                            }
                            else
                            {
                                enemy._hufuDeBuffer.Add(item.key, item);
                            }
                            Utils.Instance.QuickInstantiate(_map_kill_effect, enemy.transform);
                        }
                        break;
                    case HuFu.HuFuType.WoNiuKe:
                        foreach (var hero in BattleControl.Instance._heros)
                        {
                            if (hero.IsDead() || hero._state._position < 0)
                            {
                                continue;
                            }
                            CharItemAttribute item = hero._charItemAttribute;
                            item._def = item._def + 2;
                            DataControl.Instance.SaveHeroAttribute(hero._char_index);
                            hero.ResetAttribute();
                        }
                        ShowPlayerBuff(Color.yellow);
                        SoundManager.Instance.PlaySound("sound_eff_impact_heal");
                        break;
                    case HuFu.HuFuType.LongXueZhuiShi:
                        DataControl.Instance.AddDiamond(10);
                        SoundManager.Instance.PlaySound("interface_coin_change");
                        break;
                    // Roll 0–5: 0 drops a guardian spirit (1 in 6), 1–2 a Guard_Weapon item (1 in
                    // 3), 3–5 one to ten mohun (1 in 2). The weapon's star is raised to at least
                    // 2, so rolls 0–2 all give 2, and a 1% roll makes it 6.
                    case HuFu.HuFuType.LingHunDai:
                        int ret = UnityEngine.Random.Range(0, 6);
                        if (ret == 0)
                        {
                            GuardianSpirit guardian = GuardianSpirit.Generat();
                            Instance.DropGuardToMap(guardian, _player, true);
                        }
                        else if (ret < 3)
                        {
                            List<Equipment> lhd_equips = new List<Equipment>();
                            int star = UnityEngine.Random.Range(0, 6);
                            star = Mathf.Max(2, star);
                            if (UnityEngine.Random.Range(0, 100) < 1)
                            {
                                star = 6;
                            }
                            int xyrl_maxLevel = Mathf.Min(DataControl.Instance._maxLevel, DataControl.Instance.GetHeroMaxLevel());
                            if (DataControl.Instance.GetZhoumu() > 0)
                            {
                                xyrl_maxLevel = Mathf.Max(xyrl_maxLevel, DataControl.Instance.GetZhoumu() * DataControl.Instance._levelPerZhoumu + _cur_map_index);
                                xyrl_maxLevel += 10;
                            }
                            Equipment xyrl_equipment = EquipmentGenerator.GetInstance().GeneratorWithTypeStar(xyrl_maxLevel, star, Equipment.EquipmentType.Guard_Weapon);
                            lhd_equips.Add(xyrl_equipment);
                            StartCoroutine(_battle_award.AddEquipmentAsyc(lhd_equips, null, null, _player.transform));
                        }
                        else
                        {
                            Instance.DropMohunToMap(UnityEngine.Random.Range(1, 11), _player);
                        }
                        break;
                    default:
                        break;
                }
                OnHuFuStateChanged(hufu);
                RefreshMapHeroState();
                return;
            }
        }
    }

    public void OpenJiTan(MapChestControl jitan)
    {
        _open_jitan.Show(jitan);
    }
    /// <summary>
    /// Locked slots are ignored even when they hold a hufu.
    /// </summary>
    public bool HasHufu(HuFu.HuFuType type)
    {
        foreach (HuFuStateControl state in _hufu_states)
        {
            if (!state._locked && state.GetHuFu() != null && state.GetHuFu()._type == type)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the player mask to 1.5 while NanGuaDeng is equipped, 1.0 otherwise, and refreshes trap
    /// markers 2 s later.
    /// </summary>
    public void OnHufuSetup()
    {
        if (HasHufu(HuFu.HuFuType.NanGuaDeng))
        {
            _player_top_mask.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        }
        else
        {
            _player_top_mask.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
        Invoke("RefreshMapTrapShow", 2);
    }

    /// <summary>
    /// Tells each ladder-down tile the key is available; DestroyEnemy calls this when the last
    /// enemy dies outside a dream.
    /// </summary>
    public void GetKey()
    {
        foreach (var kv in _tiles)
        {
            if (kv.Value._type == TileType.LadderDown)
            {
                kv.Value.OnGetKey();
            }
        }
    }

    /// <summary>
    /// Front mode raises the panel depth, scales it to 1.1 and moves it; on screens with
    /// width/height below 0.55 the y target shifts by (ratio - 0.5625) * 1400, so ratio 0.5 moves
    /// to 282.5 instead of 370. Back mode restores depth 0, scale 1 and position (125, 465).
    /// </summary>
    public void ShowHuFuListToFront(bool front, int index)
    {
        _curshowing_hufu_index = index;
        UIPanel panel = _hufu_states[0].transform.parent.GetComponent<UIPanel>();
        if (front)
        {
            panel.depth = 12;
            iTween.ScaleTo(panel.gameObject, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1.1f), "time", 0.5f, "islocal", true));
            float ratio = (float)Screen.width / (float)Screen.height;
            if (ratio < 0.55f)
            {
                iTween.MoveTo(panel.gameObject, iTween.Hash("x", -_hufu_states[0]._hufu_texture.transform.localPosition.x * 1.1f + 22, "y", 370 + (ratio - 0.5625f) * 1400, "time", 0.5f, "islocal", true));
            }
            else
            {
                iTween.MoveTo(panel.gameObject, iTween.Hash("x", -_hufu_states[0]._hufu_texture.transform.localPosition.x * 1.1f + 22, "y", 370, "time", 0.5f, "islocal", true));
            }
            foreach (HuFuStateControl state in _hufu_states)
            {
                state.SetSelected(state._index == index);
            }
        }
        else
        {
            panel.depth = 0;
            iTween.ScaleTo(panel.gameObject, iTween.Hash("scale", new Vector3(1, 1, 1), "time", 0.5f, "islocal", true));
            iTween.MoveTo(panel.gameObject, iTween.Hash("x", 125, "y", 465, "time", 0.5f, "islocal", true));
            foreach (HuFuStateControl state in _hufu_states)
            {
                state.SetSelected(false);
            }
        }
    }

    public void SetHuFuUnlocked(int index, bool unlocked)
    {
        _hufu_states[index]._locked = !unlocked;
    }

    public void RefreshHuFuState()
    {
        foreach (HuFuStateControl state in _hufu_states)
        {
            state.RefreshLockedState();
        }
    }

    /// <summary>
    /// Steps the browser back one slot, stopping at 0, and opens it as if clicked; ShowNextHuFu
    /// does the same forward, stopping at the last slot.
    /// </summary>
    public void ShowPreHuFu()
    {
        _curshowing_hufu_index --;
        _curshowing_hufu_index = Mathf.Max(_curshowing_hufu_index, 0);
        _hufu_states[_curshowing_hufu_index].OnClicked();
    }

    public void ShowNextHuFu()
    {
        _curshowing_hufu_index ++;
        _curshowing_hufu_index = Mathf.Min(_curshowing_hufu_index, _hufu_states.Length - 1);
        _hufu_states[_curshowing_hufu_index].OnClicked();
    }

    /// <summary>
    /// Same test AddHuFu uses for a negative pos: an unlocked slot with no hufu.
    /// </summary>
    public bool HasValidHuFuSlot()
    {
        foreach (HuFuStateControl state in _hufu_states)
        {
            if (!state._locked && state.GetHuFu() == null)
            {
                return true;
            }
        }
        return false;
    }

    public void ShowGameClear()
    {
        GuideControl.Instance.ShowGameClear();
    }

    /// <summary>
    /// Hides the player and reveals the FinalAnimControl found under the floor root, if there is
    /// one.
    /// </summary>
    public IEnumerator OnFinalWin()
    {
        _player.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        FinalAnimControl fac = _tile_parent.GetComponentInChildren<FinalAnimControl>();
        if (fac != null)
        {
            fac.transform.localScale = Vector3.one;
        }
        yield break;
    }

    public IEnumerator OnGameAllClear()
    {
        GuideControl.Instance.ShowGameAllClear();
        yield break;
    }

    /// <summary>
    /// One-time gift: a 3-star sword at level zhoumu * _levelPerZhoumu + 1, which is level 1 at
    /// zhoumu 0, plus fixed equipment id 1 when the comment gift has been received.
    /// </summary>
    public void GetFirstGift()
    {
        if (!DataControl.Instance.IsGotFirstGift())
        {
            int maxLevel = DataControl.Instance.GetZhoumu() * DataControl.Instance._levelPerZhoumu + 1;
            DropEquipmentToMap(EquipmentGenerator.GetInstance().GeneratorWithTypeStar(maxLevel, 3, Equipment.EquipmentType.Weapon_Sword), _player);
            if (DataControl.Instance.HasGotCommentGift())
            {
                DropEquipmentToMap(EquipmentGenerator.GetInstance().GeneratorFixedEquipmentById(1), _player);
            }
            DataControl.Instance.SetGotFirstGift();
        }
    }

    //赠送宠物
    public void GetFirstPet()
    {
        // One-time gift through DropPetToMap, so the 30-pet cap applies and the pet becomes active
        // when none is.
        if (!DataControl.Instance.IsGotFirstPet())
        {
            DropPetToMap(Pet.GeneratePet(1), _player);
            DataControl.Instance.SetGotFirstPet();
        }
    }

    public void GetSecondPet()
    {
        if (!DataControl.Instance.IsGotSecondPet())
        {
            DropPetToMap(Pet.GeneratePet(3), _player);
            DataControl.Instance.SetGotSecondPet();
        }
    }
    
    /// <summary>
    /// With transport: waits 0.5 s, starts the mask 1 s later, spawns five effects with delays 0.2
    /// * (i - 1), from -0.2 to 0.6 s, and loads the dream map 1.5 s later, when the mask is fully
    /// black; the 1.7 s wait lets that load run before the move buttons return. Without transport
    /// it loads at once.
    /// </summary>
    public IEnumerator GoToCurrentDreamMap(bool transport = true)
    {
        TouchControl.Instance.ShowMapMoveBtns(false);
        if (transport)
        {
            yield return new WaitForSeconds(0.5f);
            SoundManager.Instance.PlaySound("transport");
            StartCoroutine(ShowBlackMask(1));
            for (int i = 0; i < 5; i ++)
            {
                GameObject effect = Utils.Instance.QuickInstantiate(_transport_effect, _player);
                effect.GetComponent<TransportEffect>()._delay = 0.2f * (i - 1);
            }
            // Save version 1 adds a prefix to the dream title; the floor number comes from
            // DreamControl.
            _map_desc.text = (DataControl.GetSaveVersion() == 1 ? Localization.Get("ui_dream_old") : string.Empty) + Localization.Get("ui_dream_title") + " " + string.Format(Localization.Get("level_floor_after"), DreamControl.Instance.GetCurrentIndex());
            StartCoroutine(LoadMap(_map_dream_prefab, 1.5f));
            yield return new WaitForSeconds(1.7f);
        }
        else
        {
            _map_desc.text = (DataControl.GetSaveVersion() == 1 ? Localization.Get("ui_dream_old") : string.Empty) + Localization.Get("ui_dream_title") + " " + string.Format(Localization.Get("level_floor_after"), DreamControl.Instance.GetCurrentIndex());
            StartCoroutine(LoadMap(_map_dream_prefab, 0));
        }
        Utils.Instance.ShowEnvironment(true);
        TouchControl.Instance.ShowMapMoveBtns(true);
    }

    /// <summary>
    /// Resets DreamControl's floor index before entering with the transport effect.
    /// </summary>
    public void GoToDream()
    {
        DreamControl.Instance.ResetDreamMapIndex();
        StartCoroutine(GoToCurrentDreamMap(true));
    }

    /// <summary>
    /// Reloads the current dungeon floor with firstLoad false, so no entry event and the revisit
    /// gold chance.
    /// </summary>
    public void LeaveDream()
    {
        GoToMap(GetCurMapIndex(), true);
        DreamControl.Instance.LeaveDream();
        Utils.Instance.ShowEnvironment(false);
    }

    /// <summary>
    /// First call only: marks the dream open, gives the XingMengLingDang hufu (equipped when a slot
    /// is free) and shows the dream button.
    /// </summary>
    public IEnumerator OpenDream()
    {
        if (!DataControl.Instance.IsOpenDream())
        {
            DataControl.Instance.SetOpenDream();
            DropHuFuToMap(HuFu.SetupHuFuByType(HuFu.HuFuType.XingMengLingDang), true, _player);
            Utils.Instance.ShowTip(Localization.Get("tip_got_lingdang"), 0);
            Utils.Instance.ShowTip(Localization.Get("tip_dream_enable"), 3);
            TouchControl.Instance.ShowDreamBtn();
        }
        yield break;
    }

    public IEnumerator Map50Clear()
    {
        DataControl.Instance.SaveGameProgress(GameProgress.Map50Clear);
        yield break;
    }

    public IEnumerator FinalBattle()
    {
        yield break;
    }
#endregion
}

/*
 * Keeps one player's progress in ObscuredPrefs storage and mirrors parts of it in fields and UI
 * labels. Most keys belong to the current save slot: the helpers prepend _slot_prefix
 * ("slot_<n>_"), which Start builds before LoadAllData runs, while keys written with has_prefix
 * false are shared by every slot. LoadAllData reads a slot back in a fixed order and hands heroes,
 * bag, hufu, pets, dream, tombstone and map flags to other singletons. The Save, Add and Set
 * methods each write single entries as play changes them. Composite records are stored as JSON
 * strings, and lists of ids as strings made by Utils.ListToString.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System;


public class DataControl: MonoBehaviour
{
	/// <summary>
	/// Assigned in the constructor, so it points at the most recently created component; static
	/// helpers and other classes reach this object through it.
	/// </summary>
	public static DataControl Instance;
	/// <summary>
	/// Version stamped into a slot by SetupCurSaveSlot while the slot is still empty; Start writes
	/// version 1 only over a slot that reads 0.
	/// </summary>
	public static int _save_version = 2;
	/// <summary>
	/// Prepended by every storage helper called with has_prefix true. It stays empty until Start
	/// sets it, so prefixed calls made before Start use keys with no slot part.
	/// </summary>
	static string _slot_prefix = string.Empty;
	
	/// <summary>
	/// When true, LoadHeroState sets every skill to level 20, unlocks the hero at level 10 and
	/// zeroes its skill points, overriding what was read from the save.
	/// </summary>
	public bool _test_all_skill = false;
	public bool _debug_never_dead = false;
	/// <summary>
	/// Set by LoadDream from the slot's "indream" flag.
	/// </summary>
	public bool _initIsIndream;
	
	public int _levelPerZhoumu = 50;	//每关卡50级
	/// <summary>
	/// LoadAllData overwrites this with 10000 when the slot's zhoumu is above 0 and with 80
	/// otherwise; a loaded hero level above it sets the shared cheat flag.
	/// </summary>
	public int _maxLevel = 80;			//可练级等级上限
	public float _debug_time_scale = 1f;
	/// <summary>
	/// Holds 0 or 1, is mirrored to the slot key "hasmapkey" and decides whether _mapkeyObj is
	/// shown.
	/// </summary>
	public int _hasMapKey = 0;
	public int _bossLevel = 0;
	public int _trainLevel = 0;
	/// <summary>
	/// Read and written without the slot prefix, so every slot shares one diamond balance, unlike
	/// gold.
	/// </summary>
	public ObscuredInt _diamond = 0;		//钻石
	/// <summary>
	/// Stored per slot with a default of 200 for a new slot; AddGold keeps it between 0 and
	/// 1000000000.
	/// </summary>
	public ObscuredInt _gold = 0;			//银币
	public int _map_clear = 0;			//攻关进度
	public int _last_map_index = 0;		//通关最远地图index
	/// <summary>
	/// Array index i is the hero index used in the "hero&lt;i&gt;_..." keys; LoadAllData loads one
	/// state per element.
	/// </summary>
	public CharBase[] _heros;
	public UILabel _gold_label;
	public UILabel _diamond_label;
	public GameObject _mapkeyObj;
	public UILabel _recover_bottle_label;
	/// <summary>
	/// FullBottle resets it to _recover_bottle_count_max; UseRecoverBottle adds a signed count and
	/// refuses results below zero.
	/// </summary>
	public int _recover_bottle_count = 3;
	public int _recover_bottle_count_max = 3;
	/// <summary>
	/// Null unless LoadTombstone found a "tombstone" key; DeleteTombstone removes the key and sets
	/// it back to null.
	/// </summary>
	public Tombstone _tombstone;
	
	/// <summary>
	/// Cast from the stored int "game_progress"; SaveGameProgress writes it back.
	/// </summary>
	public GameProgress _game_progress;
	
	//Save chest open by index
	List<string> _chest_opened = new List<string>();
	
	//Save Door open by index
	List<string> _door_opened = new List<string>();
	
	//Save boss kill by index
	List<string> _boss_killed = new List<string>();
	
	/// <summary>
	/// Gold price per hufu slot index 0..5. Start replaces entries 3, 4 and 5 with values from
	/// Economicystem, so these literals only hold before Start.
	/// </summary>
	int[] _unlock_hufu_slot_prices = new int[]{ 
		0,0,0, 1500, 3000, 10000
	};
	
	/// <summary>
	/// Gift card subcodes already redeemed in this slot; LoadGiftCardState fills it and
	/// SaveGiftCardState appends to it.
	/// </summary>
	List<string> _giftcard_used = new List<string>();
	
	/// <summary>
	/// -1 means the setting has not been read yet; GetControlSetting fills it from storage on first
	/// use.
	/// </summary>
	int _controlsetting = -1;	
	
	public UILabel _save_version_lb;
	public GameObject _old_save_award;
	
	/// <summary>
	/// Sets the singleton when Unity constructs the component, which happens before Awake or Start.
	/// </summary>
	public DataControl ()
	{
		Instance = this;
	}
	
	/// <summary>
	/// Editor context-menu helpers that grant resources or wipe data through the same methods the
	/// game uses.
	/// </summary>
	[ContextMenu ("AddGold")]
	public void AddGold_1w ()
	{
		// Random.Range with ints excludes the upper bound, giving 100000000..899999999; AddGold
		// clamps the total at 1000000000.
		AddGold (UnityEngine.Random.Range (100000000, 900000000));
	}
	
	[ContextMenu ("AddDiamond")]
	public void AddDiamond_1w ()
	{
		AddDiamond (4000);
	}
	
	[ContextMenu ("ClearAllData")]
	public void ClearAllData ()
	{
		// Wipes every PlayerPrefs key, not only those of the current slot.
		PlayerPrefs.DeleteAll ();
	}
	
	[ContextMenu ("ClearHeroState")]
	public void ClearHeroState ()
	{
		// Removes the level records of heroes 0..19 in this slot; on the next load those heroes
		// take the first-load path and are saved again with full hp and mp.
		for (int i = 0; i < 20; i++) {
			DeleteKey ("hero" + i + "_level");
        }
	}
	
	[ContextMenu ("Get5StarEquip")]
	public void Get5StarEquip ()
	{
		if (Instance != null && BagControl.Instance != null) {
			for (int i = 0; i < 120; i++) {
				// Adds 120 random pieces with a first argument of 1..59 and a star count of 1..5,
				// since the int Random.Range upper bound is exclusive.
				BagControl.Instance.AddItem (EquipmentGenerator.GetInstance ().GeneratorWithStar (UnityEngine.Random.Range (1, 60), UnityEngine.Random.Range (1, 6)), -1, false);
			}
			
		}
	}
	
	[ContextMenu ("Get6StarEquip")]
	public void Get6StarEquip ()
	{
		if (Instance != null && BagControl.Instance != null) {
			BagControl.Instance.AddItem (EquipmentGenerator.GetInstance ().GeneratorFixedEquipmentById (609), -1, false);
		}
	}
	
	[ContextMenu ("GetBread")]
	public void GetBread ()
	{
		AddBread (1000);
	}
	
	[ContextMenu ("GetExpBook")]
	public void GetExpBook ()
	{
		AddExpBook (1000);
	}
	
	/// <summary>
	/// Order matters here: prices and the slot prefix are set before LoadAllData, because every
	/// prefixed read depends on _slot_prefix.
	/// </summary>
	void Start ()
	{
		_unlock_hufu_slot_prices [3] = Economicystem.GetUnlockHufuGold ();
		_unlock_hufu_slot_prices [4] = Economicystem.GetUnlockHufu2Gold ();
		_unlock_hufu_slot_prices [5] = Economicystem.GetUnlockHufu3Gold ();
		Time.timeScale = _debug_time_scale;
		_slot_prefix = "slot_" + GetCurSaveSlot () + "_";
		
		LoadAllData ();
		// A slot with no save_version key reads 0. It is stamped version 1 here, and if its
		// progress has already reached GuideOver the map move buttons are hidden and the old-save
		// award panel stays open until OnGetOldSaveAward runs.
		int save_version = GetSaveVersion ();
		if (save_version == 0) {
			SetSaveVersion (1);
			_game_progress = (GameProgress)ReadInt ("game_progress");
			print ("progress:" + _game_progress);
			if (_game_progress == GameProgress.GuideOver) {
				TouchControl.Instance.ShowMapMoveBtns (false);
				_old_save_award.SetActive (true);
			}
		}
		save_version = GetSaveVersion ();
		// Formats the version with "0.0", so version 2 shows as "v2.0".
		_save_version_lb.text = "v" + save_version.ToString ("0.0");

	}
	
	/// <summary>
	/// Closes the award panel opened in Start, brings back the map move buttons and drops two hufu
	/// and exp books onto the map.
	/// </summary>
	public void OnGetOldSaveAward ()
	{
		_old_save_award.SetActive (false);
		
		TouchControl.Instance.ShowMapMoveBtns (true);
		MapControl.Instance.DropHuFuToMap (HuFu.SetupHuFuByType (HuFu.HuFuType.XingMengLingDang), true, null);
		MapControl.Instance.DropHuFuToMap (HuFu.SetupHuFuByType (HuFu.HuFuType.XingYunLiHe), true, null);
		MapControl.Instance.DropExpBookToMap (6, null);
	}
		
	
	#region  固定数据存取
	/// <summary>
	/// Every storage helper builds its key the same way: with has_prefix true the slot prefix goes
	/// in front, so "gold" in slot 1 becomes "slot_1_gold". Callers that have already built a full
	/// "slot_&lt;n&gt;_" key pass false so the prefix is not added twice.
	/// </summary>
	static string ReadString (string key, string default_value = "", bool has_prefix = true)
	{
		return ObscuredPrefs.GetString ((has_prefix ? _slot_prefix : string.Empty) + key, default_value);
	}
	
	static void WriteString (string key, string value, bool has_prefix = true)
	{
		ObscuredPrefs.SetString ((has_prefix ? _slot_prefix : string.Empty) + key, value);
	}
	
	static int ReadInt (string key, int default_value = 0, bool has_prefix = true)
	{
		return ObscuredPrefs.GetInt ((has_prefix ? _slot_prefix : string.Empty) + key, default_value);
	}

	static void WriteInt (string key, int value, bool has_prefix = true)
	{
		ObscuredPrefs.SetInt ((has_prefix ? _slot_prefix : string.Empty) + key, value);
	}
	
	static void DeleteKey (string key, bool has_prefix = true)
	{
		ObscuredPrefs.DeleteKey ((has_prefix ? _slot_prefix : string.Empty) + key);
	}
	
	static bool HasKey (string key, bool has_prefix = true)
	{
		return ObscuredPrefs.HasKey ((has_prefix ? _slot_prefix : string.Empty) + key);
	}
	
	/// <summary>
	/// Sets the shared "cheat" flag, which LoadAllData checks when it reports the analytics user
	/// level.
	/// </summary>
	public void SetCheat ()
	{
		WriteInt ("cheat", 1, false);
	}
	
	/// <summary>
	/// Returns false without reading the stored flag.
	/// </summary>
	public bool IsCheat ()
	{
		return false;
	}
	#endregion
	
	#region 加载存储数据
	/// <summary>
	/// Loads the current slot. LoadGuards runs before the hero loop, and LoadHeroState searches
	/// GuardianSpiritManager._guards for each hero's guard index. Hero states are read before the
	/// store unlocks and ResetAttribute, then bag, hufu, pets, dream, tombstone, map flags and gift
	/// cards follow.
	/// </summary>
	public void LoadAllData()
	{
		// A zhoumu above 0 raises the level cap from 80 to 10000.
		int zhoumu = GetZhoumu();
		if (zhoumu > 0) {
			_maxLevel = 10000;
		} else {
			_maxLevel = 80;
		}
		
		_game_progress = (GameProgress)ReadInt ("game_progress");
		print ("progress:" + _game_progress);
		
		_hasMapKey = ReadInt ("hasmapkey");
		ShowMapKey ();
		
		_gold = ReadInt ("gold", 200);
		_diamond = ReadInt ("diamond", 0, false);
		// Any stored diamond count of 580000 or more sets the shared cheat flag.
		if (_diamond >= 580000) {
			WriteInt ("cheat", 1, false);
		} 
			
		if (ReadInt ("cheat", 0, false) == 1) {
			// With the cheat flag set, the analytics user level is diamonds divided by 10000 in
			// integer division (600000 gives 60); otherwise it is 0.
			Umeng.GA.SetUserLevel (_diamond / 10000);
		} else {
			Umeng.GA.SetUserLevel (0);
		}
		
		_map_clear = ReadInt ("map_clear");
		_last_map_index = ReadInt ("last_map_index");
		
		// Reaching map index 20 or beyond sets this slot's open_dream flag, which stays set until
		// the slot is cleared.
		if (_last_map_index >= 20) {
			SetOpenDream();
		}
		
		_trainLevel = ReadInt ("trainLevel", 1);
		_bossLevel = ReadInt ("bossLevel", 1);
		// A slot with no stored count starts with full bottles.
		_recover_bottle_count = ReadInt ("recovercount", _recover_bottle_count_max);
		
		_gold_label.text = Utils.GetNumberStr (_gold);
		_diamond_label.text = _diamond.ToString ();
		_recover_bottle_label.text = _recover_bottle_count + "/" + _recover_bottle_count_max;
		LoadGuards ();
		
		for (int i = 0; i < _heros.Length; i++) {
			LoadHeroState (i);
		}
		
		for (int i = 0; i < _heros.Length; i++) {
			// The shared key StoreBuy_Hero<i> records a store purchase, so a hero bought in one
			// slot is unlocked here in any slot where it is still locked.
			if (ReadInt ("StoreBuy_Hero" + i, 0, false) == 1 && !_heros [i]._state._unlocked) {
				UnlockHero (i);
			}
		}
		
		// Runs after all states are loaded, so attributes reflect levels, equipment and unlocks
		// set above.
		foreach (CharBase hero in Instance._heros) {
			hero.ResetAttribute ();
		}
				
		LoadBag ();
		LoadHuFu ();
		LoadPet ();
		LoadDream ();
		LoadTombstone ();
		LoadMapState ();
		LoadGiftCardState ();
	}
	
	void ShowMapKey ()
	{
		_mapkeyObj.SetActive (_hasMapKey > 0);
	}
	
	public void GotMapKey()
	{
		_hasMapKey = 1;
		WriteInt ("hasmapkey", _hasMapKey);
		ShowMapKey ();
	}
	
	public void UseMapKey ()
	{
		_hasMapKey = 0;
		WriteInt ("hasmapkey", _hasMapKey);
		ShowMapKey ();
	}
	
	public bool HasMapKey()
	{
		return _hasMapKey > 0;
	}
	
	/// <summary>
	/// Ignores an id that is already listed, then rewrites the whole list each time.
	/// </summary>
	public void SaveChestState (string index)
	{
		if (!_chest_opened.Contains (index)) {
			_chest_opened.Add (index);
		}
		
		WriteString ("chest_opened", Utils.ListToString (_chest_opened));
	}
	
	public void SaveEnemyState (string index)
	{
		if (!_boss_killed.Contains (index)) {
			_boss_killed.Add (index);
		}
		
		WriteString ("boss_killed", Utils.ListToString (_boss_killed));
	}
	
	public void SaveDoorState (string index)
	{
		if (!_door_opened.Contains (index)) {
			_door_opened.Add (index);
		}
		
		WriteString ("door_opened", Utils.ListToString (_door_opened));
	}
	
	/// <summary>
	/// True if the id is in any of the three lists, so chests, doors and bosses share one id space
	/// for this check.
	/// </summary>
	public bool GetMapItemState (string index)
	{		
		if (_chest_opened.Contains (index)) {
			return true;
		}
		
		if (_door_opened.Contains (index)) {
			return true;
		}
		
		if (_boss_killed.Contains (index)) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Replaces each list with the parsed stored string; a missing key reads as the empty default.
	/// </summary>
	void LoadMapState ()
	{
		string chest_string = ReadString ("chest_opened");
		_chest_opened = Utils.StringToList (chest_string);
		
		string door_string = ReadString ("door_opened");
		_door_opened = Utils.StringToList (door_string);
		
		string boss_string = ReadString ("boss_killed");
		_boss_killed = Utils.StringToList (boss_string);

	}
	
	/// <summary>
	/// Builds the slot prefix itself and passes has_prefix false, which reaches the same keys as
	/// the prefixed helpers. Chests and bosses are always reset, and doors only when clearDoor is
	/// true.
	/// </summary>
	public void ClearMapState (bool clearDoor)
	{
		string prefix = "slot_" + GetCurSaveSlot () + "_";
		
		DeleteKey (prefix + "chest_opened", false);
		DeleteKey (prefix + "boss_killed", false);
		
		_chest_opened.Clear ();
		_boss_killed.Clear ();
		
		if (clearDoor) {
			DeleteKey (prefix + "door_opened", false);
			_door_opened.Clear ();
		}
	}
	
	public void SaveZhoumu(int zhoumu)
	{
		WriteInt("zhoumu", zhoumu);
	}
	
	public int GetZhoumu ()
	{
		return ReadInt("zhoumu");
	}
	
	/// <summary>
	/// Reads any slot's zhoumu by its full key, without touching the current prefix.
	/// </summary>
	public static int GetZhoumu (int index)
	{
		return ReadInt("slot_" + index + "_zhoumu", 0, false);
	}
	
	public void SaveGameProgress (GameProgress progress)
	{
		_game_progress = progress;
		WriteInt ("game_progress", (int)_game_progress);
	}
	
	/// <summary>
	/// Every JSON field is optional, and a missing one leaves the Tombstone default in place. Null
	/// entries in the equips array are skipped.
	/// </summary>
	void LoadTombstone ()
	{
		if (HasKey ("tombstone")) {
			string str = ReadString ("tombstone");
		
			JSONObject tomb = new JSONObject (str);
			_tombstone = new Tombstone ();
			_tombstone.Equips = new List<Equipment>();
		
			if (tomb.HasField ("map")) {
				_tombstone.MapIndex = (int)tomb ["map"].n;
			}
			
			if (tomb.HasField ("posx")) {
				_tombstone.PosX = tomb ["posx"].n;
			}
			
			if (tomb.HasField ("posy")) {
				_tombstone.PosY = tomb ["posy"].n;
			}
			
			if (tomb.HasField ("gold")) {
				_tombstone.Gold = tomb ["gold"].n;
			}
			
			if (tomb.HasField ("exp")) {
				_tombstone.Exp = tomb ["exp"].n;
			}
					
			if (tomb.HasField ("equips")) {
				JSONObject equips = tomb ["equips"];
				
				if (equips.Count > 0) {
					for (int i = 0; i < equips.Count; i++) {
						JSONObject equip = equips [i];
					
						if (equip != null) {
							_tombstone.Equips.Add (EquipmentGenerator.GetInstance ().LoadEquipment (equip));
						}
					}
				}
			}

		}
	}
	
	/// <summary>
	/// Writes the same field names that LoadTombstone reads; tombstone.Equips is iterated, so it
	/// has to be non-null.
	/// </summary>
	public void SaveTombstone (Tombstone tombstone)
	{
		JSONObject json = new JSONObject ();
		json.AddField ("map", tombstone.MapIndex);
		json.AddField ("posx", tombstone.PosX);
		json.AddField ("posy", tombstone.PosY);
		json.AddField ("gold", tombstone.Gold);
		json.AddField ("exp", tombstone.Exp);
		JSONObject equips = new JSONObject (JSONObject.Type.ARRAY);
		
		for (int i = 0; i < tombstone.Equips.Count; i++) {
			JSONObject equipJson = EquipmentGenerator.GetInstance ().SaveEquipment (tombstone.Equips [i], false);
			equips.Add (equipJson);
		}
		
		json.AddField ("equips", equips);
		
		WriteString ("tombstone", json.ToString ());
	}
	
	public void DeleteTombstone ()
	{
		DeleteKey ("tombstone");
		_tombstone = null;
	}
	
	/// <summary>
	/// bag_state lists the occupied positions, and each position's item lives in
	/// "bag_item&lt;pos&gt;". An itemtype of 1, or no itemtype, is loaded as equipment and 2 as a
	/// consumable; any other type is skipped. Each non-empty position goes through int.Parse to
	/// become the bag slot.
	/// </summary>
	void LoadBag ()
	{
		if (!HasKey ("bag_state")) {
			return;
		}
		
		string index_string = ReadString ("bag_state");
		List<string> index_list = Utils.StringToList (index_string);
		foreach (string pos in index_list) {
			if (pos == string.Empty) {
				continue;
			}
			
 			string str = ReadString ("bag_item" + pos);
			
			JSONObject json = new JSONObject (str);
			
			int type = 1;
			if (json.HasField ("itemtype")) {
				type = (int)json ["itemtype"].n;
			}
			
			ItemBase item = null;
			
			if (type == 1) {
				item = EquipmentGenerator.GetInstance ().LoadEquipment (json);
			} else if (type == 2) {
				item = ConsumeItemGenerator.GetInstance ().Load (json);
			} else {
				continue;
			}
			
			BagControl.Instance.AddItem (item, int.Parse (pos), true);
		}
	}
	
	/// <summary>
	/// A null item removes pos from the index and deletes its record. Otherwise pos is added once
	/// and the item is serialized; an item that is neither Equipment nor ConsumeItem changes only
	/// the index.
	/// </summary>
	public void SaveBag (string pos, ItemBase itemBase)
	{
		string index_string = ReadString ("bag_state");
		List<string> index_list = Utils.StringToList (index_string);
		
		
		if (itemBase == null) {
			if (index_list.Contains (pos)) {
				index_list.Remove (pos);
			}
			
			if (HasKey ("bag_item" + pos)) {
				DeleteKey ("bag_item" + pos);	
			}
			WriteString ("bag_state", Utils.ListToString (index_list));
		} else {
			if (!index_list.Contains (pos)) {
				index_list.Add (pos);
			}
			WriteString ("bag_state", Utils.ListToString (index_list));
			
			if (itemBase is Equipment) {
				WriteString ("bag_item" + pos, EquipmentGenerator.GetInstance ().SaveEquipment (itemBase as Equipment, true).ToString ());
			} else if (itemBase is ConsumeItem) {
				WriteString ("bag_item" + pos, ConsumeItemGenerator.GetInstance ().Save (itemBase as ConsumeItem, true).ToString ());
			}
		}
	}
	
	/// <summary>
	/// Pets are stored without the slot prefix, so all slots share them. SetPet is called even with
	/// an empty list, and the saved current index is applied only when it falls in 0..Count-1.
	/// </summary>
	public void LoadPet ()
	{
		List<Pet> pets = new List<Pet> ();
		
		string pet_state = ReadString ("pet_state", string.Empty, false);
		if (pet_state != string.Empty) {
			JSONObject allPetJson = new JSONObject (pet_state);
			
			JSONObject petsJson = allPetJson ["pets"];
			if (petsJson.Count > 0) {
				for (int i = 0; i < petsJson.Count; i++) {
					JSONObject onePetJson = petsJson [i];
					Pet pet = Pet.LoadPet (onePetJson);
					pets.Add (pet);
				}
			}
		}
		
		MapControl.Instance.SetPet (pets);
		
		int cur_pet = ReadInt ("cur_pet_index", -1, false);
		if (cur_pet >= 0 && cur_pet < pets.Count) {
			MapControl.Instance.SetCurPet (cur_pet, false);
		}
		
	}
	
	/// <summary>
	/// Writes the array under "pets", the field that LoadPet reads, and stores the current index
	/// beside it.
	/// </summary>
	public void SavePet (List<Pet> pets, int cur_pet)
	{
		JSONObject allPetJson = new JSONObject ();
		JSONObject pets_json = new JSONObject (JSONObject.Type.ARRAY);
		foreach (Pet pet in pets) {
			JSONObject petJson = Pet.SavePet (pet);
			
			pets_json.Add (petJson);
		}
		
		allPetJson.AddField ("pets", pets_json);
		
		WriteString ("pet_state", allPetJson.ToString (), false);
		WriteInt ("cur_pet_index", cur_pet, false);
	}
	
	/// <summary>
	/// Follows the same index-plus-record scheme as SaveBag, but with shared keys: a null JSON
	/// removes the index and its record, and any other value adds the index once and writes the
	/// record.
	/// </summary>
	public void SaveGuard (JSONObject guardJson, string index)
	{
		string index_string = ReadString ("guardianspirit_state", string.Empty, false);
		List<string> index_list = Utils.StringToList (index_string);
		
		if (guardJson == null) {
			if (index_list.Contains (index)) {
				index_list.Remove (index);
			}
			
			if (HasKey ("guardianspirit_" + index, false)) {
				DeleteKey ("guardianspirit_" + index, false);
			}
				
			WriteString ("guardianspirit_state", Utils.ListToString (index_list), false);
		} else {
			if (!index_list.Contains (index)) {
				index_list.Add (index);
			}
			WriteString ("guardianspirit_state", Utils.ListToString (index_list), false);
			
			WriteString ("guardianspirit_" + index, guardJson.ToString (), false);
		}
	}
	
	/// <summary>
	/// Empty ids left over from parsing the list are skipped; each remaining record is passed to
	/// GuardianSpiritManager.
	/// </summary>
	public void LoadGuards ()
	{
		string index_string = ReadString ("guardianspirit_state", string.Empty, false);
		List<string> index_list = Utils.StringToList (index_string);

		foreach (string index in index_list) {
			if (index == string.Empty) {
				continue;
			}
			
			string guard_str = ReadString ("guardianspirit_" + index, string.Empty, false);
			JSONObject guard_json = new JSONObject (guard_str);
			
			if (guard_json != null) {
				GuardianSpiritManager.Instance.Load (guard_json);
			}
		}
	}
	
	/// <summary>
	/// The dream JSON is read only when "indream" is above 0 and the stored string is not empty.
	/// </summary>
	public void LoadDream()
	{
		_initIsIndream = (ReadInt ("indream") > 0 ? true : false );
		
		if(_initIsIndream)
		{
			string dream = ReadString ("dream_all");
			if(dream != string.Empty)
			{
				JSONObject json = new JSONObject(dream);
				DreamControl.Instance.LoadDream(json);
			}
		}
	}
	
	/// <summary>
	/// Writes the dream snapshot only while a dream is active; otherwise it just clears the flag
	/// and leaves any old "dream_all" record in place.
	/// </summary>
	public void SaveDream()
	{
		if(DreamControl.Instance.InDream())
		{
        	JSONObject json = DreamControl.Instance.SaveDream();
			WriteString ("dream_all", json.ToString());
			WriteInt ("indream", 1);
		}
		else
		{
			WriteInt ("indream", 0);
		}
	}
	
	public int GetMohunCount ()
	{
		return ReadInt ("mohun_count", 0, false);
	}
	
	/// <summary>
	/// Takes a signed delta. A result below zero shows a tip and leaves storage unchanged: with 3
	/// stored, AddMohun(-5) returns false. The count is shared by all slots.
	/// </summary>
	public bool AddMohun (int count)
	{
		int mohun_count = ReadInt ("mohun_count", 0, false);
		if (mohun_count + count < 0) {
			Utils.Instance.ShowTip (Localization.Get ("tip_no_mohun"));
			return false;
		}
			
		mohun_count += count;
			
		WriteInt ("mohun_count", mohun_count, false);
		return true;
	}
	
	public int GetBreadCount ()
	{
		return ReadInt ("bread_count", 0, false);
	}
	
	/// <summary>
	/// Works like AddMohun with a shared bread count.
	/// </summary>
	public bool AddBread (int count)
	{
		int bread_count = ReadInt ("bread_count", 0, false);
		if (bread_count + count < 0) {
			Utils.Instance.ShowTip (Localization.Get ("tip_no_bread"));
			return false;
		}
		
		bread_count += count;
		
		WriteInt ("bread_count", bread_count, false);
		return true;
	}	
	
	public int GetExpBookCount ()
	{
		return ReadInt ("exp_book_count", 0);
	}
	
	/// <summary>
	/// Works like AddMohun, but the exp book count is stored per slot.
	/// </summary>
	public bool AddExpBook (int count)
	{
		int expbook_count = ReadInt ("exp_book_count", 0);
		if (expbook_count + count < 0) {
			Utils.Instance.ShowTip (Localization.Get ("tip_no_expbook"));
			return false;
		}
		
		expbook_count += count;
		
		WriteInt ("exp_book_count", expbook_count);
		return true;
	}
	
	/// <summary>
	/// For each slot 0..5 the stored code means: 0 or more is a hufu type placed in an unlocked
	/// slot, -1 is an unlocked empty slot, and -100 is a locked slot. A missing field or any other
	/// negative value leaves the slot as it is.
	/// </summary>
	public void LoadHuFu ()
	{
		string str = ReadString ("hufu_state");
		if (str != string.Empty) {
			JSONObject json = new JSONObject (str);
			
			for (int i = 0; i<=5; i++) {
				if(json.HasField ("hufu"+i+"_state"))
				{
					int hufutype = (int)json ["hufu"+i+"_state"].n;
					if(hufutype >= 0)
					{
						MapControl.Instance.SetHuFuUnlocked(i, true);
						
						MapControl.Instance.AddHuFu(HuFu.Load(hufutype), 0f, i);
					}
					else if(hufutype == -100)
					{
						MapControl.Instance.SetHuFuUnlocked(i, false);
					}
					else if(hufutype == -1)
					{
						MapControl.Instance.SetHuFuUnlocked(i, true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs as a coroutine so the snapshot can wait for the delay before reading hufu states.
	/// </summary>
	public void SaveHuFu (float delay)
	{
		StartCoroutine (SaveHuFuAsyc (delay));
	}
	
	/// <summary>
	/// Uses the codes that LoadHuFu reads. The locked test comes first, so a locked slot is saved
	/// as -100 even if it holds a hufu.
	/// </summary>
	System.Collections.IEnumerator SaveHuFuAsyc (float delay)
	{
		
		if (delay > 0f) {
			yield return new WaitForSeconds (delay);
		}
		JSONObject hufus = new JSONObject ();
		for (int i = 0; i<=5; i++) {
			if(MapControl.Instance._hufu_states[i]._locked)
			{
				hufus.AddField ("hufu"+i+"_state", -100);
			}
			else if (MapControl.Instance._hufu_states [i].GetHuFu () == null) {
				hufus.AddField ("hufu"+i+"_state", -1);
			} else {
				hufus.AddField ("hufu"+i+"_state", (int)MapControl.Instance._hufu_states [i].GetHuFu ()._type);
			}
		}
		
		WriteString ("hufu_state", hufus.ToString ());
	}
	
	/// <summary>
	/// Returns the first free position in the order 5, 6, 7, 1, 2, or -1 when all five are taken;
	/// heroes at other positions do not count.
	/// </summary>
	public int GetNextValidHeroPos()
	{
		bool is_pos_5_empty = true;
		bool is_pos_6_empty = true;
		bool is_pos_7_empty = true;
		bool is_pos_1_empty = true;
		bool is_pos_2_empty = true;
		
		foreach (CharBase hero in Instance._heros) {
			if (hero._state._position == 1) {
				is_pos_1_empty = false;
			} else if (hero._state._position == 2) {
				is_pos_2_empty = false;
			} else if (hero._state._position == 5) {
				is_pos_5_empty = false;
			} else if (hero._state._position == 6) {
				is_pos_6_empty = false;
			} else if (hero._state._position == 7) {
				is_pos_7_empty = false;
			}
		}
		
		if(is_pos_5_empty)
		{
			return 5;
		}
		
		if(is_pos_6_empty)
		{
			return 6;
		}
		
		if(is_pos_7_empty)
		{
			return 7;
		}
		
		if(is_pos_1_empty)
		{
			return 1;
		}
		
		if(is_pos_2_empty)
		{
			return 2;
		}
		
		return -1;
	}
	
	/// <summary>
	/// The average is taken before this hero is unlocked, so the hero is not counted in it. That
	/// average is capped at 30 and gives level-1 skill points: an average of 42 becomes level 30
	/// with 29 points.
	/// </summary>
	public void UnlockHero (int i)
	{
		CharState state = Instance._heros [i]._state;
		if (state._unlocked) {
			return;
		}
		
		state._level = GetHeroAvgLevel ();
		state._level = Mathf.Min (30, state._level);
		state._skill_point = state._level-1;
		state._unlocked = true;
		state._position = GetNextValidHeroPos();
		_heros [i].SetupState (state);
		
		_heros [i].SetHp (_heros [i]._charAttribute.Hp_max ());
		_heros [i].SetMp (_heros [i]._charAttribute.Mp_max ());
		_heros[i].SetEp (100);
		SaveHeroState (i, false);
		
		MapControl.Instance.RefreshMapHeroState ();
		// Records a store purchase in the shared key only for hero index 5 and above, except index
		// 8.
		if (i >= 5 && i != 8) {
			WriteInt ("StoreBuy_Hero" + i, 1, false);
		}
	}
	
	/// <summary>
	/// Rebuilds one hero from up to five records: hero&lt;i&gt;_state (unlock, position, death,
	/// wolf form, skill levels, auto battle), hero&lt;i&gt;_level, hero&lt;i&gt;_attr,
	/// hero&lt;i&gt;_equip_0..7 and hero&lt;i&gt;_guard.
	/// </summary>
	void LoadHeroState (int i)
	{
		bool firstLoad = false;
		
		string heroStr = "hero" + i;
		CharState state = _heros [i]._state;
		state._char_index = i;
		// The hero starts locked; only the stored state record or the first-load default below can
		// unlock it.
		state._unlocked = false;
		
		if (HasKey ("hero" + i + "_state")) {
			string str = ReadString (heroStr + "_state");
			
			JSONObject json = new JSONObject (str);
			
			if(json.HasField ("unlocked"))
			{
				state._unlocked = (int)json ["unlocked"].n == 1 ? true : false;
			}
			
			if (json.HasField ("state")) {
				state._state = (int)json ["state"].n;
			}
			
			if(json.HasField ("position"))
			{
				state._position = (int)json ["position"].n;
			}
			
			if (json.HasField ("isdead")) {
				if(json["isdead"].b == true)
					_heros [i].SetDead (true);
			}
			
			float wolf_hp = 0f;
			if(json.HasField ("wolfHpPercent"))
			{
				wolf_hp = json ["wolfHpPercent"].f;
			}
			
			if(json.HasField ("iswolf"))
			{
				if (json ["iswolf"].b) {
					(_heros [i] as HeroBase).SetWolf (true, wolf_hp, false);
				}
			}
			
			for (int s = 0; s < _heros [i]._skillTree._skillList.Count; s++) {
				if (json.HasField ("skill" + s + "level")) {
					_heros [i]._skillTree._skillList [s]._currentLevel = (int)json ["skill" + s + "level"].n;
				}
			}
			
			if(json.HasField ("autobattle"))
			{
				_heros [i]._skillTree.SetAutoBattleSetting (json ["autobattle"].str);
			}
			
			
			
		}
		
		// The level record is read only for unlocked heroes; a locked hero, or one with no level
		// record, takes the first-load branch.
		if(state._unlocked && HasKey (heroStr + "_level")) {
			
			
			string levelStr = ReadString (heroStr + "_level");
			
			
			JSONObject lvjson = new JSONObject (levelStr);
			
			if (lvjson.HasField ("level")) {
				state._level = (int)lvjson ["level"].n;	
			}
			
			if (lvjson.HasField ("exp")) {
				state._exp = (int)lvjson ["exp"].n;	
			}
			
			if (lvjson.HasField ("skillpoint")) {
				state._skill_point = (int)lvjson ["skillpoint"].n;	
			}
			
			if (lvjson.HasField ("hp")) {
				state._hp = lvjson ["hp"].f;	
			}
			
			if (lvjson.HasField ("mp")) {
				state._mp = lvjson ["mp"].f;	
			}
			
			if(lvjson.HasField ("ep"))
			{
                state._ep = lvjson ["ep"].f;
            }

			// A stored level above the current cap sets the shared cheat flag.
			if (state._level > _maxLevel) {
				WriteInt ("cheat", 1, false);	
			}

		} else {
			// Because the test is i <= 0, only hero 0 gets default unlocking here, at position 1.
			firstLoad = true;
			
			if (i <= 0) {
				state._unlocked = true;
				switch (i) {
				case 0:
					state._position=1;
					break;
				case 1:
					state._position=5;
					break;
				case 2:
					state._position=6;
					break;
				case 3:
					state._position=7;
					break;
				case 4:
					state._position=2;
					break;
				default:
					state._position=i;break;
				}
			}
		}
		
		if (_test_all_skill) {
			for (int s = 0; s < _heros [i]._skillTree._skillList.Count; s++) {
				_heros [i]._skillTree._skillList [s]._currentLevel = 20;
				_heros [i]._state._skill_point = 0;
				_heros [i]._state._unlocked = true;
				_heros [i]._state._level = 10;
			}
		}
		
		if (HasKey (heroStr + "_attr")) {
			string attrStr = ReadString (heroStr + "_attr");
			
			JSONObject attrJson = new JSONObject (attrStr);
			if (attrJson.HasField ("attack")) {
				_heros [i]._charItemAttribute._attack = attrJson ["attack"].n;	
			}
			
			if (attrJson.HasField ("attack_magic")) {
				_heros [i]._charItemAttribute._attack_magic = attrJson ["attack_magic"].n;	
			}
			
			if (attrJson.HasField ("def")) {
				_heros [i]._charItemAttribute._def = attrJson ["def"].n;	
			}
			
			if (attrJson.HasField ("def_magic")) {
				_heros [i]._charItemAttribute._def_magic = attrJson ["def_magic"].n;	
			}
			
			if (attrJson.HasField ("hp")) {
				_heros [i]._charItemAttribute._hp = attrJson ["hp"].n;	
			}
			
			if (attrJson.HasField ("mp")) {
				_heros [i]._charItemAttribute._mp = attrJson ["mp"].n;	
			}
			
		}
		
		// Cleared first so the keyed Add calls below start from an empty collection when a hero is
		// loaded again.
		state._equipments.Clear ();
		
		for (int j = 0; j < 8; j++) {
			if (HasKey (heroStr + "_equip_" + j)) {
				string equipstr = ReadString (heroStr + "_equip_" + j);
				
				JSONObject json = new JSONObject (equipstr);
				if (json != null) {
					Equipment equip = EquipmentGenerator.GetInstance ().LoadEquipment (json);
					if (equip != null) {
						state._equipments.Add (j, equip);
					}
				}
			}
		}
		
		// Links the hero to the loaded guard whose _index matches the stored value and marks the
		// guard with this hero; if none matches, the hero has no guard.
		if(HasKey(heroStr+"_guard"))
		{
			int guard_index = ReadInt(heroStr+"_guard", -1);
			for(int j = 0; j< GuardianSpiritManager.Instance._guards.Count; j++)
			{
				GuardianSpirit guard = GuardianSpiritManager.Instance._guards[j];
				if(guard._index == guard_index)
				{
					guard._hero_index = state._char_index;
					state._guard = guard;
					break;
				}
			}
		}
		
		// On a first load of an unlocked hero, SetupState runs first so Hp_max and Mp_max are
		// computed before hp and mp are filled; the result is saved at once.
		_heros [i].SetupState (state);
		if (firstLoad && _heros [i]._state._unlocked) {
			_heros [i].SetHp (_heros [i]._charAttribute.Hp_max ());
			_heros [i].SetMp (_heros [i]._charAttribute.Mp_max ());
			_heros[i].SetEp (100);
			SaveHeroState (i, false);		
		}
	}
	
	/// <summary>
	/// Writes the six item attribute fields that LoadHeroState reads back from hero&lt;i&gt;_attr.
	/// </summary>
	public void SaveHeroAttribute (int i)
	{
		string heroStr = "hero" + i;
		
		JSONObject attrJson = new JSONObject ();
		attrJson.AddField ("attack", _heros [i]._charItemAttribute._attack);
		attrJson.AddField ("attack_magic", _heros [i]._charItemAttribute._attack_magic);
		attrJson.AddField ("def", _heros [i]._charItemAttribute._def);
		attrJson.AddField ("def_magic", _heros [i]._charItemAttribute._def_magic);
		attrJson.AddField ("hp", _heros [i]._charItemAttribute._hp);
		attrJson.AddField ("mp", _heros [i]._charItemAttribute._mp);
		
		WriteString (heroStr + "_attr", attrJson.ToString ());
	}
	
	//save hero level, exp , skillpoint, hp, mp		
	public void SaveHeroState (int i, bool only_exp)
	{
		// With only_exp true, just the hero<i>_level record is written; with false, hero<i>_state
		// is written too.
		string heroStr = "hero" + i;
		CharState state = _heros [i]._state;
		JSONObject json = new JSONObject ();
		json.AddField ("level", state._level);
		json.AddField ("exp", state._exp);
		json.AddField ("skillpoint", state._skill_point);
		json.AddField ("hp", state._hp);
		json.AddField ("mp", state._mp);
		json.AddField ("ep", state._ep);
		WriteString (heroStr + "_level", json.ToString ());
		
		if (!only_exp) {
			json = new JSONObject ();
			json.AddField ("unlocked", (state._unlocked? 1: 0));
			json.AddField ("state", state._state);
			json.AddField ("isdead", _heros [i].IsDead ());
			json.AddField ("iswolf", _heros [i]._state._isWolf);
			json.AddField ("wolfHpPercent", _heros [i]._state._wolfHpPercent);
			json.AddField("position", state._position);
			json.AddField("autobattle", _heros[i]._skillTree.GetAutoBattleSkillList());
			
			for (int s = 0; s < _heros [i]._skillTree._skillList.Count; s++) {
				json.AddField ("skill" + s + "level", _heros [i]._skillTree._skillList [s]._currentLevel);
			}
			
			WriteString (heroStr + "_state", json.ToString ());
		}
	}
	
	/// <summary>
	/// Only the guard's _index is stored; LoadHeroState turns it back into a guard object.
	/// </summary>
	public void SaveHeroGuard (int i, GuardianSpirit guard)
	{
		string heroStr = "hero" + i;
		if (guard == null) {
			DeleteKey (heroStr + "_guard");
		} else {
			WriteInt (heroStr + "_guard", guard._index);
		}
	}
	
	/// <summary>
	/// A null equipment deletes that position's record instead of writing it.
	/// </summary>
	public void SaveHeroEquipment (int i, int pos, Equipment equipment)
	{
		string heroStr = "hero" + i;
		if (equipment == null) {
			DeleteKey (heroStr + "_equip_" + pos);
		} else {
			
			JSONObject json = EquipmentGenerator.GetInstance ().SaveEquipment (equipment, false);
			WriteString (heroStr + "_equip_" + pos, json.ToString ());
		}
	}
	
	/// <summary>
	/// Refuses results below zero and clamps at 1000000000: 999999000 plus 5000 gives 1000000000.
	/// </summary>
	public bool AddGold (int count)
	{
		if ((int)_gold + count < 0) {
			Utils.Instance.ShowTip (Localization.Get ("tip_no_gold"));
			return false;
		}
		if ((int)_gold + count >= 1000000000) {
			_gold = 1000000000;
		} else {
			_gold += count;
		}
		
		WriteInt ("gold", _gold);
		
		_gold_label.text = Utils.GetNumberStr (_gold, false);
		return true;
	}
	
	/// <summary>
	/// The share day is a shared key, separate from any slot.
	/// </summary>
	public static int GetLastShareDay(){
		return ReadInt("lastshare", 0, false);
	}
	public static void SetLastShareDay(int day){
		WriteInt("lastshare", day, false);
	}
	/// <summary>
	/// Changes only the stored shared value; _diamond and its label stay as they are until
	/// LoadAllData reads the key again.
	/// </summary>
	public static void AddDiamondDirect(int count){
		int diamond_count = ReadInt ("diamond", 0, false);
		
		diamond_count += count;
			
		WriteInt ("diamond", diamond_count, false);
	}

	public bool AddDiamond (int count)
	{
		if (count < 0 && IsCheat ()) {
			_diamond = -88;
			Utils.Instance.ShowTip (Localization.Get ("tip_max_diamond"));
			WriteInt ("diamond", _diamond, false);
			_diamond_label.text = _diamond.ToString ();
			
			return false;
		}
		
		
		// When the balance is too low, the buy-diamond dialog opens instead of a tip.
		if ((int)_diamond + count < 0) {
			Utils.Instance.ShowBuyDiamondDlg();
			return false;
		}
		
		_diamond += count;
		
		WriteInt ("diamond", _diamond, false);
		
		_diamond_label.text = _diamond.ToString ();
		return true;
	}
	
	/// <summary>
	/// Refuses results below zero and updates no UI; AddTrainLevel follows the same rule.
	/// </summary>
	public bool AddBossLevel (int count)
	{
		if (_bossLevel + count < 0) {
			return false;
		}
		
		_bossLevel += count;
		WriteInt ("bossLevel", _bossLevel);
		return true;
	}
	
	public bool AddTrainLevel (int count)
	{
		if (_trainLevel + count < 0) {
			return false;
		}
		_trainLevel += count;
		WriteInt ("trainLevel", _trainLevel);
		return true;
	}
	
	/// <summary>
	/// Only moves forward unless forceClear is set: with 5 stored, SetMapClear(3) changes nothing.
	/// </summary>
	public void SetMapClear (int mapclear, bool forceClear = false)
	{
		if (forceClear||mapclear > _map_clear) {
			_map_clear = mapclear;
			WriteInt ("map_clear", _map_clear);
		}
	}
	
	/// <summary>
	/// Unlike SetMapClear, it writes the value whether or not it is lower.
	/// </summary>
	public void SetLastMapIndex (int mapindex)
	{
		_last_map_index = mapindex;
		
		WriteInt ("last_map_index", _last_map_index);
	}
	
	//完全补满药瓶个数
	public void FullBottle ()
	{
		_recover_bottle_count = _recover_bottle_count_max;

		WriteInt ("recovercount", _recover_bottle_count);//写入数据

		_recover_bottle_label.text = _recover_bottle_count + "/" + _recover_bottle_count_max;//更新界面显示
	}
	
	/// <summary>
	/// Takes a signed count, so using one bottle is UseRecoverBottle(-1).
	/// </summary>
	public bool UseRecoverBottle (int count)
	{
		if (_recover_bottle_count + count < 0) {
			Utils.Instance.ShowTip (Localization.Get ("tip_no_recover_potion"));
			return false;
		}
		
		_recover_bottle_count += count;

		WriteInt ("recovercount", _recover_bottle_count);
		
		_recover_bottle_label.text = _recover_bottle_count + "/" + _recover_bottle_count_max;
		return true;
	}

	#endregion
	
	#region 一些数据辅助运算
	void Update ()
	{

	}
	
	/// <summary>
	/// Integer mean over unlocked heroes: levels 10, 11 and 13 give 11.
	/// </summary>
	public int GetHeroAvgLevel ()
	{
		int all_hero_level = 0;
		int ct = 0;
		foreach (CharBase hero in Instance._heros) {
			if (hero._state._unlocked) {
				all_hero_level += hero._state._level;
				ct++;
			}
		}
		
		return all_hero_level / ct;
	}
	
	/// <summary>
	/// Looks at every hero, locked or not.
	/// </summary>
	public int GetHeroMaxLevel ()
	{
		int level = 0;
		foreach (CharBase hero in Instance._heros) {
			if (hero._state._level > level) {
				level = hero._state._level;
			}
		}
		return level;
	}
	
	/// <summary>
	/// Each hero's gs is truncated to int before it is added.
	/// </summary>
	public int GetAllHeroPower ()
	{
		int gs = 0;
		foreach (CharBase hero in Instance._heros) {
			if (hero._state._unlocked) {
				gs += (int)hero._charAttribute._gs;
			}
		}
		return gs;
	}
	
	/// <summary>
	/// A slot is in use when its state key is 1. The text shows last_map_index + 1, and a missing
	/// index defaults to 1, so it shows 2.
	/// </summary>
	public static string GetSaveSlotContent (int index)
	{
		if (ReadInt ("slot_" + index + "_state", 0, false) != 1) {
			return Localization.Get ("ui_unused");
		}
		
		string content = Localization.Get ("ui_under") + (ReadInt ("slot_" + index + "_last_map_index", 1, false) + 1) + Localization.Get ("ui_under_end");
		
		return content;
	}
	
	public static bool IsSaveSlotEmpty (int index)
	{
		if (ReadInt ("slot_" + index + "_state", 0, false) == 1) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// An empty prefix means the current slot; a full "slot_&lt;n&gt;_" prefix reaches any slot.
	/// </summary>
	public static void SetSaveVersion (int version, string prefix = "")
	{
		if (prefix == string.Empty) {
			prefix = _slot_prefix;
		}
		WriteInt ( prefix + "save_version", version, false);
	}
	
	public static int GetSaveVersion ()
	{
		return ReadInt ("save_version", 0, true);
	}
	
	/// <summary>
	/// Stamps the current version only on a slot that is still empty, then marks the slot used and
	/// stores the current date and time as its label text.
	/// </summary>
	public static void SetupCurSaveSlot ()
	{
		int index = GetCurSaveSlot ();
		if (IsSaveSlotEmpty (index)) {
			SetSaveVersion (_save_version, "slot_" + index + "_");
		}
		
		WriteInt ("slot_" + index + "_state", 1, false);
		WriteString ("slot_" + index + "_state_content", DateTime.Now.ToShortDateString () + "\r\n" + DateTime.Now.ToShortTimeString (), false);
	}
	
	/// <summary>
	/// Deletes per-slot progress for hero indices 0..29 and bag positions 0..199. The slot's state,
	/// save_version and tombstone keys survive, and DeleteSaveSlot removes those too. Keys without
	/// a slot prefix, such as diamonds, pets and guards, are not touched.
	/// </summary>
	public static void ClearSaveSlot (int index)
	{
		string prefix = "slot_" + index + "_";
		
		DeleteKey (prefix + "zhoumu", false);
		DeleteKey (prefix + "hasmapkey", false);
		DeleteKey (prefix + "game_progress", false);
		DeleteKey (prefix + "gold", false);
		DeleteKey (prefix + "map_clear", false);
		DeleteKey (prefix + "last_map_index", false);
		DeleteKey (prefix + "trainLevel", false);
		DeleteKey (prefix + "bossLevel", false);
		
		DeleteKey (prefix + "recovercount", false);
		DeleteKey (prefix + "recovercountmax", false);
		
		DeleteKey (prefix + "firstgift", false);
		DeleteKey (prefix + "hasshow_commentgift_104", false);
		
		DeleteKey (prefix + "hufu_state", false);
		for (int i = 0; i<30; i++) {
			string heroStr = "hero" + i;
			
			DeleteKey (prefix + heroStr + "_level", false);
			DeleteKey (prefix + heroStr + "_state", false);
			DeleteKey (prefix + heroStr + "_attr", false);
        
			for (int j = 0; j < 8; j++) {
				DeleteKey (prefix + heroStr + "_equip_" + j, false);
			}
			
			DeleteKey (prefix + heroStr + "_guard", false);
		
		}
		
		DeleteKey (prefix + "bag_state", false);
		for (int j = 0; j < 200; j++) {
			DeleteKey (prefix + "bag_item" + j, false);
		}
		DeleteKey (prefix + "chest_opened", false);
		DeleteKey (prefix + "boss_killed", false);
		DeleteKey (prefix + "door_opened", false);
		
		DeleteKey (prefix + "kill_enemy_count", false);
		
		DeleteKey (prefix + "dream_all", false);
		DeleteKey (prefix + "indream", false);
		DeleteKey (prefix + "exp_book_count", false);
		DeleteKey (prefix + "open_dream", false);

	}
	
	/// <summary>
	/// Clears this slot's bag storage only; BagControl's in-memory items are left as they are.
	/// </summary>
	public void ClearBag ()
	{
		DeleteKey ("bag_state");
		for (int j = 0; j < 200; j++) {
			DeleteKey ("bag_item" + j);
		}
	}
	
	public static void DeleteSaveSlot (int index)
	{
		string prefix = "slot_" + index + "_";
		DeleteKey (prefix + "state", false);
		DeleteKey (prefix + "save_version", false);
		DeleteKey (prefix + "tombstone", false);
		
		ClearSaveSlot (index);
	}
	
	/// <summary>
	/// Stored in a shared key, and Start reads it once to build _slot_prefix, so changing it has no
	/// effect on prefixed keys until Start runs again.
	/// </summary>
	public static void SetCurSaveSlot (int index)
	{
		WriteInt ("CurSaveSlotIndex", index, false);
	}
	
	public static int GetCurSaveSlot ()
	{
		return ReadInt ("CurSaveSlotIndex", 0, false);
	}
	
	public static bool IsHardCore ()
	{
		return true;
	}
	
	/// <summary>
	/// Builds the full slot key itself, so the flag is per slot although has_prefix is false.
	/// </summary>
	public static void SetDead (bool dead)
	{
		string prefix = "slot_" + GetCurSaveSlot () + "_";
		WriteInt (prefix + "isdead", dead ? 1 : 0, false);
	}
	
	public static bool IsDead ()
	{
		string prefix = "slot_" + GetCurSaveSlot () + "_";
		return ReadInt (prefix + "isdead", 0, false) > 0;
	}
	
	/// <summary>
	/// The first gift flag is per slot, while the pet flags below are shared by all slots.
	/// </summary>
	public bool IsGotFirstGift ()
	{
		return ReadInt ("firstgift", 0, true) == 1;
	}
	
	public void SetGotFirstGift ()
	{
		WriteInt ("firstgift", 1, true);
	}
	
	public bool IsGotFirstPet ()
	{
		return ReadInt ("firstpet", 0, false) == 1;
	}
	
	public bool IsGotSecondPet ()
	{
		return ReadInt ("secondpet", 0, false) == 1;
	}
	
	public void SetGotFirstPet ()
	{
		WriteInt ("firstpet", 1, false);
	}
	
	public void SetGotSecondPet ()
	{
		WriteInt ("secondpet", 1, false);
	}
	
	/// <summary>
	/// "Shown" is stored per slot and cleared by ClearSaveSlot; "got" is stored in a shared key.
	/// </summary>
	public bool HasShowCommentGift ()
	{
		return ReadInt ("hasshow_commentgift_104", 0, true) == 1 ;
	}
	
	public void SetHasShowCommentGift()
	{
		WriteInt ("hasshow_commentgift_104", 1, true);
	}
	
	public bool HasGotCommentGift ()
	{
		return ReadInt ("hasgot_commentgift_104", 0, false) == 1 ;
	}
	
	public void SetHasGotCommentGift()
	{
		WriteInt ("hasgot_commentgift_104", 1, false);
	}
		
	/// <summary>
	/// Sound and music default to on when no key exists.
	/// </summary>
	public bool IsSoundOn ()
	{
		return ReadInt("soundon", 1, false) > 0;
	}
	
	public void SetSoundOn (bool on)
	{
		WriteInt ("soundon", on ? 1 : 0, false);
	}
	
	public bool IsMusicOn ()
	{
		return ReadInt("musicon", 1, false) > 0;
	}
	
	public void SetMusicOn (bool on)
	{
		WriteInt ("musicon", on ? 1 : 0, false);
	}

	public int ShowFreeDiamondPercent()
	{
		return 0;
	}
	
	public bool IsNeverShowFreeDiamondSetting ()
	{
		return false;
	}
	
	public void SetNeverShowFreeDiamond (bool never)
	{
		WriteInt ("neverfreediamond", never ? 1 : 0, false);
	}
	
	public bool HasControlSetting ()
	{
		return HasKey("controlsetting", false);
	}
		
	/// <summary>
	/// Reads storage only while the cache holds -1, defaulting to 3; SetControlSetting updates the
	/// storage and the cache together.
	/// </summary>
	public int GetControlSetting ()
	{
		if(_controlsetting==-1)
		{
			_controlsetting = ReadInt("controlsetting", 3, false);
		}
		return _controlsetting;
	}
	
	public void SetControlSetting (int controlsetting)
	{
		WriteInt ("controlsetting", controlsetting, false);
		_controlsetting = controlsetting;
	}

	/// <summary>
	/// Expects an index in 0..5, the bounds of the price array.
	/// </summary>
	public int GetUnlockHuFuPrice(int index)
	{
		return _unlock_hufu_slot_prices[index];
	}


	/// <summary>
	/// Saves with no delay. StartCoroutine runs the body until its first yield, and there is none
	/// when the delay is 0, so the save finishes before this call returns.
	/// </summary>
	public void UnlockHuFuSlot (int index)
	{
		MapControl.Instance.SetHuFuUnlocked(index, true);
		
		StartCoroutine(SaveHuFuAsyc(0f));
	}
	
	public int GetKillEnemyCount ()
	{
		return ReadInt ("kill_enemy_count");
	}
	
	/// <summary>
	/// Reads then writes the per-slot counter.
	/// </summary>
	public void AddKillEnemyCount (int count)
	{
		WriteInt ("kill_enemy_count", GetKillEnemyCount () + count);
	}
	
	public static int GetHighScore()
	{
		return ReadInt("HighScore", 0, false);
	}
	
	/// <summary>
	/// Stores only a higher score; the two dream record setters below follow the same rule.
	/// </summary>
	public void SetHighScore(int score)
	{
		if(score > GetHighScore())
		{
			WriteInt("HighScore", score, false);
		}
	}
	
	public static int GetDreamRecord_Level()
	{
		return ReadInt("DreamRecord_LevelCount", 0, false);
	}
	
	public void SetDreamRecord_Level(int level)
	{
		if(level > GetDreamRecord_Level())
		{
			WriteInt("DreamRecord_LevelCount", level, false);
		}
	}
	
	public static int GetDreamRecord_Kill()
	{
		return ReadInt("DreamRecord_KillCount", 0, false);
	}
	
	public void SetDreamRecord_Kill(int kill)
	{
		if(kill > GetDreamRecord_Kill())
		{
			WriteInt("DreamRecord_KillCount", kill, false);
		}
	}
	
	public bool GetIsAutoBattle()
	{
		return ReadInt("auto_battle", 0, false) == 1;
	}
	
	public void SetIsAutoBattle(bool is_autobattle)
	{
		WriteInt("auto_battle", is_autobattle? 1:0, false);
	}
	
	/// <summary>
	/// Stored per slot; SetOpenDream only ever writes 1, and ClearSaveSlot deletes the key.
	/// </summary>
	public bool IsOpenDream()
	{
		return ReadInt ("open_dream", 0, true) == 1;
	}
	
	public void SetOpenDream()
	{
		WriteInt ("open_dream", 1, true);
	}
	
	void LoadGiftCardState ()
	{
		string used_code = ReadString("giftcard_used", string.Empty, true);
		_giftcard_used = Utils.StringToList( used_code );
	}
	
	/// <summary>
	/// Checks only the list loaded for the current slot.
	/// </summary>
	public bool IsGiftCardUsed (string subcode)
	{
		if(_giftcard_used.Contains(subcode))
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Ignores a subcode that is already listed, then rewrites the whole list under the slot's
	/// "giftcard_used" key.
	/// </summary>
	public void SaveGiftCardState (string subcode)
	{
		if(!_giftcard_used.Contains(subcode))
		{
			_giftcard_used.Add(subcode);
		}
		
		WriteString ("giftcard_used", Utils.ListToString(_giftcard_used));
	}
	
	#endregion
}

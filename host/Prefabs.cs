// The host's stand-in for the game's prefabs and Resources content, in their plainest working
// form: the objects the code instantiates, the heroes, the enemies and the maps. No art is here
// (a blank texture where one is needed); names and texts are localisation keys.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Prefabs
{
	public const int HeroCount = 14;

	/// <summary>A template object carrying the components, their inspector fields filled.</summary>
	public static GameObject Template(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type type in components) {
			Inspector.Fill(Inspector.Add(go, type), 1);
		}
		Engine.MakePrefab(go);
		return go;
	}

	public static GameObject Tip()
	{
		return Template("tip", typeof(TipControl));
	}

	public static GameObject DamageShow()
	{
		return Template("damage_value", typeof(UILabel), typeof(DamageShowControl));
	}

	public static GameObject ItemDrop()
	{
		return Template("item_drop", typeof(ItemDropControl));
	}

	/// <summary>A drop that shows its count (bread, mohun, exp books): a label under it.</summary>
	public static GameObject CountDrop()
	{
		GameObject go = ItemDrop();
		Inspector.Make<UILabel>("count", go.transform);
		Engine.MakePrefab(go);
		return go;
	}

	public static GameObject BagItem()
	{
		return Template("bag_item", typeof(BagItemControl), typeof(BoxCollider));
	}

	public static GameObject Effect()
	{
		return Template("effect", typeof(EffectSingleTarget));
	}

	/// <summary>A floating number: a label under the template's root.</summary>
	public static GameObject LabelShow()
	{
		GameObject go = new GameObject("label_show");
		// The exp counters look for a label named "*Count*".
		Inspector.Make<UILabel>("Count", go.transform);
		Engine.MakePrefab(go);
		return go;
	}

	/// <summary>One attribute row: its "Text" and "Value" labels.</summary>
	public static GameObject AttrDetail()
	{
		GameObject go = new GameObject("attr_detail");
		Inspector.Make<UILabel>("Text", go.transform);
		Inspector.Make<UILabel>("Value", go.transform);
		Engine.MakePrefab(go);
		return go;
	}

	/// <summary>A bullet mark: its picture and its particles.</summary>
	public static GameObject Bullet()
	{
		GameObject go = new GameObject("bullet");
		go.AddComponent<UITexture>();
		Inspector.Make<ParticleSystem>("particles", go.transform);
		Engine.MakePrefab(go);
		return go;
	}

	/// <summary>"SkillEffects/*": the shows the battle and the buffers load from Resources.</summary>
	public static void RegisterResources()
	{
		Resources.Register("SkillEffects/BattlePet", Template("BattlePet", typeof(BattlePet)));
		Resources.Register("SkillEffects/BattleGuard", Template("BattleGuard", typeof(BattleGuard)));
		Resources.Register("SkillEffects/BattleHuFu", Template("BattleHuFu", typeof(BattleHuFu)));
		Resources.Register("SkillEffects/BuffMiFa", Template("BuffMiFa", typeof(BuffMiFa)));
		// The map player's walk: one blank frame.
		Resources.Register("SkillEffects/walk/0", new Texture2D(4, 4));
		Resources.Register("Maps/Map1", Floor(1));
		Resources.Register("Maps/Map2", Floor(2));
		Resources.Register("Maps/Map3", Final());
	}

	// ---------------------------------------------------------------- characters

	/// <summary>A skill object under the owner.</summary>
	public static SkillBase Skill(Transform parent, string name, SkillBase.SkillCastType cast, SkillBase.SkillType type,
		SkillBase.TargetType target, float value, float valueAddition, int manaCostBase, int currentLevel)
	{
		SkillBase skill = Inspector.Make<SkillBase>(name, parent);
		skill._name = name;
		skill._desc = name + "_desc";
		skill._descEnhance = string.Empty;
		skill._iconName = name;
		skill._castType = cast;
		skill._type = type;
		skill._effectType = SkillBase.SkillType.None;
		skill._targetType = target;
		skill._value = value;
		skill._valueAddition = valueAddition;
		skill._manaCostBase = manaCostBase;
		skill._currentLevel = currentLevel;
		skill._chanceBase = 100;
		skill._isMelee = true;
		skill.skillSound = string.Empty;
		skill.hitSound = string.Empty;
		skill._effect_obj = Effect();
		return skill;
	}

	/// <summary>An active attack skill and a passive attack bonus.</summary>
	static void SkillSet(CharBase c, string prefix, int level)
	{
		c._skillTree = c.gameObject.AddComponent<SkillTree>();
		c._skillTree._skillList.Add(Skill(c.transform, prefix + "_skill_0", SkillBase.SkillCastType.Active, SkillBase.SkillType.Phy_attack,
			SkillBase.TargetType.One_front_enemy, 120, 10, 5, level));
		c._skillTree._skillList.Add(Skill(c.transform, prefix + "_skill_1", SkillBase.SkillCastType.Passive, SkillBase.SkillType.Add_attack_percent,
			SkillBase.TargetType.Self, 10, 2, 0, level));
	}

	/// <summary>What CharBase's code touches on every character: its picture, bars, shows.</summary>
	static void CharParts(CharBase c)
	{
		c._charBasicAttribute = c.gameObject.AddComponent<CharBasicAttribute>();
		c._draw = Inspector.Make<UITexture>("Draw", c.transform).transform;
		c._hp_progress = Inspector.Make<UISprite>("hp_progress", c.transform).gameObject;
		c._mp_progress = Inspector.Make<UISprite>("mp_progress", c.transform).gameObject;
		c._atk_cd_progress = Inspector.Make<UISprite>("atk_cd_progress", c.transform).gameObject;
		c._ep_progress_control = Inspector.Make<EPProgressControl>("ep_progress", c.transform);
		c._ep_progress_control._tex_front = Inspector.Make<UITexture>("front", c._ep_progress_control.transform);
		c._ep_progress_control._tex_full = Inspector.Child(c._ep_progress_control.transform, "full");
		Inspector.Make<ParticleSystem>("particles", c._ep_progress_control._tex_full.transform);
		c._ep_progress_control._tex_full.SetActive(false);
		c._bullet_show_parent = Inspector.Child(c.transform, "bullets").transform;
		c._bullet_show_obj = Bullet();
		c._damage_value_show = DamageShow();
		c._atk_obj = Effect();
		c._atk_obj2 = Effect();
		c._img = new Texture2D(4, 4);
		c._desc = c._name + "_desc";
		c._unlock_require = string.Empty;
		c.hitSound = string.Empty;
	}

	/// <summary>Hero i of DataControl._heros (index == _char_index), under the battle's hero side.</summary>
	public static HeroBase Hero(int i, Transform parent)
	{
		GameObject go = new GameObject("Hero" + i);
		go.transform.parent = parent;
		HeroBase hero = go.AddComponent<HeroBase>();
		hero._char_index = i;
		hero._name = "hero_name_" + i;
		// The village's hire NPCs sell heroes 3, 5 and 7.
		hero._hire_price = (i == 3 || i == 5 || i == 7) ? 1000 * i : -1;
		CharParts(hero);
		SkillSet(hero, "hero" + i, 1);
		hero._skillTree._skillList[0]._learnLevel = 1;
		hero._skillTree._skillList[1]._learnLevel = 1;
		// A skill learned later: from level 11, one level more per rank.
		hero._skillTree._skillList.Add(Skill(hero.transform, "hero" + i + "_skill_2", SkillBase.SkillCastType.Active, SkillBase.SkillType.Magic_attack,
			SkillBase.TargetType.One_front_enemy, 100, 10, 8, 0));
		hero._skillTree._skillList[2]._learnLevel = 11;
		// The rage skill, cast from the action bar when the rage bar is full.
		hero._skillTree._skillList.Add(Skill(hero.transform, "hero" + i + "_skill_3", SkillBase.SkillCastType.Manual, SkillBase.SkillType.Phy_attack,
			SkillBase.TargetType.All_enemies, 150, 10, 0, 1));
		hero._skillTree._skillList[3]._learnLevel = 1;
		hero._head_icon = new Texture2D(4, 4);
		hero._basic_atk_icon = new Texture2D(4, 4);
		hero._img_deluyi = new Texture2D(4, 4);
		hero._img_wolf = new Texture2D(4, 4);
		hero._head_icon_deluyi = new Texture2D(4, 4);
		hero._head_icon_wolf = new Texture2D(4, 4);
		return hero;
	}

	/// <summary>
	/// An enemy prefab; grade scales its growth (1 plain, 2 strong, 4 boss-like); speed is its
	/// base speed (a hero's is 100).
	/// </summary>
	public static GameObject Enemy(string name, float grade, bool boss = false, float speed = 100)
	{
		GameObject go = new GameObject(name);
		EnemyBase enemy = go.AddComponent<EnemyBase>();
		enemy._name = name;
		enemy._isBoss = boss;
		CharParts(enemy);
		CharBasicAttribute attr = enemy._charBasicAttribute;
		attr._atk_a *= grade;
		attr._def_a *= grade;
		attr._atkm_a *= grade;
		attr._defm_a *= grade;
		attr._hp_max_a *= grade;
		attr._mp_max_a *= grade;
		attr._spd_b = speed;
		SkillSet(enemy, name, 1);
		Engine.MakePrefab(go);
		return go;
	}

	/// <summary>A unique item prefab, as FixedEquipmentDB holds them: id, drop level, a sword, no set attributes.</summary>
	public static GameObject Unique(int id, int dropLevel)
	{
		GameObject go = new GameObject("fixed_equip_" + id);
		FixedEquipment fixedEquip = go.AddComponent<FixedEquipment>();
		fixedEquip._id = id;
		fixedEquip._dropLevel = dropLevel;
		fixedEquip._type = Equipment.EquipmentType.Weapon_Sword;
		fixedEquip._name = "fixed_equip_name_" + id;
		Engine.MakePrefab(go);
		return go;
	}

	/// <summary>A skill prefab, as the skill managers hold them.</summary>
	public static GameObject SkillPrefab(string name, SkillBase.SkillCastType cast, SkillBase.SkillType type, SkillBase.TargetType target)
	{
		GameObject holder = new GameObject(name + "_holder");
		SkillBase skill = Skill(holder.transform, name, cast, type, target, 110, 5, 5, 1);
		skill.transform.parent = null;
		UnityEngine.Object.Destroy(holder);
		Engine.MakePrefab(skill.gameObject);
		return skill.gameObject;
	}

	// ---------------------------------------------------------------- maps

	static TileControl Tile(Transform map, int x, int y, TileType type, GameObject potion)
	{
		TileControl tile = Inspector.Make<TileControl>("tile_" + x + "_" + y, map);
		tile._pos = new Vector2(x, y);
		tile._type = type;
		tile.transform.localPosition = new Vector3(x * 100, y * 100, 0);
		tile._potion_obj = potion;
		if (type == TileType.LadderDown) {
			tile._key_show = Inspector.Child(tile.transform, "key_show");
			tile._key_show.SetActive(false);
		}
		if (type == TileType.TransportOut) {
			tile._transport = Inspector.Make<TransportState>("transport", tile.transform);
			tile._transport._ground = Inspector.Make<UITexture>("ground", tile._transport.transform);
			tile._transport._ground.gameObject.AddComponent<AutoRotate>();
		}
		return tile;
	}

	/// <summary>A map of w x h tiles, a wall ring at the far edges (row and column 0 are closed by the code).</summary>
	static GameObject Grid(string name, int w, int h, Dictionary<Vector2, TileType> special)
	{
		GameObject potion = Template("potion");
		GameObject map = new GameObject(name);
		for (int x = 0; x < w; x++) {
			for (int y = 0; y < h; y++) {
				TileType type = (x == 0 || y == 0 || x == w - 1 || y == h - 1) ? TileType.Block : TileType.Normal;
				Vector2 pos = new Vector2(x, y);
				if (special.ContainsKey(pos)) {
					type = special[pos];
				}
				Tile(map.transform, x, y, type, potion);
			}
		}
		return map;
	}

	static T Placed<T>(Transform map, string name, int x, int y) where T : Component
	{
		T c = Inspector.Make<T>(name, map);
		c.transform.localPosition = new Vector3(x * 100, y * 100, 0);
		return c;
	}

	static EventContent Talk(GameObject go, string key, int lines)
	{
		EventContent ev = go.AddComponent<EventContent>();
		ev._chat_chars = new string[lines];
		ev._chat_contents = new string[lines];
		ev._chat_icons = new Texture2D[lines];
		for (int i = 0; i < lines; i++) {
			ev._chat_chars[i] = key + "_char_" + i;
			ev._chat_contents[i] = key + "_content_" + i;
			ev._chat_icons[i] = new Texture2D(4, 4);
		}
		return ev;
	}

	static MapEnemyControl EnemyGroup(Transform map, string name, int x, int y, int sight, params GameObject[] enemies)
	{
		MapEnemyControl group = Placed<MapEnemyControl>(map, name, x, y);
		group._pos = new Vector2(x, y);
		group._sight = sight;
		for (int i = 0; i < enemies.Length; i++) {
			group._enemy_objs.Add(enemies[i]);
			group._enemy_positions.Add(i);
		}
		group._enemy_min = 1;
		group._exp = 0;
		group._gold = 0;
		Inspector.Make<UITexture>("Draw", group.transform);
		return group;
	}

	static MapChestControl Chest(Transform map, int x, int y)
	{
		MapChestControl chest = Placed<MapChestControl>(map, "chest", x, y);
		chest._pos = new Vector2(x, y);
		chest._closed_show = Inspector.Child(chest.transform, "closed");
		chest._opened_show = Inspector.Child(chest.transform, "opened");
		chest._opened_show.SetActive(false);
		return chest;
	}

	static MapNPCControl TownNPC(Transform map, string name, int x, int y, string invoke)
	{
		MapNPCControl npc = Placed<MapNPCControl>(map, name, x, y);
		npc._pos = new Vector2(x, y);
		npc._invoke_func = invoke;
		return npc;
	}

	/// <summary>
	/// The village (MapControl._map_Town_prefab), 18 x 10: the player appears at (10,5), (10,1) or
	/// (15,2) by guide progress. The village chief (first-run event, then the bottle refill), a
	/// shop keeper, a ladder down to floor 1, a transport pad and the recover light at (16,3).
	/// </summary>
	public static GameObject Town()
	{
		Dictionary<Vector2, TileType> special = new Dictionary<Vector2, TileType> {
			{ new Vector2(16, 4), TileType.LadderDown },
			{ new Vector2(12, 6), TileType.TransportOut },
			{ new Vector2(4, 4), TileType.Water },
			{ new Vector2(4, 5), TileType.Water },
			{ new Vector2(6, 2), TileType.Block },
		};
		GameObject map = Grid("MapTown", 18, 10, special);
		MapNPCControl first = Placed<MapNPCControl>(map.transform, "tile_npc_cunzhang_firstrun", 8, 3);
		first._pos = new Vector2(8, 3);
		first._max_progress = (int)GameProgress.FirstShowHeroInfoDetail;
		Talk(first.gameObject, "ev_cunzhang_firstrun", 2);
		MapNPCControl chief = Placed<MapNPCControl>(map.transform, "tile_npc_cunzhang", 8, 3);
		chief._pos = new Vector2(8, 3);
		chief._min_progress = (int)GameProgress.GuideOver;
		chief._invoke_func = "MeetCunZhang";
		Talk(chief.gameObject, "ev_cunzhang", 1);
		MapNPCControl shop = Placed<MapNPCControl>(map.transform, "tile_npc_shop", 12, 5);
		shop._pos = new Vector2(12, 5);
		shop._invoke_func = "OpenShop";
		// Right of the spawn (15,2): the transport keeper with the list of floors.
		TownNPC(map.transform, "tile_npc_transport", 16, 2, "OpenTransport");
		// Above it, by the ladder: the recover light (heals the team, refills the bottles).
		TownNPC(map.transform, "tile_npc_recover_light", 16, 3, "MeetRecoverLight");
		// Beside the spawn (15,2): the first gift, the first pet (its talk gone once the pet is
		// got) and the second pet (hidden once got).
		MapNPCControl gift = Placed<MapNPCControl>(map.transform, "tile_npc_gift", 14, 2);
		gift._pos = new Vector2(14, 2);
		gift._invoke_func = "GetFirstGift";
		MapNPCControl pet = Placed<MapNPCControl>(map.transform, "tile_npc_pet", 14, 3);
		pet._pos = new Vector2(14, 3);
		pet._invoke_func = "GetFirstPet";
		FirstPetEventContent petTalk = pet.gameObject.AddComponent<FirstPetEventContent>();
		petTalk._disable_when_has_got_pet = true;
		petTalk._chat_chars = new[] { "ev_firstpet_char_0" };
		petTalk._chat_contents = new[] { "ev_firstpet_content_0" };
		MapNPCControl pet2 = Placed<MapNPCControl>(map.transform, "tile_npc_pet2", 14, 1);
		pet2._pos = new Vector2(14, 1);
		pet2._invoke_func = "GetSecondPet";
		SecondPetEventContent pet2Talk = pet2.gameObject.AddComponent<SecondPetEventContent>();
		pet2Talk._chat_chars = new[] { "ev_secondpet_char_0" };
		pet2Talk._chat_contents = new[] { "ev_secondpet_content_0" };
		// Along the top row, reached from row 7: the elder, a knight for hire, a thief who joins
		// after a talk (both hidden once they are in the team), the boss arena and the training ground.
		TownNPC(map.transform, "tile_npc_zhanglao", 15, 8, "MeetZhangLao");
		TownNPC(map.transform, "tile_npc_dunqishi", 14, 8, "HireDunQiShi")._hero_index = 3;
		MapNPCControl joiner = TownNPC(map.transform, "tile_npc_hero4", 13, 8, string.Empty);
		joiner._hero_index = 4;
		EventContent joinTalk = Talk(joiner.gameObject, "ev_hero4", 1);
		joinTalk._chatover_action = "AddHero";
		joinTalk._chatover_action_param = "4";
		// His after-chat takes him off the map.
		joinTalk._after_chat_chars = new[] { "ev_hero4_after_char_0" };
		joinTalk._after_chat_contents = new[] { "ev_hero4_after_content_0" };
		joinTalk._after_destroy = new[] { joiner.gameObject };
		TownNPC(map.transform, "tile_npc_boss", 12, 8, "GoBossMap");
		TownNPC(map.transform, "tile_npc_train", 11, 8, "GoTrainMap");
		Engine.MakePrefab(map);
		return map;
	}

	/// <summary>
	/// The last floor ("Maps/Map3"), 11 x 10: the ladder up at (5,9) (the player starts below it),
	/// the final boss (tagged AllFinalBoss) at (5,7) with its talk; once it is beaten the final
	/// scene (FinalAnimControl, shown by OnFinalWin) plays along its eleven after-lines, then the
	/// all-clear crawl (OnGameAllClear).
	/// </summary>
	public static GameObject Final()
	{
		GameObject map = Grid("Map3", 11, 10, new Dictionary<Vector2, TileType> { { new Vector2(5, 9), TileType.LadderUp } });
		MapEnemyControl boss = EnemyGroup(map.transform, "final_boss", 5, 7, 0, Enemy("final_boss", 0.3f, true));
		boss._isBoss = true;
		boss.gameObject.tag = "AllFinalBoss";
		EventContent talk = Talk(boss.gameObject, "ev_final", 1);
		talk._after_win_action = "OnFinalWin";
		talk._after_chat_chars = new string[11];
		talk._after_chat_contents = new string[11];
		for (int i = 0; i < 11; i++) {
			talk._after_chat_chars[i] = "ev_final_after_char_" + i;
			talk._after_chat_contents[i] = "ev_final_after_content_" + i;
		}
		talk._after_action = "OnGameAllClear";
		FinalAnimControl anim = Placed<FinalAnimControl>(map.transform, "final_anim", 5, 5);
		anim.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		anim._all_hero = new[] { Inspector.Child(anim.transform, "hero") };
		anim._player = new[] { Inspector.Child(anim.transform, "player") };
		anim._mojian = Inspector.Child(anim.transform, "mojian");
		anim._mojian.SetActive(false);
		anim._map_kill_effect = Template("map_kill_effect");
		Engine.MakePrefab(map);
		return map;
	}

	/// <summary>
	/// The boss arena or the training ground (MapControl._map_boss_prefab, _map_Train_prefab),
	/// 11 x 10: the player stands at (5,5), the way out (GoAwayFromSpecialMap) below him at (5,4),
	/// an enemy group above at (5,7). The arena's is a boss with a main weapon, so it fights at the
	/// stored boss level; the training enemy matches the first hero's level.
	/// </summary>
	public static GameObject Arena(string name, bool boss)
	{
		GameObject map = Grid(name, 11, 10, new Dictionary<Vector2, TileType>());
		MapEnemyControl group = EnemyGroup(map.transform, "enemy_group_0", 5, 7, 0, Enemy(name + "_enemy", 0.5f, boss));
		group._isBoss = boss;
		group._mainEquipment = boss ? 0 : -1;
		TownNPC(map.transform, "tile_npc_exit", 5, 4, "GoAwayFromSpecialMap");
		Engine.MakePrefab(map);
		return map;
	}

	/// <summary>
	/// Floor n ("Maps/Map{n}"), 11 x 10: the way in at (5,9) (the player starts below it), the
	/// ladder down at (9,2), a wall, water, a potion tile, a trap at (6,1), a chest, a door, a standing enemy group
	/// at (5,6) and a walking one, a diamond chest at (2,1), an altar at (2,6); floor 2's enemies are stronger. The
	/// first-run start spots (5,5) and (1,7) are floor.
	/// </summary>
	public static GameObject Floor(int n)
	{
		Dictionary<Vector2, TileType> special = new Dictionary<Vector2, TileType> {
			// Floor 1 is entered from the village on its arrival pad; deeper floors have a ladder up.
			{ new Vector2(5, 9), n == 1 ? TileType.TransportOut : TileType.LadderUp },
			{ new Vector2(9, 2), TileType.LadderDown },
			{ new Vector2(3, 3), TileType.Block },
			{ new Vector2(3, 4), TileType.Block },
			{ new Vector2(7, 5), TileType.Water },
		};
		GameObject map = Grid("Map" + n, 11, 10, special);
		foreach (TileControl tile in map.GetComponentsInChildren<TileControl>()) {
			if (tile._pos == new Vector2(2, 8)) {
				tile._item_type = TileControl.ItemType.Hp;
				tile._item = Inspector.Child(tile.transform, "item");
			}
			if (tile._pos == new Vector2(6, 1)) {
				// A trap, its picture seen only with the true-sight charm.
				tile._item_type = TileControl.ItemType.Trap;
				tile._item = Inspector.Child(tile.transform, "item");
			}
		}
		float grade = n;
		EnemyGroup(map.transform, "enemy_group_0", 5, 6, 0,
			Enemy("enemy_" + n + "_0", 0.5f * grade), Enemy("enemy_" + n + "_1", 0.6f * grade));
		EnemyGroup(map.transform, "enemy_group_1", 8, 7, 3, Enemy("enemy_" + n + "_2", 0.8f * grade));
		// The enemies go by the game's enemy names, from which a beaten group's guardian is drawn.
		foreach (MapEnemyControl group in map.GetComponentsInChildren<MapEnemyControl>()) {
			foreach (GameObject enemy in group._enemy_objs) {
				enemy.GetComponent<EnemyBase>()._name = n == 1 ? "eneny_name_laoshu" : "eneny_name_bianfu";
			}
		}
		Chest(map.transform, 1, 2);
		MapDoorControl door = Placed<MapDoorControl>(map.transform, "door", 8, 3);
		door._pos = new Vector2(8, 3);
		door._index = "door_" + n;
		door._closed_show = Inspector.Child(door.transform, "closed");
		// A diamond chest: opening it offers free diamonds for an ad.
		Chest(map.transform, 2, 1)._has_diamond = true;
		// An altar: it offers a charm, a piece of gear and a potion for gold.
		Chest(map.transform, 2, 6)._is_chest = false;
		if (n == 1) {
			// In the far corner, the dream's keeper (the game has it deeper down): its talk opens
			// the dream.
			MapNPCControl keeper = Placed<MapNPCControl>(map.transform, "tile_npc_dream", 9, 8);
			keeper._pos = new Vector2(9, 8);
			Talk(keeper.gameObject, "ev_opendream", 1)._chatover_action = "OpenDream";
		}
		Engine.MakePrefab(map);
		return map;
	}

	/// <summary>
	/// The dream floor (MapControl._map_dream_prefab), 11 x 10, the player starting at (5,5): two
	/// groups and the boss group (the last, hidden until it is the only one left), their enemies
	/// drawn by the dream; a buff stone in sight and one under the first group (shown once it is
	/// beaten); the chest, shown when the floor is cleared.
	/// </summary>
	public static GameObject Dream()
	{
		GameObject map = Grid("MapDream", 11, 10, new Dictionary<Vector2, TileType>());
		EnemyGroup(map.transform, "dream_group_0", 3, 5, 0);
		EnemyGroup(map.transform, "dream_group_1", 7, 5, 0);
		EnemyGroup(map.transform, "dream_group_boss", 5, 8, 0);
		Placed<MapBufferControl>(map.transform, "buff_0", 5, 3)._pos = new Vector2(5, 3);
		MapBufferControl hidden = Placed<MapBufferControl>(map.transform, "buff_1", 3, 5);
		hidden._pos = new Vector2(3, 5);
		hidden.gameObject.SetActive(false);
		MapDreamChestControl chest = Placed<MapDreamChestControl>(map.transform, "dream_chest", 5, 7);
		chest._pos = new Vector2(5, 7);
		chest._closed_show = Inspector.Child(chest.transform, "closed");
		chest._opened_show = Inspector.Child(chest.transform, "opened");
		chest._opened_show.SetActive(false);
		Engine.MakePrefab(map);
		return map;
	}
}

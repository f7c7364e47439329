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
		Inspector.Make<UILabel>("label", go.transform);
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
		hero._hire_price = -1;
		CharParts(hero);
		SkillSet(hero, "hero" + i, 1);
		hero._skillTree._skillList[0]._learnLevel = 1;
		hero._skillTree._skillList[1]._learnLevel = 1;
		hero._head_icon = new Texture2D(4, 4);
		hero._basic_atk_icon = new Texture2D(4, 4);
		hero._img_deluyi = new Texture2D(4, 4);
		hero._img_wolf = new Texture2D(4, 4);
		hero._head_icon_deluyi = new Texture2D(4, 4);
		hero._head_icon_wolf = new Texture2D(4, 4);
		return hero;
	}

	/// <summary>An enemy prefab; grade scales its growth (1 plain, 2 strong, 4 boss-like).</summary>
	public static GameObject Enemy(string name, float grade, bool boss = false)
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
		SkillSet(enemy, name, 1);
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

	/// <summary>
	/// The village (MapControl._map_Town_prefab), 18 x 10: the player appears at (10,5), (10,1) or
	/// (15,2) by guide progress. The village chief (first-run event, then the bottle refill), a
	/// shop keeper, a ladder down to floor 1 and a transport pad.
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
		Engine.MakePrefab(map);
		return map;
	}

	/// <summary>
	/// Floor n ("Maps/Map{n}"), 11 x 10: the way in at (5,9) (the player starts below it), the
	/// ladder down at (9,2), a wall, water, a potion tile, a chest, a door, a standing enemy group
	/// at (5,6) and a walking one; floor 2's enemies are stronger. The first-run start spots
	/// (5,5) and (1,7) are floor.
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
		}
		float grade = n;
		EnemyGroup(map.transform, "enemy_group_0", 5, 6, 0,
			Enemy("enemy_" + n + "_0", 0.5f * grade), Enemy("enemy_" + n + "_1", 0.6f * grade));
		EnemyGroup(map.transform, "enemy_group_1", 8, 7, 3, Enemy("enemy_" + n + "_2", 0.8f * grade));
		Chest(map.transform, 1, 2);
		MapDoorControl door = Placed<MapDoorControl>(map.transform, "door", 8, 3);
		door._pos = new Vector2(8, 3);
		door._index = "door_" + n;
		door._closed_show = Inspector.Child(door.transform, "closed");
		Engine.MakePrefab(map);
		return map;
	}
}

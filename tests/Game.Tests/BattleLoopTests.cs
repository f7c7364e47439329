// Tests of the battle's main loop (BattleControl.StartBattleAsyc, src/BattleControl.2.cs), driven
// through BattleControl.StartBattle in a minimal Game-scene-like setup built below.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BattleLoopTests : IDisposable
{
	static readonly Assembly GameAssembly = typeof(BattleControl).Assembly;

	// Each test keeps its save in a file of its own, removed afterwards.
	readonly string _prefsBefore = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
	readonly string _prefs = Path.Combine(Path.GetTempPath(), "battleloop_" + Guid.NewGuid().ToString("N") + ".txt");

	public void Dispose()
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", _prefsBefore);
		Engine.ReloadPrefs();
		File.Delete(_prefs);
	}

	// Template objects the code instantiates, by inspector field name, with the components it
	// reads from the copies.
	static readonly Dictionary<string, Type[]> Templates = new Dictionary<string, Type[]> {
		{ "_tip_obj", new[] { typeof(TipControl) } },
		{ "_damage_value_show", new[] { typeof(DamageShowControl), typeof(UILabel) } },
		{ "_atk_obj", new[] { typeof(EffectSingleTarget) } },
		{ "_equipmentdrop_obj", new[] { typeof(ItemDropControl) } },
		{ "_hufudrop_obj", new[] { typeof(ItemDropControl) } },
		{ "_petdrop_obj", new[] { typeof(ItemDropControl) } },
		{ "_guarddrop_obj", new[] { typeof(ItemDropControl) } },
		{ "_breaddrop_obj", new[] { typeof(ItemDropControl) } },
		{ "_expbookdrop_obj", new[] { typeof(ItemDropControl) } },
		{ "_item_obj", new[] { typeof(BagItemControl) } },
	};

	// Scene objects that carry a component the code reads.
	static readonly Dictionary<string, Type[]> SceneObjects = new Dictionary<string, Type[]> {
		{ "_joystick", new[] { typeof(Canvas) } },
	};

	// Components the code reads on a field's parent.
	static readonly Dictionary<string, Type> Parents = new Dictionary<string, Type> {
		{ "_item_parent", typeof(UIScrollView) },
	};

	sealed class Battle
	{
		public BattleControl Control;
		public HeroBase Hero;
		public MapEnemyControl MapEnemy;
	}

	// ---------------------------------------------------------------- tests

	[Fact]
	public void WeakerEnemy_EndsInWin_WithExpAndGoldAwarded()
	{
		Battle b = Build(heroAtk: 5000, heroHp: 100000, enemyRatio: 0.05f, autoBattle: true);
		int gold0 = DataControl.Instance._gold;
		int level0 = b.Hero._state._level;
		float exp0 = b.Hero._state._exp;

		b.Control.StartBattle(b.MapEnemy);
		Assert.True(b.Control._inBattle);
		RunUntil(() => !b.Control._inBattle, 120);
		Engine.Run(5);

		Assert.False(b.Control._inBattle);
		Assert.False(b.Hero.IsDead());
		Assert.False(DataControl.IsDead());
		// Win sets the group's exp and gold from its level and the kills, then awards them.
		Assert.True(b.MapEnemy._exp > 0);
		Assert.True(b.MapEnemy._gold > 0);
		Assert.Equal(gold0 + b.MapEnemy._gold, (int)DataControl.Instance._gold);
		int level1 = b.Hero._state._level;
		float exp1 = b.Hero._state._exp;
		Assert.True(level1 > level0 || exp1 > exp0);
	}

	[Fact]
	public void MuchStrongerEnemy_EndsInLoss()
	{
		Battle b = Build(heroAtk: 0, heroHp: 50, enemyRatio: 1000f, autoBattle: true);
		int gold0 = DataControl.Instance._gold;

		b.Control.StartBattle(b.MapEnemy);
		RunUntil(() => !b.Control._inBattle, 120);
		Engine.Run(3);

		Assert.False(b.Control._inBattle);
		Assert.True(b.Hero.IsDead());
		Assert.Equal(0, b.MapEnemy._exp);
		Assert.Equal(gold0, (int)DataControl.Instance._gold);
		// A full party wipe in hard-core marks the save dead (the tombstone is saved).
		Assert.True(DataControl.IsDead());
	}

	[Fact]
	public void Escape_EndsBattleWithoutWin()
	{
		// Manual battle against a harmless, very tough enemy: the hero waits for a choice, and
		// each escape attempt (50 %) spends its turn until one succeeds.
		Battle b = Build(heroAtk: 0, heroHp: 100000, enemyRatio: 1f, autoBattle: false,
			enemySetup: e => { e._atk_a = 0; e._atkm_a = 0; e._hp_max_b = 1000000; });
		int gold0 = DataControl.Instance._gold;

		b.Control.StartBattle(b.MapEnemy);
		FieldInfo waiting = typeof(BattleControl).GetField("_waiting_action", BindingFlags.NonPublic | BindingFlags.Instance);
		int turns = 0;
		for (int i = 0; i < 60 && b.Control._inBattle; i++) {
			// The escape button is used while the hero chooses its action.
			RunUntil(() => (bool)waiting.GetValue(b.Control) || !b.Control._inBattle, 30);
			if (!b.Control._inBattle) {
				break;
			}
			turns++;
			b.Control.OnClickEscape();
			Engine.Run(0.5f);
		}
		RunUntil(() => !b.Control._inBattle, 20);

		Assert.True(turns > 0, "the hero never got to choose");

		Assert.False(b.Control._inBattle);
		Assert.False(b.Hero.IsDead());
		Assert.Equal(0, b.MapEnemy._exp);
		Assert.Equal(0, b.MapEnemy._gold);
		Assert.Equal(gold0, (int)DataControl.Instance._gold);
		Assert.False(DataControl.IsDead());
	}

	[Fact]
	public void StartSkill_FiresBeforeFirstAction()
	{
		SkillBase start = null;
		Battle b = Build(heroAtk: 5000, heroHp: 100000, enemyRatio: 0.05f, autoBattle: true,
			heroSetup: h => {
				GameObject go = new GameObject("StartSkill");
				go.transform.parent = h.transform;
				start = go.AddComponent<SkillBase>();
				start._castType = SkillBase.SkillCastType.Start;
				start._type = SkillBase.SkillType.None;
				start._effectType = SkillBase.SkillType.None;
				start._targetType = SkillBase.TargetType.Self;
				start._currentLevel = 1;
				start._manaCostBase = 10;
				h._skillTree._skillList.Add(start);
			});
		float mp0 = b.Hero._state._mp;

		b.Control.StartBattle(b.MapEnemy);
		float enemyHp = -1;
		float mp = mp0;
		// Every step until the start skill has been paid for, nobody may have attacked yet.
		for (int i = 0; i < 200 && mp >= mp0; i++) {
			Engine.Step();
			mp = b.Hero._state._mp;
			CharBase enemy = FirstEnemy(b.Control);
			if (enemy != null) {
				if (enemyHp < 0 && enemy._state._hp > 0) {
					enemyHp = enemy._state._hp;
				}
				Assert.True(enemyHp < 0 || enemy._state._hp == enemyHp, "the enemy was hit before the start skill");
			}
			Assert.Equal(b.Hero.HPMax(), b.Hero._state._hp);
		}
		Assert.True(mp < mp0, "the start skill was not cast");
		Assert.Equal(0f, b.Hero.GetAtkCD());

		// The battle then goes on to its end.
		RunUntil(() => !b.Control._inBattle, 120);
		Assert.False(b.Control._inBattle);
	}

	// ---------------------------------------------------------------- scene

	static CharBase FirstEnemy(BattleControl bc)
	{
		List<CharBase> enemys = bc.GetBattleEnemys();
		return enemys.Count > 0 ? enemys[0] : null;
	}

	static void RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.5f) {
			Engine.Run(0.5f);
		}
	}

	Battle Build(float heroAtk, float heroHp, float enemyRatio, bool autoBattle,
		Action<HeroBase> heroSetup = null, Action<CharBasicAttribute> enemySetup = null)
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", _prefs);
		Engine.ReloadPrefs();

		GameObject root = new GameObject("Game");

		// The managers, in the order the Game scene starts them (DataControl first). Their own
		// Start/Update stay off (they load the save and the maps); only the battle runs.
		DataControl data = Manager<DataControl>(root, false);
		BattleControl battle = Manager<BattleControl>(root, true);
		MapControl map = Manager<MapControl>(root, false);
		Manager<DreamControl>(root, false);
		Manager<TouchControl>(root, false);
		Manager<TeamInfoControl>(root, false);
		Manager<SoundManager>(root, false);
		Manager<Utils>(root, false);
		Manager<EventControl>(root, false);
		Manager<GuardianSpiritManager>(root, false);
		Manager<DeadControl>(root, false);
		Manager<BagControl>(root, false);
		BattleAwardControl award = Manager<BattleAwardControl>(root, true);

		data.SetIsAutoBattle(autoBattle);

		// Battle field: the panel with the two sides, hidden until a battle starts.
		GameObject battleAll = new GameObject("BattleAll");
		battleAll.transform.parent = root.transform;
		battleAll.AddComponent<UIPanel>();
		battle._battle_all = battleAll;
		battle._hero_parent = Child(battleAll.transform, "Heros");
		battle._enemy_parent = Child(battleAll.transform, "Enemys");
		battle._hero_center = Child(battleAll.transform, "HeroCenter");
		battle._enemy_center = Child(battleAll.transform, "EnemyCenter");
		battle._battle_award = award;
		battleAll.SetActive(false);

		foreach (Component c in new Component[] { data, battle, map, DreamControl.Instance, TouchControl.Instance,
				TeamInfoControl.Instance, SoundManager.Instance, Utils.Instance, EventControl.Instance,
				GuardianSpiritManager.Instance, DeadControl.Instance, BagControl.Instance, award }) {
			Fill(c, 0);
		}

		// One hero in the centre slot.
		GameObject heroGo = new GameObject("Hero0");
		heroGo.transform.parent = battle._hero_parent;
		HeroBase hero = heroGo.AddComponent<HeroBase>();
		hero._char_index = 0;
		hero._name = "test_hero";
		CharBasicAttribute heroAttr = SetupChar(hero, heroGo);
		heroAttr._atk_b = heroAtk;
		heroAttr._hp_max_b = heroHp;
		heroAttr._mp_max_b = 1000;
		hero._head_icon = new Texture2D(1, 1);
		hero._basic_atk_icon = new Texture2D(1, 1);
		if (heroSetup != null) {
			heroSetup(hero);
		}
		data._heros = new CharBase[] { hero };
		CharState state = new CharState();
		state._unlocked = true;
		state._level = 10;
		state._position = 6;
		hero.SetupState(state);
		hero._state._hp = hero.HPMax();
		hero._state._mp = hero.MPMax();

		// The enemy prefab of the map group.
		GameObject enemyPrefab = new GameObject("EnemyPrefab");
		EnemyBase enemy = enemyPrefab.AddComponent<EnemyBase>();
		enemy._name = "test_enemy";
		CharBasicAttribute enemyAttr = SetupChar(enemy, enemyPrefab);
		enemyAttr._hp_max_b = 100;
		if (enemySetup != null) {
			enemySetup(enemyAttr);
		}
		Engine.MakePrefab(enemyPrefab);

		GameObject mapEnemyGo = new GameObject("MapEnemy");
		mapEnemyGo.transform.parent = root.transform;
		MapEnemyControl mapEnemy = mapEnemyGo.AddComponent<MapEnemyControl>();
		mapEnemy._enemy_objs.Add(enemyPrefab);
		mapEnemy._enemy_positions.Add(0);
		mapEnemy._enemy_min = 1;
		mapEnemy._ememyLevel = 10;
		mapEnemy._difficultyRatio = enemyRatio;
		mapEnemy._index = "1";

		// Let the scene start (BattleControl.Start reads the auto-battle setting).
		Engine.Run(0.1f);

		return new Battle { Control = battle, Hero = hero, MapEnemy = mapEnemy };
	}

	static CharBasicAttribute SetupChar(CharBase c, GameObject go)
	{
		c._skillTree = go.AddComponent<SkillTree>();
		CharBasicAttribute attr = go.AddComponent<CharBasicAttribute>();
		c._charBasicAttribute = attr;
		GameObject draw = new GameObject("Draw");
		draw.transform.parent = go.transform;
		draw.AddComponent<UITexture>();
		c._draw = draw.transform;
		c._atk_obj = Template("_atk_obj", Templates["_atk_obj"]);
		c._atk_obj.GetComponent<EffectSingleTarget>()._duration = 0.2f;
		c._damage_value_show = Template("_damage_value_show", Templates["_damage_value_show"]);
		return attr;
	}

	static T Manager<T>(GameObject root, bool enabled) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = root.transform;
		T c = go.AddComponent<T>();
		Behaviour b = c as Behaviour;
		if (b != null) {
			b.enabled = enabled;
		}
		return c;
	}

	static Transform Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.transform;
	}

	static Component Add(GameObject go, Type t)
	{
		MethodInfo m = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(t);
		return (Component)m.Invoke(go, null);
	}

	static GameObject Template(string name, Type[] types)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in types) {
			Component c = Add(go, t);
			Fill(c, 1);
		}
		Engine.MakePrefab(go);
		return go;
	}

	// Fills the inspector fields left null, as the scene would have them wired: a child object
	// carrying the field's component (the game's own components there stay disabled), a blank
	// texture, arrays of one.
	static void Fill(Component owner, int depth)
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.GetValue(owner) != null) {
				continue;
			}
			object v = Make(f.FieldType, f.Name, owner.transform, depth);
			if (v != null) {
				f.SetValue(owner, v);
			}
		}
	}

	static object Make(Type type, string name, Transform parent, int depth)
	{
		if (depth > 3) {
			return null;
		}
		if (type.IsArray) {
			object element = Make(type.GetElementType(), name, parent, depth);
			if (element == null) {
				return null;
			}
			Array array = Array.CreateInstance(type.GetElementType(), 1);
			array.SetValue(element, 0);
			return array;
		}
		if (type == typeof(Texture2D)) {
			return new Texture2D(1, 1);
		}
		if (type == typeof(GameObject)) {
			if (Templates.ContainsKey(name)) {
				return Template(name, Templates[name]);
			}
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			if (SceneObjects.ContainsKey(name)) {
				foreach (Type t in SceneObjects[name]) {
					Add(go, t);
				}
			}
			return go;
		}
		if (type == typeof(Transform)) {
			return Child(parent, name);
		}
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract
				|| type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
				|| typeof(CharBase).IsAssignableFrom(type) || typeof(MapEnemyControl).IsAssignableFrom(type)
				|| type.GetField("Instance", BindingFlags.Public | BindingFlags.Static) != null) {
			// (a second manager would take over its Instance)
			return null;
		}
		// A holder in between, so code that reaches the component's parent does not reach the
		// owner.
		Transform holder = Child(parent, name + "_parent");
		if (Parents.ContainsKey(name)) {
			Add(holder.gameObject, Parents[name]);
		}
		GameObject obj = new GameObject(name);
		obj.transform.parent = holder;
		Component c = Add(obj, type);
		if (type.Assembly == GameAssembly && c is Behaviour) {
			((Behaviour)c).enabled = false;
		}
		Fill(c, depth + 1);
		return c;
	}
}

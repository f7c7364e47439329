// The host's stand-in for the "Game" scene file: every manager the scene holds, created in the
// order the scene starts them (DataControl first), then their inspector fields: explicit where
// the code instantiates or reads content, generic (Inspector.Fill) for the rest.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameScene
{
	static readonly Type[] Managers = {
		typeof(DataControl), typeof(MapControl), typeof(BattleControl), typeof(TouchControl), typeof(BagControl),
		typeof(TeamInfoControl), typeof(ShopControl), typeof(HireControl), typeof(DiamondStoreControl),
		typeof(OptionControl), typeof(GuideControl), typeof(EventControl), typeof(DreamControl),
		typeof(GuardianSpiritManager), typeof(Utils), typeof(SoundManager), typeof(EffectControl),
		typeof(BattleAwardControl), typeof(DeadControl), typeof(SingleItemShowControl), typeof(SingleGuardControl),
		typeof(SingleHuFuControl), typeof(SingleConsumeItemControl), typeof(SelectHeroControl), typeof(ZhanglaoControl),
		typeof(TransportControl), typeof(MapBuffInfoControl), typeof(PluginManager), typeof(Chenmi), typeof(ChenMiUI),
		typeof(OpenJiTanControl), typeof(TeamSettingControl), typeof(SinglePetControl), typeof(FixedEquipmentDB),
		typeof(RareEnemySkillManager), typeof(BossRandomSkillManager),
	};

	static GameObject Panel(Transform parent, string name)
	{
		GameObject go = Inspector.Child(parent, name);
		go.AddComponent<UIPanel>();
		return go;
	}

	public static void Build()
	{
		GameObject root = new GameObject("UI Root");
		Dictionary<Type, Component> made = new Dictionary<Type, Component>();
		foreach (Type type in Managers) {
			made[type] = Inspector.Add(Inspector.Child(root.transform, type.Name), type);
		}
		Prefabs.RegisterResources();

		// Battle: the field, hidden until a battle starts. The heroes' side is a panel of its own
		// (its alpha fades at a loss), shown on the map too, where the game calls the heroes.
		BattleControl battle = BattleControl.Instance;
		battle._battle_all = Panel(root.transform, "BattleAll");
		battle._hero_parent = Inspector.Child(Panel(root.transform, "HeroSide").transform, "Heros").transform;
		battle._enemy_parent = Inspector.Child(battle._battle_all.transform, "Enemys").transform;
		battle._hero_center = Inspector.Child(battle._battle_all.transform, "HeroCenter").transform;
		battle._enemy_center = Inspector.Child(battle._battle_all.transform, "EnemyCenter").transform;
		battle._battle_award = BattleAwardControl.Instance;
		CharBase[] heros = new CharBase[Prefabs.HeroCount];
		for (int i = 0; i < heros.Length; i++) {
			heros[i] = Prefabs.Hero(i, battle._hero_parent);
		}
		battle._heros = new List<CharBase>(heros);
		battle._battle_all.SetActive(false);

		DataControl data = DataControl.Instance;
		data._heros = heros;

		// Map: the floors, the village, the player and the panels over the map.
		MapControl map = MapControl.Instance;
		map._map_Town_prefab = Prefabs.Town();
		map._map_prefabs = new GameObject[] { (GameObject)Resources.Load("Maps/Map1"), (GameObject)Resources.Load("Maps/Map2"),
			(GameObject)Resources.Load("Maps/Map3") };
		map._load_from_prefab = true;
		Transform mapRoot = Inspector.Child(root.transform, "Map").transform;
		map._tile_parent = Inspector.Child(mapRoot, "Tiles").transform;
		map._player = Inspector.Child(mapRoot, "Player").transform;
		map._map_player_draw = Inspector.Make<UITexture>("PlayerDraw", map._player).gameObject;
		map._map_player_draw.AddComponent<UITextureAnim>()._path = "walk";
		map._player_top_mask = Inspector.Child(map._player, "TopMask").transform;
		map._player_hint = Inspector.Child(map._player, "Hint");
		map._player_buff = Inspector.Make<UISpriteAnimation>("Buff", map._player);
		map._map_desc = Inspector.Make<UILabel>("MapDesc", root.transform);
		map._zhoumu = Inspector.Make<UILabel>("Zhoumu", Inspector.Child(root.transform, "ZhoumuBg").transform);
		map._map_enemy_count = Inspector.Make<UILabel>("EnemyCount", Inspector.Child(root.transform, "EnemyCountBg").transform);
		map._chest_award = BattleAwardControl.Instance;
		map._battle_award = BattleAwardControl.Instance;
		map._guide = GuideControl.Instance;
		map._open_jitan = OpenJiTanControl.Instance;
		// The recovery bottle button on the map.
		Inspector.Make<UseMapItemControl>("UseMapItem", mapRoot);
		Transform heroStates = Inspector.Child(root.transform, "HeroStates").transform;
		map._hero_states = new HeroStateControl[9];
		for (int i = 0; i < map._hero_states.Length; i++) {
			map._hero_states[i] = Inspector.Make<HeroStateControl>("HeroState" + i, heroStates);
		}
		// The six charm slots on their panel; slots 3-5 are locked until bought.
		Transform hufuStates = Inspector.Child(root.transform, "HuFuStates").transform;
		hufuStates.gameObject.AddComponent<UIPanel>();
		map._hufu_states = new HuFuStateControl[6];
		for (int i = 0; i < map._hufu_states.Length; i++) {
			map._hufu_states[i] = Inspector.Make<HuFuStateControl>("HuFuState" + i, hufuStates);
			map._hufu_states[i]._index = i;
			map._hufu_states[i]._locked = i >= 3;
		}
		map._map_boss_prefab = Prefabs.Arena("MapBoss", true);
		map._map_Train_prefab = Prefabs.Arena("MapTrain", false);
		map._map_dream_prefab = Prefabs.Dream();

		// Input: the move buttons and the joystick (hidden through its Canvas).
		TouchControl touch = TouchControl.Instance;
		touch._map_move_btns = Inspector.Child(root.transform, "MapMoveBtns");
		touch._joystick = Inspector.Child(root.transform, "Joystick");
		touch._joystick.AddComponent<Canvas>();
		touch._mouse_sign = Inspector.Child(mapRoot, "MouseSign");
		touch._mouse_sign.SetActive(false);
		// The camera: a screen point is the same point on the map, whose tiles are 100 apart.
		UICamera.currentCamera = Inspector.Make<Camera>("Camera", root.transform);

		// The options' joystick: a UI element (RectTransform) in its own holder.
		GameObject stick = Inspector.Child(Inspector.Child(touch._joystick.transform, "Stick").transform, "SimpleJoystick");
		stick.AddComponent<RectTransform>();
		OptionControl.Instance._joystick = stick.AddComponent<CnControls.SimpleJoystick>();

		// The gift-card dialog: the code's input with the label the code reads, the waiting mark.
		OptionControl option = OptionControl.Instance;
		option._duihuan_dlg = Scenes.Dialog(root.transform, "DuiHuanDlg");
		option._duihuan_input = Inspector.Make<UIInput>("Input", option._duihuan_dlg.transform);
		option._duihuan_input.label = Inspector.Make<UILabel>("Label", option._duihuan_input.transform);
		option._duihuan_waiting = Inspector.Child(option._duihuan_dlg.transform, "Waiting");
		option._duihuan_waiting.SetActive(false);

		// The elder's three dialogs: the choice, the map reset with its price, the revive list (a
		// grid in a scroll view).
		ZhanglaoControl elder = ZhanglaoControl.Instance;
		elder._zhangLaoDlg = Scenes.Dialog(root.transform, "ZhangLaoDlg");
		elder._resetDlg = Scenes.Dialog(root.transform, "ResetDlg");
		elder._resetGoldLabel = Inspector.Make<UILabel>("ResetGold", elder._resetDlg.transform);
		elder._recoverDlg = Scenes.Dialog(root.transform, "RecoverDlg");
		GameObject recoverScroll = Inspector.Child(elder._recoverDlg.transform, "ScrollView");
		recoverScroll.AddComponent<UIScrollView>();
		elder._hero_list_parent = Inspector.Make<UIGrid>("HeroList", recoverScroll.transform);

		// The guide: the first-run crawl, the move guide's event, the guide pictures.
		GuideControl guide = GuideControl.Instance;
		guide._first_run = Scenes.Dialog(root.transform, "FirstRun");
		guide._first_run_content = Inspector.Child(guide._first_run.transform, "Content");
		guide._player = map._player.gameObject;
		guide._player_draw = map._map_player_draw;
		GameObject moveGuide = Inspector.Child(guide.transform, "event_moveguide");
		EventContent moveEvent = moveGuide.AddComponent<EventContent>();
		moveEvent._chat_chars = new[] { "ev_moveguide_char_0" };
		moveEvent._chat_contents = new[] { "ev_moveguide_content_0" };
		guide._event_moveguide = moveEvent;
		guide._guide_ui = Scenes.Dialog(root.transform, "GuideUI");
		// The guide pictures stand over the team dialog they open and point at.
		guide._guide_ui.GetComponent<UIPanel>().depth = 50;
		guide._guide_ui_move = Inspector.Child(guide._guide_ui.transform, "Move");
		guide._guide_ui_heroinfo1 = Inspector.Child(guide._guide_ui.transform, "HeroInfo1");
		guide._guide_ui_heroinfo2 = Inspector.Child(guide._guide_ui.transform, "HeroInfo2");
		foreach (GameObject go in new[] { guide._guide_ui_move, guide._guide_ui_heroinfo1, guide._guide_ui_heroinfo2 }) {
			go.SetActive(false);
		}

		// Dialogue events: the dialog, and the guide that hears of each event's end.
		EventControl events = EventControl.Instance;
		events._event_dlg = Scenes.Dialog(root.transform, "EventDlg");
		events._event_title = Inspector.Make<UILabel>("Title", events._event_dlg.transform);
		events._event_content = Inspector.Make<UILabel>("Content", events._event_dlg.transform);
		events._event_icon = Inspector.Make<UITexture>("Icon", events._event_dlg.transform);
		events._notify_event_end_target = new[] { guide.gameObject };

		// Tips appear under the tip layer.
		Utils utils = Utils.Instance;
		utils._tip_dlg = Inspector.Child(root.transform, "TipDlg");
		utils._tip_obj = Prefabs.Tip();

		// The anti-addiction check, as in the title scene.
		utils._chenmi_ui = Scenes.AntiAddiction(root.transform, (Chenmi)made[typeof(Chenmi)], (ChenMiUI)made[typeof(ChenMiUI)]);

		// Equipment slots 0-7 of the team dialog and the guardian dialog, each with its "Add" mark,
		// inside their dialog.
		TeamInfoControl.Instance._teaminfo_dlg = Scenes.Dialog(TeamInfoControl.Instance.transform, "_teaminfo_dlg");
		SingleGuardControl.Instance._single_guard_show_dlg = Scenes.Dialog(SingleGuardControl.Instance.transform, "_single_guard_show_dlg");
		foreach (List<GameObject> slots in new[] { TeamInfoControl.Instance._equipment_slots = new List<GameObject>(),
				SingleGuardControl.Instance._equipment_slots = new List<GameObject>() }) {
			bool guard = slots == SingleGuardControl.Instance._equipment_slots;
			for (int i = 0; i < 8; i++) {
				GameObject slot = Inspector.Child((guard ? SingleGuardControl.Instance._single_guard_show_dlg : TeamInfoControl.Instance._teaminfo_dlg).transform,
					(guard ? "Guard" : "") + "EquipSlot" + i);
				Inspector.Child(slot.transform, "Add");
				slots.Add(slot);
			}
		}

		// The team dialog's equipment list and the consumables' hero list: each a grid or table
		// in a scroll view, inside its own dialog, so the rows close with it.
		TeamInfoControl teamInfo = TeamInfoControl.Instance;
		teamInfo._equipment_select_dlg = Scenes.Dialog(teamInfo.transform, "_equipment_select_dlg");
		GameObject equipScroll = Inspector.Child(teamInfo._equipment_select_dlg.transform, "ScrollView");
		equipScroll.AddComponent<UIScrollView>();
		teamInfo._equipment_select_parent = Inspector.Make<UIGrid>("Grid", equipScroll.transform);
		SelectHeroControl selectHero = SelectHeroControl.Instance;
		selectHero._main_dlg = Scenes.Dialog(selectHero.transform, "_main_dlg");
		GameObject heroScroll = Inspector.Child(selectHero._main_dlg.transform, "ScrollView");
		heroScroll.AddComponent<UIScrollView>();
		selectHero._item_parent = Inspector.Make<UITable>("Table", heroScroll.transform).gameObject;

		// The team setting's nine party slots, one per position.
		TeamSettingControl team = TeamSettingControl.Instance;
		GameObject teamDlg = Scenes.Dialog(team.transform, "_teamsetting_dlg");
		team._teamsetting_dlg = teamDlg;
		team._slots = new HeroSlotControl[9];
		for (int i = 0; i < team._slots.Length; i++) {
			team._slots[i] = Inspector.Make<HeroSlotControl>("HeroSlot" + i, teamDlg.transform);
			team._slots[i]._hero_pos = i;
			Inspector.Fill(team._slots[i], 1);
		}

		// Skill pools and the enemies of the dream.
		GuardianSpiritManager.Instance._activeSkills.Add(Prefabs.SkillPrefab("guard_skill_0", SkillBase.SkillCastType.Active,
			SkillBase.SkillType.Phy_attack, SkillBase.TargetType.One_front_enemy));
		GuardianSpiritManager.Instance._passiveSkills.Add(Prefabs.SkillPrefab("guard_skill_1", SkillBase.SkillCastType.Passive,
			SkillBase.SkillType.Add_attack_percent, SkillBase.TargetType.Self));
		// Each guardian's main skill by the name its template asks for, and passive skills enough
		// for the three distinct ones every guardian draws.
		foreach (string name in new[] { "bihe", "dianwang", "duwu", "duzhen", "feixing", "hengsao", "huihun", "huiwu", "huoqiu",
				"huoyu", "kenshi", "pofa", "shandian", "shanji", "shengji", "shouge", "shouhu", "shouyu", "touxi", "yinbo",
				"zhongji", "zhongquan", "zhuwang" }) {
			GuardianSpiritManager.Instance._activeSkills.Add(Prefabs.SkillPrefab("guard_skill_name_" + name, SkillBase.SkillCastType.Active,
				SkillBase.SkillType.Phy_attack, SkillBase.TargetType.One_front_enemy));
		}
		GuardianSpiritManager.Instance._passiveSkills.Add(Prefabs.SkillPrefab("guard_skill_gold", SkillBase.SkillCastType.Passive,
			SkillBase.SkillType.Guard_Add_gold, SkillBase.TargetType.Self));
		GuardianSpiritManager.Instance._passiveSkills.Add(Prefabs.SkillPrefab("guard_skill_exp", SkillBase.SkillCastType.Passive,
			SkillBase.SkillType.Guard_Add_exp, SkillBase.TargetType.Self));
		RareEnemySkillManager.Instance._skills.Add(Prefabs.SkillPrefab("rare_skill_0", SkillBase.SkillCastType.Passive,
			SkillBase.SkillType.Add_attack_percent, SkillBase.TargetType.Self));
		BossRandomSkillManager.Instance._activeSkills.Add(Prefabs.SkillPrefab("boss_skill_0", SkillBase.SkillCastType.Active,
			SkillBase.SkillType.Phy_attack, SkillBase.TargetType.One_front_enemy));
		BossRandomSkillManager.Instance._passiveSkills.Add(Prefabs.SkillPrefab("boss_skill_1", SkillBase.SkillCastType.Passive,
			SkillBase.SkillType.Add_attack_percent, SkillBase.TargetType.Self));
		// Dream floor n draws its enemies from entries n..n+19 (up to 29), so the pool holds thirty;
		// every tenth floor's boss is the dream's own, with random skills. The dream draws them at
		// level n+20 and ratio 1.5+n/20, five to a group, and gives no exp; so that the lone
		// level-1 hero who meets the keeper on floor 1 can play it, they are weak (one hit of his
		// fells one up to floor 10, each of theirs does the least harm) and slow (a fifth of his
		// speed): he clears the floors through the dream boss of floor 10.
		for (int i = 0; i < 30; i++) {
			DreamControl.Instance._allEnemyObjs.Add(Prefabs.Enemy("dream_enemy_" + i, 0.005f, false, 20));
		}
		DreamControl.Instance._allBossObjs.Add(Prefabs.Enemy("dream_boss_0", 0.02f, true, 20));
		DreamControl.Instance._dreamBoss = Prefabs.Enemy("dream_boss_final", 0.02f, true, 20);
		DreamControl.Instance._dreamBoss.GetComponent<SkillTree>()._randomSkill = true;
		// The unique items found by id: id 1 is the rate-the-app gift.
		FixedEquipmentDB.Instance._equipments.Add(Prefabs.Unique(1, 1));
		// Id 609 is the editor menu's six-star item (DataControl.Get6StarEquip); its drop level
		// keeps it out of the early floors' drops.
		FixedEquipmentDB.Instance._equipments.Add(Prefabs.Unique(609, 60));

		// The death screen: a modal over the map, holding the score and the heirlooms.
		DeadControl dead = DeadControl.Instance;
		dead._dead_screen = Scenes.Dialog(root.transform, "DeadScreen");
		Inspector.Fill(dead, 0, dead._dead_screen.transform);
		// The purchase dialog, opened over the death screen by a resurrect short of diamonds.
		utils._buy_diamond_dlg = Scenes.Dialog(utils.transform, "_buy_diamond_dlg");
		// The awards' rising numbers are over the map, not in the (unused) award dialog.
		BattleAwardControl.Instance._topui_all = Inspector.Child(root.transform, "AwardTop").transform;

		foreach (Component c in made.Values) {
			Inspector.Fill(c, 0, c == battle ? battle._battle_all.transform : null);
		}
		// The guardian's lock mark is a button.
		SingleGuardControl.Instance._lock_state.gameObject.AddComponent<UIButton>();
		foreach (HeroStateControl state in map._hero_states) {
			Inspector.Fill(state, 1);
		}
		foreach (HuFuStateControl state in map._hufu_states) {
			Inspector.Fill(state, 1);
		}
	}
}

// The team, skills, auto battle, formation, guardians and pets, run from the host's Game
// scene with the player's commands after a new game and the guide. What a chest, a battle or an
// event would hand over (exp books, mohun, bread, a guardian, a pet) is given through the
// game's own calls; the rest is taps.
using System;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class TeamTests
{
	/// <summary>A new game past the guide; the game's random numbers are seeded, so battles repeat.</summary>
	static HostSession NewGame()
	{
		HostSession s = new HostSession(true, 7);
		s.NewGame();
		s.PassGuide();
		return s;
	}

	/// <summary>Runs the commands; no handler may throw on the way.</summary>
	static string Run(HostSession s, params string[] lines)
	{
		string output = s.Run(lines);
		Assert.DoesNotContain("Exception", output);
		return output;
	}

	static string Saved(string key)
	{
		return PlayerPrefs.GetString("slot_0_" + key, "");
	}

	static string Tip(string key)
	{
		return "_tip_label: " + key;
	}

	/// <summary>The team screen: the hero's view and attributes; an exp book levels the hero; a dead hero is revived for gold.</summary>
	[Fact]
	public void TeamInfo_ExpBook_ReviveForGold()
	{
		using (HostSession s = NewGame()) {
			DataControl.Instance.AddExpBook(1);
			string team = Run(s, "tap HeroStateControl.OnClickHeroIcon", "screen");
			Assert.Contains("_teaminfo_dlg [open]", team);
			Assert.Contains("_name: hero_name_0", team);
			Assert.Contains("_level: ui_level1", team);
			Assert.Contains("_exp_book_count: x1", team);
			Assert.Contains("Text: attr_phy_attack", team);

			string book = Run(s, "tap TeamInfoControl.OnClickUseExpBook", "wait 1", "screen");
			Assert.Contains("_level: ui_level12", book);
			Assert.Contains("_exp_book_count: x0", book);
			Assert.Contains("_skill_point: 11", book);
			Assert.Contains("\"level\":12", Saved("hero0_level"));

			// A swipe shows the next hero in the team's order: a locked one, with what unlocks it.
			string next = Run(s, "swipe Left", "screen");
			Assert.Contains("_name: hero_name_1", next);
			Assert.True(TeamInfoControl.Instance._lock_mask.activeSelf);
			Run(s, "swipe Right");
			Assert.False(TeamInfoControl.Instance._lock_mask.activeSelf);

			string detail = Run(s, "tap TeamInfoControl.OnClickShowHeroDetail", "screen");
			Assert.Contains("_hero_detail_dlg [open]", detail);
			Assert.Contains("_hero_detail_title: hero_name_0", detail);
			Run(s, "tap TeamInfoControl.OnClickCloseHeroDetail", "tap TeamInfoControl.OnTouchTeamClose", "wait 1");
			// The map's hero bar shows the unspent skill points.
			Assert.Equal(Vector3.one, MapControl.Instance._hero_states[0]._upgrade_skill_tip.localScale);

			HeroBase hero = (HeroBase)DataControl.Instance._heros[0];
			hero.SetDead();
			DataControl.Instance.AddGold(2000 - (int)DataControl.Instance._gold);
			string dead = Run(s, "tap HeroStateControl.OnClickHeroIcon", "screen");
			int cost = Economicystem.GetRecoverHeroGold(12);
			Assert.Contains("_reborn_cost: " + Utils.GetNumberStr(cost, false), dead);
			string revived = Run(s, "tap TeamInfoControl.OnClickReborn", "screen");
			Assert.False(hero.IsDead());
			Assert.Equal(2000 - cost, (int)DataControl.Instance._gold);
			Assert.Contains(Tip("[ffff00]hero_name_0[ffffff] tip_fuhuo"), revived);
			Assert.Contains("\"isdead\":false", Saved("hero0_state"));
		}
	}

	/// <summary>Team screen refusals: no exp book left; a revive without the gold for it; a revive in the dream.</summary>
	[Fact]
	public void TeamInfo_NoExpBook_NoGoldForRevive_InDream()
	{
		using (HostSession s = NewGame()) {
			string book = Run(s, "tap HeroStateControl.OnClickHeroIcon", "tap TeamInfoControl.OnClickUseExpBook", "screen");
			Assert.Contains(Tip("tip_no_expbook"), book);
			Assert.Contains("_level: ui_level1", book);

			HeroBase hero = (HeroBase)DataControl.Instance._heros[0];
			hero.SetDead();
			DataControl.Instance.AddGold(-(int)DataControl.Instance._gold);
			string revive = Run(s, "tap TeamInfoControl.OnTouchTeamClose", "tap HeroStateControl.OnClickHeroIcon",
				"tap TeamInfoControl.OnClickReborn", "screen");
			Assert.Contains(Tip("tip_no_gold"), revive);
			Assert.True(hero.IsDead());
			Assert.True(TeamInfoControl.Instance._reborn.activeSelf);

			// In the dream no hero is revived, whatever the gold.
			DataControl.Instance.AddGold(Economicystem.GetRecoverHeroGold(1));
			// The dream opened, as the keeper's talk opens it.
			MapControl.Instance.StartCoroutine(MapControl.Instance.OpenDream());
			Assert.DoesNotContain("_reborn", Run(s, "tap TeamInfoControl.OnTouchTeamClose", "screen"));
			Run(s, "tap DreamControl.ShowGoToDreamDlg", "tap DreamControl.ConfirmGoToDream", "wait 3");
			Assert.True(DreamControl.Instance.InDream());
			string dream = Run(s, "tap HeroStateControl.OnClickHeroIcon", "tap TeamInfoControl.OnClickReborn", "screen");
			Assert.Contains(Tip("tip_cant_fuhuo"), dream);
			Assert.True(hero.IsDead());
			Assert.Equal(Economicystem.GetRecoverHeroGold(1), (int)DataControl.Instance._gold);
		}
	}

	/// <summary>
	/// Skills: at level 12 with 11 points, the later skill (learn level 11) is learned and raised in
	/// its info dialog; points and levels are saved.
	/// </summary>
	[Fact]
	public void SkillTree_LearnAndLevelSkill()
	{
		using (HostSession s = NewGame()) {
			DataControl.Instance.AddExpBook(1);
			Run(s, "tap HeroStateControl.OnClickHeroIcon", "tap TeamInfoControl.OnClickUseExpBook", "wait 1");
			string info = Run(s, "tap SkillItemControl#2.OnShowSkillInfo", "screen");
			Assert.Contains("_skill_info_dlg [open]", info);
			Assert.Contains("_skill_info_name: hero0_skill_2 (skill_type_active)", info);
			Assert.Contains("_skill_info_level: ui_level0", info);
			Assert.True(TeamInfoControl.Instance._skill_info_upgrade_btn.enabled);

			string learned = Run(s, "tap TeamInfoControl.SkillInfoAddLevel", "screen");
			Assert.DoesNotContain("_skill_info_dlg [open]", learned);
			Assert.Contains("_skill_point: 10", learned);
			Assert.Contains("skill_item(Clone)/_level/_level: ui_level1", learned);
			SkillBase skill = DataControl.Instance._heros[0]._skillTree._skillList[2];
			Assert.Equal(1, skill._currentLevel);
			Assert.Contains("\"skill2level\":1", Saved("hero0_state"));
			Assert.Contains("\"skillpoint\":10", Saved("hero0_level"));

			Run(s, "tap SkillItemControl#0.OnAddSkillLevel");
			Assert.Equal(2, DataControl.Instance._heros[0]._skillTree._skillList[0]._currentLevel);
			Assert.Contains("_skill_point: 9", Run(s, "screen"));
		}
	}

	/// <summary>
	/// Skill refusals: with no skill point, below a skill's learn level and at its top level the
	/// upgrade buttons are switched off and take no tap.
	/// </summary>
	[Fact]
	public void SkillTree_NoPoint_BelowLearnLevel_MaxLevel()
	{
		using (HostSession s = NewGame()) {
			string none = Run(s, "tap HeroStateControl.OnClickHeroIcon", "tap SkillItemControl#0.OnShowSkillInfo",
				"tap TeamInfoControl.SkillInfoAddLevel", "screen");
			Assert.Contains("no button for TeamInfoControl.SkillInfoAddLevel", none);
			Assert.Contains("_skill_info_dlg [open]", none);
			Assert.False(TeamInfoControl.Instance._skill_info_upgrade_btn.enabled);
			Assert.Equal(1, DataControl.Instance._heros[0]._skillTree._skillList[0]._currentLevel);

			DataControl.Instance.AddExpBook(2);
			Run(s, "tap TeamInfoControl.CloseSkillInfo", "tap TeamInfoControl.OnClickUseExpBook", "wait 1");
			// Learn level 11 at hero level 12: two ranks, then the third waits for level 13.
			Run(s, "tap SkillItemControl#2.OnAddSkillLevel", "tap SkillItemControl#2.OnAddSkillLevel");
			string third = Run(s, "tap SkillItemControl#2.OnAddSkillLevel", "tap SkillItemControl#2.OnShowSkillInfo", "tap TeamInfoControl.SkillInfoAddLevel");
			Assert.Contains("no button for SkillItemControl#2.OnAddSkillLevel", third);
			Assert.Contains("no button for TeamInfoControl.SkillInfoAddLevel", third);
			Assert.Equal(2, DataControl.Instance._heros[0]._skillTree._skillList[2]._currentLevel);
			Assert.Contains("_skill_point: 9", Run(s, "screen"));
			Assert.Contains("\"skill2level\":2", Saved("hero0_state"));

			// The first skill to its top level 10; one more is refused with points left.
			Run(s, "tap TeamInfoControl.CloseSkillInfo", "tap TeamInfoControl.OnClickUseExpBook", "wait 1");
			for (int i = 0; i < 9; i++) {
				Run(s, "tap SkillItemControl#0.OnAddSkillLevel");
			}
			string top = Run(s, "tap SkillItemControl#0.OnShowSkillInfo", "tap TeamInfoControl.SkillInfoAddLevel", "screen");
			Assert.Contains("no button for TeamInfoControl.SkillInfoAddLevel", top);
			Assert.Contains("_skill_point: 3", top);
			Assert.Equal(10, DataControl.Instance._heros[0]._skillTree._skillList[0]._currentLevel);
		}
	}

	/// <summary>
	/// The auto-battle order: the basic attack and the first skill go into the auto-battle order, the first place is
	/// taken out again; the order is saved and comes back with the next load of the game.
	/// </summary>
	[Fact]
	public void AutoBattle_SkillOrder()
	{
		using (HostSession s = NewGame()) {
			// The skill tree's items come first; the auto list follows: the basic attack, then the first skill.
			string list = Run(s, "tap HeroStateControl.OnClickHeroIcon", "tap TeamInfoControl.OnClickOpenAutoCastSetting", "screen");
			int basic = DataControl.Instance._heros[0]._skillTree._skillList.Count;
			Assert.Contains("_auto_cast_setting_dlg [open]", list);
			Assert.Contains("auto_battle_skill_item(Clone)/_name/_name: ui_battle_basic_atk", list);
			Assert.Contains("auto_battle_skill_item(Clone)/_name/_name: hero0_skill_0", list);
			Assert.DoesNotContain("auto_battle_skill_item(Clone)/_name/_name: hero0_skill_2", list);

			Run(s, "tap SkillItemControl#" + basic + ".OnAddToAutoCastList", "tap SkillItemControl#" + (basic + 1) + ".OnAddToAutoCastList");
			SkillTree tree = DataControl.Instance._heros[0]._skillTree;
			Assert.Equal(new[] { 100, 0 }, tree._skillOrder);
			AutoBattleSkillIconControl[] icons = TeamInfoControl.Instance._autobattle_skills;
			// The basic attack's place shows its icon (skill icons are art, not here).
			Assert.NotNull(icons[0]._icon.mainTexture);
			Assert.Contains("\"autobattle\":\"100|0\"", Saved("hero0_state"));

			Run(s, "tap AutoBattleSkillIconControl#0.OnClickRemove", "tap TeamInfoControl.OnClickCloseAutoCastSetting");
			Assert.Equal(new[] { 0 }, tree._skillOrder);
			// The order's icons close with the setting.
			Assert.Contains("no active AutoBattleSkillIconControl", Run(s, "tap AutoBattleSkillIconControl#0.OnClickRemove"));
			Assert.Null(icons[0]._icon.mainTexture);
			Assert.Contains("\"autobattle\":\"0\"", Saved("hero0_state"));

			Engine.LoadScene("Game");
			Engine.Run(1);
			Assert.Equal(new[] { 0 }, DataControl.Instance._heros[0]._skillTree._skillOrder);
		}
	}

	/// <summary>Auto-battle refusal: the order holds five places; a sixth is refused.</summary>
	[Fact]
	public void AutoBattle_SixthPlaceRefused()
	{
		using (HostSession s = NewGame()) {
			Run(s, "tap HeroStateControl.OnClickHeroIcon", "tap TeamInfoControl.OnClickOpenAutoCastSetting");
			int basic = DataControl.Instance._heros[0]._skillTree._skillList.Count;
			for (int i = 0; i < 5; i++) {
				Run(s, "tap SkillItemControl#" + (basic + 1) + ".OnAddToAutoCastList");
			}
			string full = Run(s, "tap SkillItemControl#" + basic + ".OnAddToAutoCastList", "screen");
			Assert.Contains(Tip("tip_novalid_autoslot"), full);
			Assert.Equal(new[] { 0, 0, 0, 0, 0 }, DataControl.Instance._heros[0]._skillTree._skillOrder);
		}
	}

	/// <summary>
	/// The formation: with a second hero hired, the first is taken out of its place and put back into the
	/// first free one; the new place is saved, the hero stands there in battle, and the team
	/// screen shows it in battle.
	/// </summary>
	[Fact]
	public void Formation_TakeOutAndPlace()
	{
		using (HostSession s = NewGame()) {
			DataControl.Instance.AddGold(DataControl.Instance._heros[3]._hire_price);
			// Home to the village and up to the knight for hire on its top row.
			Run(s, "tap MapControl.OnClickHome", "wait 2");
			s.Walk("UUUUUL");
			Run(s, "tap TouchControl.OnTouchUp", "wait 0.5", "tap HireControl.ConfirmHire");
			CharBase first = DataControl.Instance._heros[0];
			Assert.Equal(1, first._state._position);
			Assert.Equal(5, DataControl.Instance._heros[3]._state._position);

			string team = Run(s, "tap HeroStateControl.OnClickHeroIcon", "tap TeamInfoControl.OnShowZhenXing", "screen");
			Assert.Contains("_teamsetting_dlg [open]", team);
			Assert.True(TeamSettingControl.Instance._slots[1].GetHero() == first);

			string outOf = Run(s, "tap HeroSlotControl#1.OnClickHeroPos", "screen");
			Assert.Equal(-1, first._state._position);
			Assert.False(TeamSettingControl.Instance._slots[1].ExistHero());
			Assert.Contains("hero_select(Clone)/_desc/_desc: ui_click_on_battle", outOf);

			Run(s, "tap HeroSelectControl#0.OnClickSelect");
			Assert.Equal(0, first._state._position);
			Assert.True(TeamSettingControl.Instance._slots[0].GetHero() == first);
			Assert.Contains("\"position\":0", Saved("hero0_state"));
			Assert.Equal(new Vector3(-240, 160, 0), first.transform.localPosition);

			string closed = Run(s, "tap TeamSettingControl.OnClickClose", "screen");
			Assert.DoesNotContain("_teamsetting_dlg [open]", closed);
			Assert.Contains("_shangzhen_state_desc: ui_on_battled", closed);
		}
	}

	/// <summary>Formation refusal: the last hero in the team cannot be taken out.</summary>
	[Fact]
	public void Formation_LastHeroStays()
	{
		using (HostSession s = NewGame()) {
			string last = Run(s, "tap HeroStateControl.OnClickHeroIcon", "tap TeamInfoControl.OnShowZhenXing",
				"tap HeroSlotControl#1.OnClickHeroPos", "screen");
			Assert.Contains(Tip("tip_one_hero_atleast"), last);
			Assert.Equal(1, DataControl.Instance._heros[0]._state._position);
			Assert.True(TeamSettingControl.Instance._slots[1].ExistHero());
		}
	}

	/// <summary>
	/// Guardians: a guardian from a battle drop is shown with its skills, fed mohun to level up, equipped
	/// to the first hero from the team screen (and taken off again), and given a guardian weapon
	/// from the bag.
	/// </summary>
	[Fact]
	public void Guardian_Feed_EquipToHero_Weapon()
	{
		using (HostSession s = NewGame()) {
			MapControl.Instance.DropGuardToMap(GuardianSpirit.Generat(), null);
			DataControl.Instance.AddMohun(1);
			GuardianSpirit guard = GuardianSpiritManager.Instance._guards[0];
			Assert.True(GuardianSpiritManager.Instance._guard_btn.activeSelf);
			string dlg = Run(s, "wait 2", "tap SingleGuardControl.ShowDlg", "screen");
			Assert.Contains("_single_guard_show_dlg [open]", dlg);
			Assert.Contains("_name/_name: " + guard._descname, dlg);
			Assert.Contains("_lv/_lv: ui_level1", dlg);
			Assert.Contains("_skills0/_name/_name: " + guard._skills[0]._name, dlg);
			Assert.Contains("_mohun_count: x1", dlg);

			string fed = Run(s, "tap SingleGuardControl.OnClickEatMohun", "wait 1", "screen");
			Assert.True((int)guard._level > 1);
			Assert.Contains("_lv/_lv: ui_level" + (int)guard._level, fed);
			Assert.Contains("_mohun_count: x0", fed);
			Assert.Contains("\"level\":" + (int)guard._level, PlayerPrefs.GetString("guardianspirit_" + guard._index, ""));

			CharBase hero = DataControl.Instance._heros[0];
			float attack = hero._charAttribute.Attack();
			string select = Run(s, "tap SingleGuardControl.OnClickEquip", "tap TeamInfoControl.OnClickEquipGuard", "screen");
			Assert.Contains("_teaminfo_dlg [open]", select);
			Assert.Contains("_single_guard_show_dlg [open]", select);
			string equipped = Run(s, "tap SingleGuardControl.OnClickSelect", "screen");
			Assert.DoesNotContain("_single_guard_show_dlg [open]", equipped);
			Assert.True(hero._state._guard == guard);
			Assert.Equal(0, guard._hero_index);
			Assert.Equal(guard._index, PlayerPrefs.GetInt("slot_0_hero0_guard", -1));
			Assert.True(hero._charAttribute.Attack() > attack);

			// Taken off again from the team screen, then put back on.
			Run(s, "tap TeamInfoControl.OnClickEquipGuard", "tap SingleGuardControl.OnClickDrop");
			Assert.True(hero._state._guard == null);
			Assert.Equal(-1, guard._hero_index);
			Assert.Equal(-1, PlayerPrefs.GetInt("slot_0_hero0_guard", -1));
			Assert.True(SingleGuardControl.Instance._choose_btn_go.activeSelf);
			Run(s, "tap SingleGuardControl.OnClickSelect");
			Assert.True(hero._state._guard == guard);

			Equipment weapon = EquipmentGenerator.GetInstance().GeneratorWithTypeStar(5, 2, Equipment.EquipmentType.Guard_Weapon);
			BagControl.Instance.AddItem(weapon, -1, false);
			float guardGs = guard._attribute._gs;
			// Worn by a hero, the guardian's equip button is switched off.
			Assert.Contains("no button for SingleGuardControl.OnClickEquip", Run(s, "tap TeamInfoControl.OnTouchTeamClose",
				"tap SingleGuardControl.ShowDlg", "tap SingleGuardControl.OnClickEquip"));
			Run(s, "tap SingleGuardControl.OnClickEquipmentSlot GuardEquipSlot0");
			Assert.True(SingleGuardControl.Instance._equipment_select_dlg.activeSelf);
			Run(s, "tap EquipmentItemControl#0.OnClickSelect");
			Assert.True(guard._equipments[0] == weapon);
			Assert.False(SingleGuardControl.Instance._equipment_select_dlg.activeSelf);
			Assert.True(guard._attribute._gs > guardGs);
			Assert.Contains("\"equip0\"", PlayerPrefs.GetString("guardianspirit_" + guard._index, ""));
		}
	}

	/// <summary>
	/// Guardian refusals, then a release: no guardian to show; no mohun to feed; no guardian weapon in
	/// the bag; the last guardian and a locked one are not released; an unlocked one is, for mohun.
	/// </summary>
	[Fact]
	public void Guardian_Refusals_Release()
	{
		using (HostSession s = NewGame()) {
			// No guardian: its button is hidden.
			string none = Run(s, "tap SingleGuardControl.ShowDlg", "screen");
			Assert.Contains("no button for SingleGuardControl.ShowDlg", none);
			Assert.DoesNotContain("_single_guard_show_dlg [open]", none);

			MapControl.Instance.DropGuardToMap(GuardianSpirit.Generat(), null);
			GuardianSpirit first = GuardianSpiritManager.Instance._guards[0];
			string hungry = Run(s, "wait 3", "tap SingleGuardControl.ShowDlg", "tap SingleGuardControl.OnClickEatMohun", "screen");
			Assert.Contains(Tip("tip_no_mohun"), hungry);
			Assert.Equal(1, (int)first._level);

			string noWeapon = Run(s, "wait 3", "tap SingleGuardControl.OnClickEquipmentSlot GuardEquipSlot0", "screen");
			Assert.Contains(Tip("tip_no_equip"), noWeapon);
			Assert.False(SingleGuardControl.Instance._equipment_select_dlg.activeSelf);

			string last = Run(s, "wait 3", "tap SingleGuardControl.OnClickRelease", "screen");
			Assert.Contains(Tip("tip_cant_release_guard"), last);
			Assert.Single(GuardianSpiritManager.Instance._guards);

			// The second has a skill fewer (as one saved with a skill the game no longer has): the
			// first's last skill is not shown on it.
			GuardianSpirit second = GuardianSpirit.Generat();
			second._skills.RemoveAt(3);
			MapControl.Instance.DropGuardToMap(second, null);
			string locked = Run(s, "wait 3", "tap SingleGuardControl.ShowNextGuard", "tap SingleGuardControl.OnClickLocked",
				"tap SingleGuardControl.OnClickRelease", "screen");
			Assert.Contains("_index_info: 2/2", locked);
			Assert.DoesNotContain("_skills3/", locked);
			Assert.Contains(Tip("tip_item_locked"), locked);
			Assert.Equal(2, GuardianSpiritManager.Instance._guards.Count);
			Assert.Contains("\"locked\":1", PlayerPrefs.GetString("guardianspirit_" + second._index, ""));

			int mohun = (int)second._star * (1 + (int)second._level / 10);
			string released = Run(s, "wait 3", "tap SingleGuardControl.OnClickLocked", "tap SingleGuardControl.OnClickRelease", "screen");
			Assert.DoesNotContain("_single_guard_show_dlg [open]", released);
			Assert.Contains(Tip("guard_free_before" + second._descname + " tip_release_pet"), released);
			Assert.Contains("item_drop(Clone)/count: x" + mohun, released);
			Assert.Equal(mohun, DataControl.Instance.GetMohunCount());
			Assert.True(GuardianSpiritManager.Instance._guards.Count == 1 && GuardianSpiritManager.Instance._guards[0] == first);
			Assert.Equal("", PlayerPrefs.GetString("guardianspirit_" + second._index, ""));
		}
	}

	/// <summary>
	/// Pets: the first pet (the game's gift) is shown with its skills and fed bread; two more of one
	/// star fuse into one of the next star; a pet before the active one is released for items and
	/// bread, and the active pet stays active.
	/// </summary>
	[Fact]
	public void Pet_Detail_Feed_Fusion_Release()
	{
		using (HostSession s = NewGame()) {
			MapControl.Instance.DropPetToMap(Pet.GeneratePet(1), MapControl.Instance._player);
			Run(s, "wait 2");
			Pet pet = MapControl.Instance.GetPetList()[0];
			Assert.Equal(0, MapControl.Instance.GetCurPetIndex());
			string detail = Run(s, "tap PetStateControl.OnClicked", "screen");
			Assert.Contains("_single_pet_show_dlg [open]", detail);
			Assert.Contains("_pet_card/_name/_name: " + pet._descname, detail);
			Assert.Contains("_exp/_exp: 0/" + pet.LevelUpExp(), detail);
			foreach (PetSkill skill in pet.GetSkills().Values) {
				Assert.Contains("pet_skill(Clone)/_name/_name: " + skill.SkillName, detail);
			}

			DataControl.Instance.AddBread(1);
			string fed = Run(s, "tap SinglePetControl.OnClickFeed", "wait 1", "screen");
			Assert.True(pet.Level > 1);
			Assert.Contains("_pet_state/_lv/_lv: " + pet.Level, fed);
			Assert.Contains("_bread_count/_bread_count: 0", fed);
			Assert.Contains("\"level\":" + pet.Level, PlayerPrefs.GetString("pet_state", ""));

			// Two more one-star pets from battles; the shown pet fuses with the second.
			MapControl.Instance.DropPetToMap(Pet.GeneratePet(1), null);
			MapControl.Instance.DropPetToMap(Pet.GeneratePet(1), null);
			Pet other = MapControl.Instance.GetPetList()[2];
			Run(s, "wait 2", "tap SinglePetControl.OnClickClose", "tap PetStateControl.OnClicked", "tap SinglePetControl.OnClickFusion");
			Assert.True(SinglePetControl.Instance._fusion_dlg.activeSelf);
			// Card 0 is the shown pet's own card; the fusion cards follow.
			Run(s, "tap SelectSpiritControl#2.SetSelected", "tap SinglePetControl.OnClickFusionConfirm");
			Assert.Equal(2, MapControl.Instance.GetPetList().Count);
			Pet fused = MapControl.Instance.GetPetList()[0];
			Assert.Equal(2, fused.Star);
			Assert.DoesNotContain(other, MapControl.Instance.GetPetList());
			Assert.Contains("_pet_card/_name/_name: " + fused._descname, Run(s, "screen"));

			MapControl.Instance.DropPetToMap(Pet.GeneratePet(1), null);
			Pet active = MapControl.Instance.GetPetList()[1];
			string released = Run(s, "wait 2", "tap SinglePetControl.OnClickNext", "tap SinglePetControl.OnClickSetCur",
				"tap SinglePetControl.OnClickPre", "tap SinglePetControl.OnClickRelease", "wait 1", "screen");
			Assert.Equal(2, MapControl.Instance.GetPetList().Count);
			Assert.DoesNotContain("_single_pet_show_dlg [open]", released);
			Assert.Contains("tip_release_pet", released);
			Assert.Equal(2, DataControl.Instance.GetBreadCount());
			Assert.Same(active, MapControl.Instance._pet_state.GetPet());
		}
	}

	/// <summary>Pets: two three-star pets with the same skills fuse into a four-star pet with five skills.</summary>
	[Fact]
	public void Pet_Fusion_SameSkills()
	{
		using (HostSession s = NewGame()) {
			Pet pet = Pet.GeneratePet(3);
			MapControl.Instance.DropPetToMap(pet, null);
			MapControl.Instance.DropPetToMap(Pet.LoadPet(Pet.SavePet(pet)), null);
			Run(s, "wait 2", "tap PetStateControl.OnClicked", "tap SinglePetControl.OnClickFusion",
				"tap SelectSpiritControl#1.SetSelected", "tap SinglePetControl.OnClickFusionConfirm");
			Pet fused = MapControl.Instance.GetPetList()[0];
			Assert.Equal(4, fused.Star);
			Assert.Equal(5, fused.GetSkills().Count);
		}
	}

	/// <summary>
	/// Pet refusals: no pet to show; no bread to feed; a locked pet is not released; a pet at its
	/// top level eats no bread.
	/// </summary>
	[Fact]
	public void Pet_Refusals()
	{
		using (HostSession s = NewGame()) {
			Assert.Contains(Tip("tip_no_pet"), Run(s, "tap PetStateControl.OnClicked", "screen"));

			MapControl.Instance.DropPetToMap(Pet.GeneratePet(1), MapControl.Instance._player);
			Run(s, "wait 2");
			Pet pet = MapControl.Instance.GetPetList()[0];
			string hungry = Run(s, "tap PetStateControl.OnClicked", "tap SinglePetControl.OnClickFeed", "screen");
			Assert.Contains(Tip("tip_no_bread"), hungry);
			Assert.Equal(1, pet.Level);

			string locked = Run(s, "wait 3", "tap SinglePetControl.OnClickLocked", "tap SinglePetControl.OnClickRelease", "screen");
			Assert.Contains(Tip("tip_item_locked"), locked);
			Assert.Single(MapControl.Instance.GetPetList());
			Assert.Contains("\"locked\":1", PlayerPrefs.GetString("pet_state", ""));

			DataControl.Instance.AddBread(100);
			while (pet.Level < pet.GetMaxLevel()) {
				Run(s, "tap SinglePetControl.OnClickFeed");
			}
			int bread = DataControl.Instance.GetBreadCount();
			Run(s, "tap SinglePetControl.OnClickFeed");
			Assert.Equal(bread, DataControl.Instance.GetBreadCount());
			Assert.Equal(40, pet.Level);
		}
	}

	/// <summary>
	/// Guardians and pets in battle: the first hero's guardian follows up its attacks (its picture shows on
	/// the hero), and the active pet gains exp from the win.
	/// </summary>
	[Fact]
	public void Guardian_And_Pet_InBattle()
	{
		using (HostSession s = NewGame()) {
			MapControl.Instance.DropGuardToMap(GuardianSpirit.Generat(), null);
			Run(s, "wait 2", "tap SingleGuardControl.ShowDlg", "tap SingleGuardControl.OnClickEquip", "tap TeamInfoControl.OnClickEquipGuard",
				"tap SingleGuardControl.OnClickSelect", "tap TeamInfoControl.OnTouchTeamClose");
			MapControl.Instance.DropPetToMap(Pet.GeneratePet(1), MapControl.Instance._player);
			Run(s, "wait 2");
			Pet pet = MapControl.Instance.GetPetList()[0];

			// The enemy group at (5,6), reached along row 7; the auto-battle switch on.
			Run(s, "tap TouchControl.OnTouchRight", "wait 0.3", "tap TouchControl.OnTouchRight", "wait 0.3",
				"tap TouchControl.OnTouchRight", "wait 0.3", "tap TouchControl.OnTouchRight", "wait 0.3", "tap TouchControl.OnTouchDown", "wait 0.3", "tap BattleControl.OnClickAutoBattle");
			Assert.True(BattleControl.Instance._battle_all.activeInHierarchy);
			bool guardShown = false;
			for (int i = 0; i < 600 && BattleControl.Instance._battle_all.activeInHierarchy; i++) {
				Run(s, "wait 0.1");
				guardShown |= HostCommands.FindActive("BattleGuard").Exists(c => c.transform.parent == DataControl.Instance._heros[0].transform);
			}
			Run(s, "wait 3");
			Assert.False(BattleControl.Instance._battle_all.activeInHierarchy);
			Assert.False(DataControl.Instance._heros[0].IsDead());
			Assert.True(guardShown);
			Assert.True(pet.Exp > 0 || pet.Level > 1);
		}
	}
}

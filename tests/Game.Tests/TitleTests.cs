// Tests of the title screen, the saves, the settings and the editor menu, run from the host's
// scenes with the player's commands.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection never run in parallel, which these tests need because they
/// all share the static Engine, the singleton controls and the same PlayerPrefs.
/// </summary>
[Collection("Engine")]
public class TitleTests
{
	/// <summary>
	/// Appended to a slot's name to match that slot's content label in the screen dump, as in
	/// "SaveSlot2" + SlotContent + "ui_unused".
	/// </summary>
	const string SlotContent = "/_save_slot_content/_save_slot_content: ";

	/// <summary>The host started again on the same save file: a new engine at the title screen.</summary>
	static void Restart()
	{
		// The prefs are reloaded after the reset, so the new engine reads only what the previous
		// run wrote, and slots seeded by a test appear on the title.
		Engine.Reset();
		Engine.ReloadPrefs();
		Engine.LoadScene("Start");
		// Steps the Start scene for a tenth of a second before the caller looks up slots or taps a
		// button.
		Engine.Run(0.1f);
	}

	static SaveSlotControl Slot(int index)
	{
		// Single throws if no active slot has this index or more than one does, and Cast throws on
		// any found object that is not a SaveSlotControl.
		return HostCommands.FindActive("SaveSlotControl").Cast<SaveSlotControl>().Single(c => c._save_slot_index == index);
	}

	static int BagCount()
	{
		// Counts every bag entry, equipment or not, so it can differ from BagEquipment().Count.
		return BagControl.Instance.GetItems().Count;
	}

	static List<Equipment> BagEquipment()
	{
		// OfType keeps only Equipment and drops nulls, so other items in the bag are not counted.
		return BagControl.Instance.GetItems().Values.Select(c => c.GetItem()).OfType<Equipment>().ToList();
	}

	/// <summary>Back to the title screen through the options' home button.</summary>
	static string GoHome(HostSession s)
	{
		// The half-second wait lets the Start scene load before the screen dump is taken and
		// returned.
		return s.Run("tap TouchControl.OnTouchOptionOpen", "tap OptionControl.OnTouchHome", "wait 0.5", "screen");
	}

	/// <summary>A step in the given direction; returns the screen after it.</summary>
	static string Step(HostSession s, string direction)
	{
		// The direction is appended to the handler name, so "Left" taps TouchControl.OnTouchLeft.
		return s.Run("tap TouchControl.OnTouch" + direction, "wait 0.5", "screen");
	}

	[Fact]
	public void ChooseStartAndDeleteASlot()
	{
		using (HostSession s = new HostSession()) {
			// Slot 2 is selected before anything is started, so NewGame(2) and the delete button
			// below act on it rather than on the default slot 0.
			s.Run("tap SaveSlotControl#2.OnClickSelect");
			Assert.True(Slot(2)._glow.activeSelf);
			Assert.False(Slot(0)._glow.activeSelf);
			Assert.Equal(2, DataControl.GetCurSaveSlot());

			s.NewGame(2);
			Assert.Equal("Game", Engine.CurrentScene);
			s.PassGuide();
			// The save version is read from the prefs with a default of 0, so a slot that was
			// never stamped fails the check.
			Assert.Equal(DataControl._save_version, PlayerPrefs.GetInt("slot_2_save_version", 0));

			string title = GoHome(s);
			Assert.Equal("Start", Engine.CurrentScene);
			Assert.Contains("SaveSlot2" + SlotContent + "ui_under1ui_under_end", title);
			Assert.Contains("SaveSlot0" + SlotContent + "ui_unused", title);
			Assert.True(Slot(2)._glow.activeSelf);
			Assert.True(Slot(2)._delete_btn.activeSelf);
			Assert.False(Slot(0)._delete_btn.activeSelf);

			// Deleting acts on the selected slot, and every key under "slot_2_" that was checked
			// here must be gone.
			title = s.Run("tap TitleControl.OnClickDelete", "screen");
			Assert.Contains("SaveSlot2" + SlotContent + "ui_unused", title);
			Assert.False(Slot(2)._delete_btn.activeSelf);
			Assert.False(PlayerPrefs.HasKey("slot_2_state"));
			Assert.False(PlayerPrefs.HasKey("slot_2_game_progress"));
		}
	}

	/// <summary>
	/// A used slot keeps the save version it was stamped with when it is started again, and a slot
	/// in its second cycle shows the cycle badge.
	/// </summary>
	[Fact]
	public void AUsedSlotKeepsItsVersion_ASecondCycleShowsItsBadge()
	{
		using (HostSession s = new HostSession()) {
			// Slot 1 is seeded as used in the prefs before Restart, so the title builds it from
			// these keys alone.
			PlayerPrefs.SetInt("slot_1_state", 1);
			PlayerPrefs.SetInt("slot_1_save_version", 1);
			PlayerPrefs.SetInt("slot_1_zhoumu", 1);
			PlayerPrefs.SetInt("slot_1_last_map_index", 4);
			Restart();
			string title = s.Run("screen");
			// The stored map index 4 is expected in the label as ui_under5.
			Assert.Contains("SaveSlot1" + SlotContent + "ui_under5ui_under_end", title);
			// The stored zhoumu value 1 shows as "2", and its badge's parent is shown only for
			// this slot.
			Assert.Equal("2", Slot(1)._zhoumu.text);
			Assert.True(Slot(1)._zhoumu.transform.parent.gameObject.activeSelf);
			Assert.False(Slot(0)._zhoumu.transform.parent.gameObject.activeSelf);

			s.NewGame(1);
			// Starting the used slot keeps its stored version 1 instead of stamping a new one.
			Assert.Equal(1, PlayerPrefs.GetInt("slot_1_save_version", 0));
			Assert.Contains("_save_version_lb: v1.0", s.Run("screen"));
		}
	}

	[Fact]
	public void TheGameStateSurvivesARestartOfTheHost()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame(1);
			s.PassGuide();
			// Two bottles used, each after the trap at (6,1) has hurt the party.
			s.Walk("RRRDDDDDDRR", 0.3f);
			s.Run("tap UseMapItemControl.OnTouchFullHpMp");
			s.Walk("LR", 0.3f);
			s.Run("tap UseMapItemControl.OnTouchFullHpMp");
			// The home tap with a two-second wait lands at the home spawn, where the steps below
			// take the first gift and the first pet.
			s.Run("menu AddGold", "menu AddDiamond", "menu GetBread", "tap MapControl.OnClickHome", "wait 2");
			Step(s, "Left");
			Step(s, "Up");
			s.Run("tap TouchControl.OnTouchLeft", "tap EventControl.OnClickNext");
			// The gold label's text is kept because AddGold adds a random amount (see
			// TheEditorMenuItems), so the value after the restart can only be compared with it.
			string gold = DataControl.Instance._gold_label.text;
			Assert.Equal(1, BagCount());
			Assert.Single(MapControl.Instance.GetPetList());

			Restart();
			Assert.True(Slot(1)._glow.activeSelf);
			Assert.True(Slot(1)._delete_btn.activeSelf);
			// Start loads slot 1, which stays selected across the restart, as the glow above
			// shows.
			string game = s.Run("tap TitleControl.OnClickStart", "wait 6", "screen");
			Assert.Contains("_gold_label: " + gold, game);
			Assert.Contains("_diamond_label: 4000", game);
			Assert.Contains("_recover_bottle_label: 1/3", game);
			Assert.Equal(1, DataControl.Instance._recover_bottle_count);
			Assert.DoesNotContain("FirstRun [open]", game);
			Assert.DoesNotContain("FangChenMiDlg [open]", game);
			// The load must not reopen the guide, because the saved progress is GuideOver.
			Assert.Equal(GameProgress.GuideOver, DataControl.Instance._game_progress);
			Assert.Equal(-100, MapControl.Instance.GetCurMapIndex());
			Assert.Equal(1000, DataControl.Instance.GetBreadCount());
			Equipment sword = Assert.Single(BagEquipment());
			Assert.Equal(Equipment.EquipmentType.Weapon_Sword, sword._type);
			Assert.Equal(3, (int)sword._star);
			Assert.Single(MapControl.Instance.GetPetList());
		}
	}

	[Fact]
	public void TheGuideLeadsFromANewSlotToGuideOver()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			// A fresh slot opens on FirstRun, the start of the guide.
			Assert.Contains("UI Root/FirstRun [open]", s.Run("screen"));
			// The move buttons are hidden and the arrow keys do nothing.
			Assert.False(TouchControl.Instance._map_move_btns.activeSelf);
			Vector2 start = MapControl.Instance.GetPlayerPos();
			// An arrow key while FirstRun is open leaves the player where it is.
			s.Run("key RightArrow", "wait 0.5");
			Assert.Equal(start, MapControl.Instance.GetPlayerPos());

			// Hiding FirstRun moves the progress to MoveGuide and places the player at (1,7).
			string guide = s.Run("tap GuideControl.OnHideFirstRun", "wait 3", "screen");
			Assert.Equal(GameProgress.MoveGuide, DataControl.Instance._game_progress);
			Assert.Contains("UI Root/EventDlg/Title: ev_moveguide_char_0", guide);
			Assert.DoesNotContain("FirstRun [open]", guide);
			Assert.Equal(new Vector2(1, 7), MapControl.Instance.GetPlayerPos());

			GuideControl g = GuideControl.Instance;
			Assert.Contains("UI Root/GuideUI [open]", s.Run("tap EventControl.OnClickNext", "screen"));
			Assert.True(g._guide_ui_move.activeSelf);

			// Each OnGuideUIClose moves the progress one stage on: MoveGuide,
			// FirstShowHeroInfoBtn, FirstShowHeroInfoDetail, then GuideOver.
			s.Run("tap GuideControl.OnGuideUIClose");
			Assert.Equal(GameProgress.FirstShowHeroInfoBtn, DataControl.Instance._game_progress);
			Assert.False(g._guide_ui_move.activeSelf);
			Assert.True(g._guide_ui_heroinfo1.activeSelf);

			s.Run("tap GuideControl.OnGuideUIClose");
			Assert.Equal(GameProgress.FirstShowHeroInfoDetail, DataControl.Instance._game_progress);
			Assert.True(g._guide_ui_heroinfo2.activeSelf);
			Assert.True(TeamInfoControl.Instance.IsShowing());

			s.Run("tap GuideControl.OnGuideUIClose");
			Assert.Equal(GameProgress.GuideOver, DataControl.Instance._game_progress);
			// The end of the guide is written to the slot's prefs at once, not only kept in
			// memory.
			Assert.Equal((int)GameProgress.GuideOver, PlayerPrefs.GetInt("slot_0_game_progress", 0));
			Assert.False(g._guide_ui.activeSelf);
			Assert.False(TeamInfoControl.Instance.IsShowing());
			// No control scheme has been chosen on this device yet, so the scheme dialog opens at
			// the end of the guide.
			Assert.True(OptionControl.Instance._control_choose_dlg.activeSelf);

			s.Run("tap OptionControl.OnChooseControl1", "tap OptionControl.OnTouchControlSettingClose", "tap TouchControl.OnTouchRight", "wait 0.5");
			// The default of 3 keeps a missing key from passing; OnChooseControl1 stores 0.
			Assert.Equal(0, PlayerPrefs.GetInt("controlsetting", 3));
			Assert.Equal(new Vector2(2, 7), MapControl.Instance.GetPlayerPos());
		}
	}

	/// <summary>
	/// A guide that ends when a control scheme is already chosen does not ask for one again; a
	/// slot left halfway through the guide is finished on its next load.
	/// </summary>
	[Fact]
	public void AChosenSchemeIsNotAskedAgain_AHalfwayGuideIsFinishedOnLoad()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame(0);
			s.PassGuide();
			GoHome(s);
			// The scheme key is device-wide, so the guide on slot 1 runs with the scheme slot 0
			// already chose.
			s.NewGame(1);
			s.Run("tap GuideControl.OnHideFirstRun", "wait 3", "tap EventControl.OnClickNext", "tap GuideControl.OnGuideUIClose",
				"tap GuideControl.OnGuideUIClose", "tap GuideControl.OnGuideUIClose");
			Assert.Equal(GameProgress.GuideOver, DataControl.Instance._game_progress);
			Assert.False(OptionControl.Instance._control_choose_dlg.activeSelf);
			Assert.Equal(0, PlayerPrefs.GetInt("controlsetting", 3));

			GoHome(s);
			s.NewGame(2);
			// Only one close, so slot 2 is saved halfway through the guide at
			// FirstShowHeroInfoBtn.
			s.Run("tap GuideControl.OnHideFirstRun", "wait 3", "tap EventControl.OnClickNext", "tap GuideControl.OnGuideUIClose");
			Assert.Equal(GameProgress.FirstShowHeroInfoBtn, DataControl.Instance._game_progress);
			Restart();
			// Start loads slot 2 because it was the last slot selected before the restart.
			string game = s.Run("tap TitleControl.OnClickStart", "wait 1", "screen");
			Assert.Equal(GameProgress.GuideOver, DataControl.Instance._game_progress);
			Assert.Equal((int)GameProgress.GuideOver, PlayerPrefs.GetInt("slot_2_game_progress", 0));
			Assert.DoesNotContain("GuideUI [open]", game);
			Vector2 start = MapControl.Instance.GetPlayerPos();
			s.Run("key RightArrow", "wait 0.5");
			// Arrow keys work again, so the finished guide gives the player back its move.
			Assert.Equal(new Vector2(start.x + 1, start.y), MapControl.Instance.GetPlayerPos());
		}
	}

	[Fact]
	public void FirstGiftFirstPetSecondPet()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			s.Run("tap MapControl.OnClickHome", "wait 2");
			// The home tap lands the player at (15,2), and the gift and pet spots below are
			// reached from there.
			Assert.Equal(new Vector2(15, 2), MapControl.Instance.GetPlayerPos());

			Step(s, "Left");
			Equipment sword = Assert.Single(BagEquipment());
			Assert.Equal(Equipment.EquipmentType.Weapon_Sword, sword._type);
			Assert.Equal(3, (int)sword._star);
			// The first-gift flag is stored under the slot's prefix, while the pet flags checked
			// at the end are not.
			Assert.Equal(1, PlayerPrefs.GetInt("slot_0_firstgift", 0));

			Step(s, "Up");
			Assert.Contains("EventDlg/Title: ev_firstpet_char_0", Step(s, "Left"));
			s.Run("tap EventControl.OnClickNext");
			Assert.Single(MapControl.Instance.GetPetList());

			Step(s, "Down");
			Step(s, "Down");
			// Two steps down from the first pet's spot, a step left meets the second pet's talk.
			Assert.Contains("EventDlg/Title: ev_secondpet_char_0", Step(s, "Left"));
			s.Run("tap EventControl.OnClickNext");
			Assert.Equal(2, MapControl.Instance.GetPetList().Count);
			Assert.Equal(1, PlayerPrefs.GetInt("firstpet", 0));
			Assert.Equal(1, PlayerPrefs.GetInt("secondpet", 0));
		}
	}

	/// <summary>
	/// Each gift is given once: the first gift once per slot, the pets once on the device; the
	/// first pet's talk is gone once the pet is got.
	/// </summary>
	[Fact]
	public void GiftsAreGivenOnce()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame(0);
			s.PassGuide();
			s.Run("tap MapControl.OnClickHome", "wait 2");
			Step(s, "Left");
			// The second step left returns to the gift spot, and the bag must still hold only the
			// one sword.
			Step(s, "Left");
			Assert.Single(BagEquipment());
			Step(s, "Up");
			// The second bump and its Next must not add a second pet.
			s.Run("tap TouchControl.OnTouchLeft", "tap EventControl.OnClickNext", "tap TouchControl.OnTouchLeft", "tap EventControl.OnClickNext");
			Assert.Single(MapControl.Instance.GetPetList());

			// The rate-the-app gift taken on this device adds its unique item to a first gift.
			GoHome(s);
			// Set before slot 1 starts, so its first gift is built with this key present.
			PlayerPrefs.SetInt("hasgot_commentgift_104", 1);
			s.NewGame(1);
			s.PassGuide();
			s.Run("tap MapControl.OnClickHome", "wait 2");
			Step(s, "Left");
			// The sword plus the item named fixed_equip_name_1 make two pieces.
			Assert.Equal(2, BagEquipment().Count);
			Assert.Single(BagEquipment(), e => e._descname == "fixed_equip_name_1");
			Step(s, "Up");
			// The firstpet key is device-wide, so on slot 1 the bump opens no talk and no second
			// pet is added.
			string bump = Step(s, "Left");
			Assert.DoesNotContain("EventDlg [open]", bump);
			Assert.Single(MapControl.Instance.GetPetList());
		}
	}

	/// <summary>
	/// A save from before versioning (version 0) that had finished the guide gets the old-save
	/// award once: two charms and six exp books; one still in the guide gets none.
	/// </summary>
	[Fact]
	public void OldSaveAward()
	{
		using (HostSession s = new HostSession()) {
			// No save_version key is written, so both slots read as version 0.
			foreach (int slot in new[] { 0, 1 }) {
				PlayerPrefs.SetInt("slot_" + slot + "_state", 1);
			}
			PlayerPrefs.SetInt("slot_0_game_progress", (int)GameProgress.GuideOver);
			PlayerPrefs.SetInt("slot_1_game_progress", (int)GameProgress.FirstShowHeroInfoBtn);
			// A scheme is already stored, so the scheme dialog does not come up when a load
			// finishes the guide.
			PlayerPrefs.SetInt("controlsetting", 0);
			Restart();

			// Slot 1 is still in the guide, so it gets no award but is stamped with version 1.
			s.NewGame(1);
			Assert.False(DataControl.Instance._old_save_award.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("slot_1_save_version", 0));

			GoHome(s);
			string game = s.Run("tap SaveSlotControl#0.OnClickSelect", "tap TitleControl.OnClickStart", "wait 1", "screen");
			Assert.True(DataControl.Instance._old_save_award.activeSelf);
			// While the award is shown the move buttons stay hidden.
			Assert.False(TouchControl.Instance._map_move_btns.activeSelf);
			Assert.Contains("_save_version_lb: v1.0", game);

			s.Run("tap DataControl.OnGetOldSaveAward", "wait 1");
			Assert.False(DataControl.Instance._old_save_award.activeSelf);
			Assert.True(TouchControl.Instance._map_move_btns.activeSelf);
			// Counts the charm slots that now hold a charm; two are expected.
			Assert.Equal(2, MapControl.Instance._hufu_states.Count(h => h.GetHuFu() != null));
			Assert.Equal(6, DataControl.Instance.GetExpBookCount());

			GoHome(s);
			// Slot 0 is still selected, and the award must not come back once it has been taken.
			s.Run("tap TitleControl.OnClickStart", "wait 1");
			Assert.False(DataControl.Instance._old_save_award.activeSelf);
		}
	}

	[Fact]
	public void OptionsSoundMusicAndControlSchemeAreKept()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			OptionControl o = OptionControl.Instance;
			Assert.Contains("OptionControl/_option_dlg [open]", s.Run("tap TouchControl.OnTouchOptionOpen", "screen"));
			Assert.False(TouchControl.Instance._map_move_btns.activeSelf);

			s.Run("tap OptionControl.OnChangeSound", "tap OptionControl.OnChangeMusic");
			Assert.Equal(0f, NGUITools.soundVolume);
			Assert.False(o._sound_inside.activeSelf);
			Assert.False(o._music_inside.activeSelf);
			// Read with a default of 1, so a missing key fails.
			Assert.Equal(0, PlayerPrefs.GetInt("soundon", 1));
			Assert.Equal(0, PlayerPrefs.GetInt("musicon", 1));
			// The free-diamond switch leaves the music as it is.
			s.Run("tap OptionControl.OnChangeFreeDiamond", "tap OptionControl.OnChangeFreeDiamond");
			Assert.False(SoundManager.Instance._backSource.isPlaying);

			s.Run("tap OptionControl.OnTouchControlSetting", "tap OptionControl.OnChooseControl3", "tap OptionControl.OnTouchControlSettingClose");
			// OnChooseControl3 shows selection index 2 and hides the joystick: OnChooseControlN
			// stores scheme N-1, so OnChooseControl1 stored 0 in the guide test and
			// OnChooseControl4 gives 3 below.
			Assert.True(o._control_selections[2].activeSelf);
			Assert.False(o._joystick.transform.parent.gameObject.activeSelf);
			Assert.True(TouchControl.Instance._map_move_btns.activeSelf);

			s.Run("tap TouchControl.OnTouchOptionOpen", "tap OptionControl.OnTouchControlSetting", "tap OptionControl.OnChooseControl1",
				"tap OptionControl.OnTouchControlSettingClose");
			Assert.True(o._joystick.transform.parent.gameObject.activeSelf);
			Assert.True(o._joystick.MoveBase);
			// Scheme 4 is the last one chosen, so it is the one the restart must keep.
			s.Run("tap TouchControl.OnTouchOptionOpen", "tap OptionControl.OnTouchControlSetting", "tap OptionControl.OnChooseControl4",
				"tap OptionControl.OnTouchControlSettingClose");

			Restart();
			s.Run("tap TitleControl.OnClickStart", "wait 1");
			// The restart built a new OptionControl, so the old reference is fetched again.
			o = OptionControl.Instance;
			Assert.Equal(0f, NGUITools.soundVolume);
			Assert.False(o._sound_inside.activeSelf);
			Assert.False(o._music_inside.activeSelf);
			Assert.True(o._control_selections[3].activeSelf);
			Assert.False(o._joystick.transform.parent.gameObject.activeSelf);
			Assert.Equal(3, DataControl.Instance.GetControlSetting());

			s.Run("tap TouchControl.OnTouchOptionOpen", "tap OptionControl.OnChangeSound", "tap OptionControl.OnChangeMusic",
				"tap OptionControl.OnTouchOptionClose");
			Assert.Equal(1f, NGUITools.soundVolume);
			Assert.True(SoundManager.Instance._backSource.isPlaying);
			// The default is 0 here, so only a stored 1 passes.
			Assert.Equal(1, PlayerPrefs.GetInt("soundon", 0));
			Assert.Equal(1, PlayerPrefs.GetInt("musicon", 0));
		}
	}

	[Fact]
	public void HelpOpensAndCloses()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			Assert.Contains("TouchControl/_tutorial_dlg [open]", s.Run("tap TouchControl.OnTouchToturialOpen", "screen"));
			// The move buttons are hidden while the help is open and shown again when it closes.
			Assert.False(TouchControl.Instance._map_move_btns.activeSelf);

			Assert.DoesNotContain("_tutorial_dlg [open]", s.Run("tap TouchControl.OnTouchToturialClose", "screen"));
			Assert.True(TouchControl.Instance._map_move_btns.activeSelf);
		}
	}

	/// <summary>In a battle neither the options nor the help open.</summary>
	[Fact]
	public void OptionsAndHelpAreRefusedInABattle()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			// Four steps right and one down lead into a battle.
			foreach (string direction in new[] { "Right", "Right", "Right", "Right", "Down" }) {
				s.Run("tap TouchControl.OnTouch" + direction, "wait 0.5");
			}
			string battle = s.Run("tap TouchControl.OnTouchOptionOpen", "tap TouchControl.OnTouchToturialOpen", "screen");
			Assert.Contains("UI Root/BattleAll [open]", battle);
			Assert.DoesNotContain("_option_dlg [open]", battle);
			Assert.DoesNotContain("_tutorial_dlg [open]", battle);
		}
	}

	/// <summary>
	/// Back twice within a second opens the quit dialog; two presses further apart do not. Its
	/// close button closes it and the game goes on; its quit button ends the game.
	/// </summary>
	[Fact]
	public void TheQuitDialogOpensOnADoubleBack()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			// The 1.5-second gap is longer than the one-second window, so the second press only
			// starts a new one.
			string slow = s.Run("key Escape", "wait 1.5", "key Escape", "screen");
			Assert.DoesNotContain("_quit_dlg [open]", slow);

			// The leading wait lets the earlier press run out before the 0.5-second pair opens the
			// dialog.
			string quick = s.Run("wait 1.5", "key Escape", "wait 0.5", "key Escape", "screen");
			Assert.Contains("UI Root/PluginManager/_quit_dlg [open]", quick);

			Assert.DoesNotContain("_quit_dlg [open]", s.Run("tap PluginManager.OnClickCloseQuit", "screen"));
			Assert.False(Engine.QuitRequested);

			s.Run("wait 1.5", "key Escape", "wait 0.5", "key Escape", "tap PluginManager.OnClickQuit");
			Assert.True(Engine.QuitRequested);
		}
	}

	/// <summary>A diamond count of 580,000 or more marks the device as cheating at the next load; 576,000 does not.</summary>
	[Fact]
	public void AnImpossibleDiamondCountSetsTheCheatFlag()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			// Each AddDiamond adds 4000 (see TheEditorMenuItems), so 144 calls give 576,000; one
			// more gives 580,000.
			for (int i = 0; i < 144; i++) {
				s.Run("menu AddDiamond");
			}
			// The count is only checked when a slot is loaded, so the test goes home and starts
			// again.
			GoHome(s);
			s.Run("tap TitleControl.OnClickStart", "wait 1");
			Assert.Equal(576000, (int)DataControl.Instance._diamond);
			Assert.False(PlayerPrefs.HasKey("cheat"));

			s.Run("menu AddDiamond");
			GoHome(s);
			List<string> log = new List<string>();
			// Engine.Log is swapped for a list so the load's output can be checked, and the
			// finally block puts the old logger back for the tests that run after this one.
			System.Action<string> print = Engine.Log;
			Engine.Log = log.Add;
			try {
				s.Run("tap TitleControl.OnClickStart", "wait 1");
			} finally {
				Engine.Log = print;
			}
			Assert.Equal(1, PlayerPrefs.GetInt("cheat", 0));
			Assert.Contains("Umeng SetUserLevel 58", log);
		}
	}

	[Fact]
	public void TheEditorMenuItems()
	{
		using (HostSession s = new HostSession()) {
			s.NewGame();
			s.PassGuide();
			string screen = s.Run("menu AddGold", "screen");
			int gold = DataControl.Instance._gold;
			// A single AddGold adds a random amount in this range, so the exact label is built
			// from the value read back.
			Assert.InRange(gold, 100000200, 900000199);
			Assert.Contains("_gold_label: " + Utils.GetNumberStr(gold), screen);
			for (int i = 0; i < 9; i++) {
				s.Run("menu AddGold");
			}
			// Ten calls of at least 100,000,200 each would pass 1,000,002,000, so landing on
			// exactly 1,000,000,000 shows the gold is capped.
			Assert.Equal(1000000000, (int)DataControl.Instance._gold);

			Assert.Contains("_diamond_label: 4000", s.Run("menu AddDiamond", "screen"));
			s.Run("menu GetBread", "menu GetExpBook");
			Assert.Equal(1000, DataControl.Instance.GetBreadCount());
			Assert.Equal(1000, DataControl.Instance.GetExpBookCount());

			s.Run("menu Get5StarEquip");
			// Counts only the pieces of 1 to 5 stars; 120 are expected.
			Assert.Equal(120, BagEquipment().Count(e => (int)e._star >= 1 && (int)e._star <= 5));
			s.Run("menu Get6StarEquip");
			// 120 plus the one 6-star piece; the first gift is never taken in this test.
			Assert.Equal(121, BagCount());
			Assert.Single(BagEquipment(), e => (int)e._star == 6);

			// The hero's level key exists once the guide has run, so its removal by ClearHeroState
			// can be seen.
			Assert.True(PlayerPrefs.HasKey("slot_0_hero0_level"));
			s.Run("menu ClearHeroState");
			Assert.False(PlayerPrefs.HasKey("slot_0_hero0_level"));

			s.Run("menu ClearAllData");
			Assert.False(PlayerPrefs.HasKey("slot_0_state"));
			// ClearAllData removes slot keys and device-wide keys such as diamond.
			Assert.False(PlayerPrefs.HasKey("diamond"));
		}
	}
}

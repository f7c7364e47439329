// Tests of the host: the scenes it builds, driven with the player's commands as the README starts
// them (Scenes.Register, the "Start" scene), and the screen it prints.
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HostTests
{
	/// <summary>
	/// A new game in slot 0: the real-name notice opens after 5 s, an adult ID passes the check
	/// through the server stand-in, the guide's first steps run and the player takes a step.
	/// </summary>
	[Fact]
	public void NewGame_RealNameCheck_Guide_FirstStep()
	{
		using (HostSession s = new HostSession()) {
			Assert.Contains("ui_unused", s.Run("screen"));

			string game = s.Run("tap SaveSlotControl#0.OnClickSelect", "tap TitleControl.OnClickStart", "wait 6", "screen");
			Assert.Equal("Game", Engine.CurrentScene);
			Assert.Contains("UI Root/FirstRun [open]", game);
			Assert.Contains("UI Root/FangChenMiDlg [open]", game);

			string check = s.Run("tap ChenMiUI.ShowEditInfo", "type UIInput#0 Zhang San",
				"type UIInput#1 " + HostSession.AdultId, "tap ChenMiUI.OnClickConfirmEditInfo", "wait 1", "screen");
			Assert.Contains("填写成功", check);
			Assert.DoesNotContain("EditInfoDlg [open]", check);
			Assert.Equal(HostSession.AdultId, ChenMiDataManager.GetShenFenZheng());

			string guide = s.Run("tap GuideControl.OnHideFirstRun", "wait 3", "screen");
			Assert.Contains("UI Root/EventDlg/Title: ev_moveguide_char_0", guide);
			Assert.Equal(new Vector2(1, 7), MapControl.Instance.GetPlayerPos());
			s.Run("tap EventControl.OnClickNext", "tap GuideControl.OnGuideUIClose", "tap GuideControl.OnGuideUIClose",
				"tap GuideControl.OnGuideUIClose", "tap OptionControl.OnChooseControl1", "tap OptionControl.OnTouchControlSettingClose");
			Assert.Equal(GameProgress.GuideOver, DataControl.Instance._game_progress);

			string step = s.Run("tap TouchControl.OnTouchRight", "wait 0.5", "screen");
			Assert.Equal(new Vector2(2, 7), MapControl.Instance.GetPlayerPos());
			Assert.Contains("UI Root/MapDesc: level_name_0 level_floor_after", step);
			Assert.DoesNotContain("Dlg [open]", step);
		}
	}
}

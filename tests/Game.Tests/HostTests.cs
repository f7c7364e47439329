// Tests of the host: the scenes it builds, driven with the player's commands as the README starts
// them (Scenes.Register, the "Start" scene), and the screen it prints.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class HostTests
{
	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static string Run(params string[] lines)
	{
		StringWriter output = new StringWriter();
		foreach (string line in lines) {
			HostCommands.Execute(line, output);
		}
		return output.ToString();
	}

	/// <summary>
	/// A new game in slot 0: the real-name notice opens after 5 s, an adult ID passes the check
	/// through the server stand-in, the guide's first steps run and the player steps on floor 1.
	/// </summary>
	[Fact]
	public void NewGame_RealNameCheck_Guide_FirstStep()
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "host_" + Guid.NewGuid().ToString("N") + ".txt"));
		Engine.ReloadPrefs();
		int port = FreePort();
		GameServer server = new GameServer(port);
		server.Start();
		Environment.SetEnvironmentVariable("WWW_HOST", "127.0.0.1:" + port);
		try {
			Scenes.Register();
			Engine.LoadScene("Start");
			Engine.Run(0.1f);
			Assert.Contains("ui_unused", Run("screen"));

			string game = Run("tap SaveSlotControl#0.OnClickSelect", "tap TitleControl.OnClickStart", "wait 6", "screen");
			Assert.Equal("Game", Engine.CurrentScene);
			Assert.Contains("UI Root/FirstRun [open]", game);
			Assert.Contains("UI Root/FangChenMiDlg [open]", game);

			string check = Run("tap ChenMiUI.ShowEditInfo", "tap UIInput#0.set_value Zhang San",
				"tap UIInput#1.set_value 110101199003071233", "tap ChenMiUI.OnClickConfirmEditInfo", "wait 1", "screen");
			Assert.Contains("填写成功", check);
			Assert.DoesNotContain("EditInfoDlg [open]", check);
			Assert.Equal("110101199003071233", ChenMiDataManager.GetShenFenZheng());

			string guide = Run("tap GuideControl.OnHideFirstRun", "wait 3", "screen");
			Assert.Contains("UI Root/EventDlg/Title: ev_moveguide_char_0", guide);
			Assert.Equal(new Vector2(1, 7), MapControl.Instance.GetPlayerPos());
			Run("tap EventControl.OnClickNext", "tap GuideControl.OnGuideUIClose", "tap GuideControl.OnGuideUIClose",
				"tap GuideControl.OnGuideUIClose", "tap OptionControl.OnChooseControl1", "tap OptionControl.OnTouchControlSettingClose");
			Assert.Equal(GameProgress.GuideOver, DataControl.Instance._game_progress);

			string step = Run("tap TouchControl.OnTouchRight", "wait 0.5", "screen");
			Assert.Equal(new Vector2(2, 7), MapControl.Instance.GetPlayerPos());
			Assert.Contains("UI Root/MapDesc: level_name_0 level_floor_after", step);
			Assert.DoesNotContain("Dlg [open]", step);
			Assert.DoesNotContain("FirstRun [open]", step);
		} finally {
			Environment.SetEnvironmentVariable("WWW_HOST", null);
			server.Stop();
		}
	}
}

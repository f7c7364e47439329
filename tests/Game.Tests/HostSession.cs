// A game session for the tests: the host's scenes as the README starts them, a save file of its
// own, the server stand-in on a free loopback port, and the player's commands.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public sealed class HostSession : IDisposable
{
	public const string AdultId = "110101199003071233";
	public readonly GameServer Server;
	public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "host_" + Guid.NewGuid().ToString("N") + ".txt");

	/// <summary>Starts at the title screen; with a server, WWW_HOST points the game at it.</summary>
	public HostSession(bool withServer = true)
	{
		Engine.Reset();
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
		Engine.ReloadPrefs();
		Environment.SetEnvironmentVariable("WWW_HOST", null);
		if (withServer) {
			int port = FreePort();
			Server = new GameServer(port);
			Server.Start();
			Environment.SetEnvironmentVariable("WWW_HOST", "127.0.0.1:" + port);
		}
		Scenes.Register();
		Engine.LoadScene("Start");
		Engine.Run(0.1f);
	}

	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>Runs the commands; returns what they printed.</summary>
	public string Run(params string[] lines)
	{
		StringWriter output = new StringWriter();
		foreach (string line in lines) {
			HostCommands.Execute(line, output);
		}
		return output.ToString();
	}

	/// <summary>A new game in the slot, with the real-name check passed by an adult ID.</summary>
	public void NewGame(int slot = 0)
	{
		Run("tap SaveSlotControl#" + slot + ".OnClickSelect", "tap TitleControl.OnClickStart", "wait 6",
			"tap ChenMiUI.ShowEditInfo", "tap UIInput#0.set_value Zhang San", "tap UIInput#1.set_value " + AdultId,
			"tap ChenMiUI.OnClickConfirmEditInfo", "wait 1");
	}

	/// <summary>From a new game through the onboarding guide to GuideOver, control scheme 1.</summary>
	public void PassGuide()
	{
		Run("tap GuideControl.OnHideFirstRun", "wait 3", "tap EventControl.OnClickNext", "tap GuideControl.OnGuideUIClose",
			"tap GuideControl.OnGuideUIClose", "tap GuideControl.OnGuideUIClose", "tap OptionControl.OnChooseControl1",
			"tap OptionControl.OnTouchControlSettingClose");
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("WWW_HOST", null);
		if (Server != null) {
			Server.Stop();
		}
		Engine.Reset();
		File.Delete(PrefsFile);
	}
}

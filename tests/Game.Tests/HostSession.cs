// A game session for the tests: the host's scenes as the README starts them, a save file of its
// own, the server stand-in on a free loopback port, and the player's commands.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public sealed class HostSession : IDisposable
{
	public const string AdultId = "110101199003071233";
	public readonly GameServer Server;
	public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "host_" + Guid.NewGuid().ToString("N") + ".txt");

	/// <summary>
	/// Starts at the title screen; with a server, WWW_HOST points the game at it; with a seed, the
	/// game's random numbers repeat (the UNITY_SEED setting).
	/// </summary>
	public HostSession(bool withServer = true, int? seed = null)
	{
		Environment.SetEnvironmentVariable("UNITY_SEED", seed == null ? null : seed.ToString());
		Engine.Reset();
		Environment.SetEnvironmentVariable("UNITY_SEED", null);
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

	/// <summary>
	/// Taps the move buttons along the path (L, R, U, D), waiting after each step; returns what
	/// the taps printed.
	/// </summary>
	public string Walk(string path, float wait = 0.5f)
	{
		string output = "";
		foreach (char c in path) {
			string button = c == 'L' ? "Left" : c == 'R' ? "Right" : c == 'U' ? "Up" : "Down";
			output += Run("tap TouchControl.OnTouch" + button, "wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		return output;
	}

	/// <summary>A new game in the slot, with the real-name check passed by an adult ID.</summary>
	public void NewGame(int slot = 0)
	{
		Run("tap SaveSlotControl#" + slot + ".OnClickSelect", "tap TitleControl.OnClickStart", "wait 6",
			"tap ChenMiUI.ShowEditInfo", "type UIInput#0 Zhang San", "type UIInput#1 " + AdultId,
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

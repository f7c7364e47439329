// The start of the game outside the engine: builds the "Start" scene, runs the player loop on
// simulated time and takes the player's commands, one a line, from standard input.
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.Register();
		Engine.LoadScene("Start");
		Engine.Run(0.1f);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
			if (!HostCommands.Execute(line, Console.Out)) {
				break;
			}
		}
		return 0;
	}
}

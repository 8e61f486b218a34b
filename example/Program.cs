// The example: plays the engine's part for the main menu. It builds the scene, points the servers
// at the stand-ins on this machine, runs the loop, sends each line read from standard input through
// the chat panel's send button and prints the chat rows as the chat view shows them. End of input
// ends it.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main ()
	{
		return Run (Console.In, Console.Out);
	}

	public static int Run (TextReader input, TextWriter output)
	{
		Host.Reset ();
		MainMenuScene.PointServersHere ();
		PlayerPrefs.SetString ("playerName", "Player");
		Social.localUser.authenticated = true;
		Social.localUser.userName = "Player";
		MainMenuScene scene = MainMenuScene.Build ();
		try {
			if (!scene.WaitForChat ()) {
				output.WriteLine ("chat did not connect");
				return 1;
			}
			output.WriteLine ("Connected to Global chat as Player; type a line to send it.");
			string line;
			while ((line = input.ReadLine ()) != null) {
				scene.Send (line);
				foreach (string row in scene.Rows ())
					output.WriteLine (row);
				output.WriteLine ("--");
			}
			return 0;
		} finally {
			GameWebServer.Stop ();
		}
	}
}

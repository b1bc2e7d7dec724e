// The host: plays the engine's part for the game's scripts. It registers how each scene is built, starts with
// the first scene, steps frames and reads typed lines that stand for the player's taps and looks (see README.md).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Scenes.RegisterAll();
		var console = new Commands(Console.Out);
		UnityEngine.SceneManagement.SceneManager.LoadNow(Scenes.First);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			console.Run(line);
		}
		return 0;
	}
}

// Test helper: a fresh game for each test, run through the host's scenes and typed lines, with its own saved data.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
	public readonly StringWriter output = new StringWriter();
	readonly Commands commands;

	public Play(string scene = Scenes.First)
	{
		EngineLoop.Reset();
		PlayerPrefs.folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
		Scenes.RegisterAll();
		commands = new Commands(output);
		SceneManager.LoadNow(scene);
	}

	// Runs typed lines as the host does and returns what they printed.
	public string Run(params string[] lines)
	{
		output.GetStringBuilder().Clear();
		foreach (string line in lines) commands.Run(line);
		return output.ToString().Trim();
	}

	public void Dispose() { EngineLoop.Reset(); }
}

// Test helper: a fresh game for each test, run through the host's scenes and typed lines, with its own saved data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
	public readonly StringWriter output = new StringWriter();
	public readonly string prefs;
	readonly Commands commands;
	readonly TextWriter console = Console.Out;

	// A new run of the game; given the prefs folder of an earlier run, it is that player's restart.
	public Play(string prefs = null, string scene = Scenes.First)
	{
		EngineLoop.Reset();
		RestoreStatics();
		PlayerPrefs.folder = this.prefs = prefs ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
		Scenes.RegisterAll();
		commands = new Commands(output);
		Console.SetOut(output);
		SceneManager.LoadNow(scene);
	}

	// A new run with its first second run, so the menu is loaded.
	public static Play Menu(string prefs = null)
	{
		var play = new Play(prefs);
		play.Run("wait 1");
		return play;
	}

	// A new player in the menu, the device at rest and the traffic of races started later from a fixed seed, with the
	// given lines run there.
	public static Play Driver(params string[] lines)
	{
		var play = Menu();
		play.Run("tilt 0", "axis Horizontal 0");
		UnityEngine.Random.InitState(3);
		play.Run(lines);
		return play;
	}

	// Runs typed lines as the host does and returns what they printed.
	public string Run(params string[] lines)
	{
		output.GetStringBuilder().Clear();
		foreach (string line in lines) commands.Run(line);
		return output.ToString().Trim();
	}

	// What the lines (given singly or in groups) printed, joined by '|', the analytics log left out.
	public string Lines(params object[] lines)
	{
		string[] all = lines.SelectMany(l => l as string[] ?? new[] { (string)l }).ToArray();
		return string.Join("|", Run(all).Replace("\r", "").Split('\n').Where(l => !l.StartsWith("Analytics")));
	}

	// The game's static fields as a new process has them: taken once before any scene runs, put back for each run.
	static List<KeyValuePair<FieldInfo, object>> statics;
	static void RestoreStatics()
	{
		statics = statics ?? typeof(ApplicationController).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null)))).ToList();
		foreach (var pair in statics) pair.Key.SetValue(null, Copy(pair.Value));
	}
	static object Copy(object value) { return value is ICollection c && !(c is Array) ? Activator.CreateInstance(c.GetType(), c) : value; }

	public void Dispose()
	{
		Console.SetOut(console);
		EngineLoop.Reset();
	}
}

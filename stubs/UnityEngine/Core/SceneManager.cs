// Stand-in for UnityEngine.SceneManagement: each scene is built by a builder the host registers; loading one
// destroys the live scene's objects (not those kept by DontDestroyOnLoad) once the frame ends, then builds it.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string sceneName;
		public string name { get { return sceneName; } }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static string pending;
		static Scene active;

		// The host registers how each scene is built (its objects, components and their fields).
		public static void Register(string sceneName, Action build) { builders[sceneName] = build; }

		public static Scene GetActiveScene() { return active; }
		public static void LoadScene(string sceneName)
		{
			if (!builders.ContainsKey(sceneName)) throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
			pending = sceneName;
		}

		// Loads at once, as the engine does at its start, and for a host or test that sets a scene up.
		public static void LoadNow(string sceneName)
		{
			pending = null;
			EngineLoop.Unload(false);
			active = new Scene { sceneName = sceneName };
			EngineLoop.Build(builders[sceneName]);
		}

		internal static void LoadPending() { if (pending != null) LoadNow(pending); }
	}
}

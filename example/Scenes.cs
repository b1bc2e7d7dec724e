// How the host builds each scene: which objects, with which of the game's components, their fields filled
// from src/Resources and engine-typed references filled with blank objects.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
	public const string First = "loader";

	public static void RegisterAll()
	{
		SceneManager.Register(First, () => Object("Loader").AddComponent<LoaderController>());
		SceneManager.Register("mainmenu", MainMenu);
	}

	static void MainMenu()
	{
		Object("Main Camera").tag = "MainCamera";
	}

	// A new object in the scene, under the given parent.
	public static GameObject Object(string name, Transform parent = null, bool ui = false)
	{
		var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	// A component of type T added to a new object, with its fields filled by fill.
	public static T Add<T>(string name, Transform parent = null, Action<T> fill = null) where T : Component
	{
		T component = Object(name, parent, typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(typeof(T))).AddComponent<T>();
		fill?.Invoke(component);
		return component;
	}
}

// How the host builds each scene: which objects, with which of the game's components, their fields filled
// from src/Resources and engine-typed references filled with blank objects. Each area of the game adds its
// part in a file of its own (Scenes.*.cs).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	public const string First = "loader";

	public static void RegisterAll()
	{
		SceneManager.Register(First, Loader);
		SceneManager.Register("mainmenu", MainMenu);
		foreach (string scene in new[] { "game_beach", "game_beach_night", "game" }) SceneManager.Register(scene, () => Race(scene));
		SceneManager.Register("scenario", () => Scenario());
	}

	// The first scene: LoaderController, and the app's objects that DontDestroyOnLoad keeps for every scene after it.
	static void Loader()
	{
		Object("Loader").AddComponent<LoaderController>();
		App();
	}

	// The menu: each area adds its objects under the canvas; screens holds one child per MenuController screen
	// that is not the garage's or the race menu's (HOME first, with a button per screen and the settings). The
	// garage's part comes last: MenuController needs the others in place.
	static void MainMenu()
	{
		Object("Main Camera").tag = "MainCamera";
		Transform canvas = Object("Canvas", null, true).transform;
		canvas.gameObject.AddComponent<Canvas>();
		Transform screens = Object("screens", canvas, true).transform;
		Transform home = Object("HOME", screens, true).transform;
		foreach (var (name, state) in new[] { ("garage", MenuState.GARAGE), ("crews", MenuState.GANGS), ("free", MenuState.FREEMODE), ("map", MenuState.MAP),
			("store", MenuState.STORE), ("inventory", MenuState.INVENTORY) })
			Button(name, home, () => MenuController.instance.DisplayScreen(state, true, StoreTypes.Gold));
		Button("settings", home, SettingsController.display);
		AppMenu(canvas);
		Store(canvas, screens);
		RaceMenu(canvas, screens);
		Garage(canvas, screens);
		Sound();
	}

	static partial void Store(Transform canvas, Transform screens);
	static partial void RaceMenu(Transform canvas, Transform screens);
	static partial void Garage(Transform canvas, Transform screens);
	static partial void Race(string scene);
	static partial void Scenario();

	// A new object in the scene, under the given parent; UI objects have a RectTransform.
	public static GameObject Object(string name, Transform parent = null, bool ui = false, bool active = true)
	{
		var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	// A component of type T on a new object, with its fields filled by fill.
	public static T Add<T>(string name, Transform parent = null, Action<T> fill = null, bool active = true) where T : Component
	{
		T component = Object(name, parent, parent != null && parent.GetComponentInParent<Canvas>() != null, active).AddComponent<T>();
		fill?.Invoke(component);
		return component;
	}

	// A UI element of type T under the parent (a Text, Image, Button...).
	public static T UI<T>(string name, Transform parent, bool active = true) where T : Component { return Add<T>(name, parent, null, active); }

	// A Button whose tap calls the handler, as the editor wires a button's OnClick.
	public static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick = null)
	{
		Button button = UI<Button>(name, parent);
		button.gameObject.AddComponent<Image>();
		if (onClick != null) button.onClick.AddListener(onClick);
		return button;
	}

	// The toggles in the group, as the editor puts them in a ToggleGroup: one turned on turns the others off.
	public static void Group(ToggleGroup group, params Toggle[] toggles)
	{
		foreach (Toggle toggle in toggles) toggle.group = group;
	}

	// A blank audio clip for every value of the enum, as the sound pools' inspector lists hold.
	public static AudioPool[] Pools()
	{
		return Enum.GetValues(typeof(AudioType)).Cast<AudioType>()
			.Select(t => new AudioPool { name = t.ToString(), type = t, clips = new[] { new AudioClip { name = t.ToString() } } }).ToArray();
	}
}

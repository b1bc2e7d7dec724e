// The app's part of the scenes: ApplicationController (kept across scenes), the sound pool of each scene, the popup
// of the menu and the race scenes, and in the menu the settings screen and the energy panel.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// Inspector data kept as JSON in src/Resources.
	public static T Data<T>(string path) { return JsonConvert.DeserializeObject<T>(Resources.Load<TextAsset>(path).text); }

	/// <summary>
	/// Builds the objects that have no parent: the application object with its data and two more
	/// controllers, and the multiplayer connection object.
	/// </summary>
	static void App()
	{
		Add<ApplicationController>("ApplicationController", null, app =>
		{
			// Store and country data are read from JSON text assets through Data.
			app.storedata = Data<StoreData>("Data/Store");
			app.countries = Data<CountryData[]>("Data/Countries");
			// Both controllers sit on the application's own GameObject, so they go wherever it
			// goes.
			app.gameObject.AddComponent<AllCarsController>();
			app.gameObject.AddComponent<InventoryController>();
		});
		Object("MultiplayerConnection").AddComponent<MultiplayerConnection>();
	}

	/// <summary>
	/// Menu-only panels under the canvas: the shared popup, then settings and energy.
	/// </summary>
	static void AppMenu(Transform canvas)
	{
		Popup(canvas);
		Add<SettingsController>("Settings", canvas, settings =>
		{
			// The container is created and stored on the controller first; every settings control
			// is then built under it.
			Transform c = (settings.container = Object("container", settings.transform, true, false)).transform;
			settings.resetButton = Button("reset", c, settings.buttonResetGameClicked).gameObject;
			Button("close", c, settings.buttonCloseClicked);
			settings.sfxToggle = Checkbox("sfx", c, settings.sfxChanged);
			settings.musicToggle = Checkbox("music", c, settings.musicChanged);
			// Only the km/h toggle gets speedUnitChanged; Group joins it with the mph toggle under
			// one ToggleGroup.
			settings.speedUnitKMHToggle = UI<Toggle>("kmh", c);
			settings.speedUnitKMHToggle.onValueChanged.AddListener(settings.speedUnitChanged);
			settings.speedUnitMPHToggle = UI<Toggle>("mph", c);
			Group(UI<ToggleGroup>("units", c), settings.speedUnitKMHToggle, settings.speedUnitMPHToggle);
			settings.trafficDirRightToggle = UI<Toggle>("right", c);
			// As with units, only the right-hand toggle has a listener; the left one is joined to
			// it through the traffic group.
			settings.trafficDirRightToggle.onValueChanged.AddListener(settings.trafficDirChanged);
			settings.trafficDirLeftToggle = UI<Toggle>("left", c);
			Group(UI<ToggleGroup>("traffic", c), settings.trafficDirRightToggle, settings.trafficDirLeftToggle);
			settings.sensitivitySlider = UI<Slider>("sensitivity", c);
			// The maximum is raised to 10, while the minimum stays at the Slider's default.
			settings.sensitivitySlider.maxValue = 10;
			settings.sensitivitySlider.onValueChanged.AddListener(settings.sensitivityChanged);
			settings.controlList = SelectBox("control", c, settings.controlChanged, "gyro", "buttons", "wheel", "joystick");
			settings.accelerationList = SelectBox("acceleration", c, settings.accelerationChanged, "manuel", "auto");
			settings.qualityList = SelectBox("quality", c, settings.qualityChanged, "low", "medium", "high", "ultra");
			// The camera box is built and wired but not stored on the settings controller.
			SelectBox("camera", c, settings.cameraChanged, "top", "helmet", "hood", "back");
			// No options are passed, so the language list starts empty.
			settings.languageList = SelectBox("language", c, settings.languageChanged);
			Add<CountrySelectBox>("country", c, box =>
			{
				UI<Text>("label", box.transform);
				UI<Image>("flag", box.transform);
				UI<RectTransform>("bg", box.transform);
				// The item template is nested four levels deep, under list, mask and contents, and
				// gets a label and a flag of its own.
				Transform item = Add<CountrySelectBoxOption>("item", Object("contents", Object("mask", Object("list", box.transform, true).transform, true).transform, true).transform).transform;
				UI<Text>("label", item);
				UI<Image>("flag", item);
			});
		});
		Add<EnergyManager>("Energy", canvas, energy =>
		{
			// Same pattern as settings: the container is stored first and the timer, fill button,
			// labels and bar go under it.
			Transform c = (energy.container = Object("container", energy.transform, true, false)).transform;
			energy.timer = Object("timer", c, true);
			energy.timerLabel = UI<Text>("label", energy.timer.transform);
			energy.fullWithCoinButton = Button("fill", c, energy.FullWithCoin);
			energy.priceLabel = UI<Text>("price", energy.fullWithCoinButton.transform);
			Button("close", c, energy.CloseButtonClicked);
			energy.currentEnergy = UI<Text>("current", c);
			energy.energyFull = UI<Text>("full", c);
			energy.energyBarFg = UI<Image>("bar", c);
		});
	}

	// The popup, in the menu and the race scenes.
	static void Popup(Transform canvas)
	{
		Add<PopupController>("Popup", canvas, popup =>
		{
			popup.container = Object("container", popup.transform, true, false);
			popup.titleLabel = UI<Text>("title", popup.container.transform);
			popup.messageLabel = UI<Text>("message", popup.container.transform);
			Button("close", popup.container.transform, popup.buttonCloseClicked);
			// Two spare buttons are built hidden, and each is registered in usableButtons with its
			// image and label.
			for (int i = 0; i < 2; i++)
			{
				Button button = Button("button" + i, popup.container.transform);
				button.gameObject.SetActive(false);
				popup.usableButtons.Add(new PopupButton { gameObject = button.gameObject, buttonSprite = button.GetComponent<Image>(), buttonLabel = UI<Text>("label", button.transform) });
			}
		});
	}

	// The scene's sound pool; built last, so that the volumes the other objects set on waking are read at its Start.
	public static MenuSoundController Sound()
	{
		// The music source is added on the pool's own object, with a single clip named "menu".
		return Add<MenuSoundController>("MenuSoundController", null, sound =>
		{
			sound.audioMusic = sound.gameObject.AddComponent<AudioSource>();
			sound.musicSounds = new[] { new AudioClip { name = "menu" } };
			sound.pool = Pools();
		});
	}

	// A switch as the settings view holds it: checked, as sound is on by default.
	static Checkbox Checkbox(string name, Transform parent, UnityEngine.Events.UnityAction<bool> changed)
	{
		return Add<Checkbox>(name, parent, box =>
		{
			box.toggleTransform = UI<RectTransform>("knob", box.transform);
			box.activeTransform = UI<RectTransform>("active", box.transform);
			box.toggleLabel = UI<Text>("label", box.transform);
			// Set checked before the listener is added.
			box.isChecked = true;
			box.eventListener.AddListener(changed);
		});
	}

	// A drop-down as the settings view holds it: a label, and a list with its template item.
	static SelectBox SelectBox(string name, Transform parent, UnityEngine.Events.UnityAction<string> changed, params string[] options)
	{
		// The list holds one item button with a label as its template; options are copied into a
		// new list, so the params array is not shared.
		return Add<SelectBox>(name, parent, box =>
		{
			UI<Text>("label", box.transform);
			Transform list = Object("list", box.transform, true).transform;
			UI<Text>("label", Button("item", list).transform);
			box.options = new List<string>(options);
			box.eventListener.AddListener(changed);
		});
	}
}

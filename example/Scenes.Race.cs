// The race scenes ("game_beach", "game_beach_night", "game"): the level, the traffic, GameController with its
// finish line and weather, the camera, and the race's panels and popup on the canvas. The three are built alike.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Builds the race in order: the road and traffic, GameController, the camera, then the canvas
	/// with controls, starter, HUD, pause, results, game over and popup, and the sound pool last.
	/// </summary>
	static partial void Race(string scene)
	{
		// A multiplayer game gets the multiplayer traffic in place of the plain traffic.
		Road(ApplicationController.currentGameType == GameType.Multiplayer);
		Add<GameController>("GameController", null, game =>
		{
			game.finishLine = Object("FinishLine", null, false, false);
			game.crashParticle = Add<ParticleSystem>("CrashParticle");
			// The rain holds its own particles and audio, a spit particle child and a lightning
			// controller with two bolts and one thunder clip; only its GameObject is kept on the
			// game.
			game.rain = Add<RainController>("Rain", null, rain =>
			{
				rain.gameObject.AddComponent<ParticleSystem>();
				rain.gameObject.AddComponent<AudioSource>();
				rain.spitParticleSystem = Add<ParticleSystem>("spit", rain.transform);
				Add<LightningController>("Lightning", rain.transform, lightning =>
				{
					lightning.gameObject.AddComponent<AudioSource>();
					lightning.lightnings = new[] { Object("bolt0", lightning.transform, false, false), Object("bolt1", lightning.transform, false, false) };
					lightning.lightningSounds = new[] { new AudioClip { name = "thunder" } };
				});
			}, false).gameObject;
			game.snow = Add<SnowController>("Snow", null, snow => snow.gameObject.AddComponent<ParticleSystem>(), false).gameObject;
		});
		RaceCamera();
		Transform canvas = Object("Canvas", null, true).transform;
		canvas.gameObject.AddComponent<Canvas>();
		// Built before the panels below, because their resume, restart, home, next and garage
		// buttons call the input controller's handlers.
		InputController input = Controls(canvas, true);
		Add<StarterController>("Starter", canvas, starter => starter.counterText = UI<Text>("counter", starter.transform));
		Add<InGameController>("HUD", canvas, hud =>
		{
			hud.speedText = UI<Text>("speed", hud.transform);
			hud.scoreText = UI<Text>("score", hud.transform);
			hud.positionText = UI<Text>("position", hud.transform);
			hud.timeText = UI<Text>("time", hud.transform);
			// Three notification widgets, each with an Image on itself plus a background and a
			// label.
			hud.notifications = Enumerable.Range(0, 3).Select(i => Add<NotificationWidget>("notification" + i, hud.transform, w =>
			{
				w.widget = w.gameObject.AddComponent<Image>();
				w.notificationBG = UI<Image>("bg", w.transform);
				w.notificationLabel = UI<Text>("label", w.transform);
			})).ToArray();
		});
		Add<PauseController>("Pause", canvas, pause =>
		{
			Transform c = (pause.container = Object("container", pause.transform, true, false)).transform;
			pause.soundSlider = UI<Slider>("sound", c);
			pause.soundSlider.onValueChanged.AddListener(pause.soundVolumeChanged);
			pause.musicSlider = UI<Slider>("music", c);
			pause.musicSlider.onValueChanged.AddListener(pause.musicVolumeChanged);
			pause.energyCounter = UI<Text>("energy", c);
			// These buttons call the input controller, not the pause controller; only controls
			// goes to the pause controller.
			Button("resume", c, input.resumeClicked);
			Button("restart", c, input.restartClicked);
			Button("home", c, input.homeClicked);
			Button("controls", c, pause.ButtonControlsClicked);
			pause.controlSettingsController = Add<ControlSettingsController>("ControlSettings", pause.transform, settings =>
			{
				// The modes that the settings screen's control list knows.
				Transform s = (settings.container = Object("container", settings.transform, true, false)).transform;
				// One button per mode, each passing its own mode's number, because foreach gives
				// each iteration a fresh m.
				foreach (ControlMode m in new[] { ControlMode.GYRO_AUTO, ControlMode.BUTTONS, ControlMode.STEERING_WHEEL, ControlMode.JOYSTICK }) Button(m.ToString(), s, () => settings.ControlModeClicked((int)m));
				Button("close", s, settings.Hide);
			});
		});
		Add<RacingUIController>("RacingUI", canvas, result =>
		{
			Transform c = (result.container = Object("container", result.transform, true, false)).transform;
			result.winGO = Object("win", c, true);
			result.loseGO = Object("lose", c, true);
			result.positionText = UI<Text>("position", c);
			result.coinText = UI<Text>("coin", c);
			result.xpText = UI<Text>("xp", c);
			result.cardGO = Object("card", c, true);
			result.cardText = UI<Text>("count", result.cardGO.transform);
			Button("continue", c, result.ButtonContinueClicked);
			Button("next", c, input.nextClicked);
			Button("garage", c, input.garageClicked);
		});
		Add<GameOverController>("GameOver", canvas, over =>
		{
			Transform c = (over.container = Object("container", over.transform, true, false)).transform;
			over.scoreText = UI<Text>("score", c);
			over.highscoreText = UI<Text>("highscore", c);
			over.newHighscoreGO = Object("new", c, true);
			over.nearPassText = UI<Text>("nearpass", c);
			over.highSpeedText = UI<Text>("highspeed", c);
			over.wrongLaneText = UI<Text>("wronglane", c);
			Button("home", c, input.homeClicked);
			Button("restart", c, input.restartClicked);
			Button("garage", c, input.garageClicked);
		});
		Popup(canvas);
		Sound();
	}

	// The level (a straight, flat road of one tile kind that loops every 500 m) and its traffic.
	static void Road(bool multiplayer)
	{
		Add<LevelController>("Level", null, level =>
		{
			level.roadCurveX = new AnimationCurve();
			level.roadCurveY = new AnimationCurve();
			level.shakingCurve = new AnimationCurve();
			// One weather entry per WeatherType, each with a sky light object named sky plus the
			// type's name under the level.
			level.weatherDatas = Enum.GetValues(typeof(WeatherType)).Cast<WeatherType>()
				.Select(w => new WeatherData { name = w.ToString(), weatherType = w, skyLight = Object("sky" + w, level.transform).transform }).ToArray();
			// A single road tile with size 100 and repeat 4.
			Add<LevelTile>("road", level.transform, tile => { tile.size = 100; tile.repeat = 4; });
		});
		if (multiplayer) MultiplayerTraffic(); else Add<TrafficController>("Traffic", null, traffic =>
		{
			// The three traffic kinds are loaded from Traffic/, with the police car kept
			// separately.
			traffic.trafficPrefabs = new[] { "Sedan", "Van", "Truck" }.Select(n => Resources.Load<GameObject>("Traffic/" + n)).ToArray();
			traffic.policePrefab = Resources.Load<GameObject>("Traffic/Police");
		});
	}

	static void RaceCamera()
	{
		Add<CameraController>("Main Camera", null, camera =>
		{
			// Tagged MainCamera so that Camera.main finds it.
			camera.tag = "MainCamera";
			camera.cam = camera.gameObject.AddComponent<Camera>();
			camera.gameObject.AddComponent<MobileColorGrading>();
			camera.gameObject.AddComponent<TiltShiftHdr>();
			// Four camera modes, each with a field of view of 60.
			camera.cameraSettings = new[] { CameraMode.TOP, CameraMode.BACK, CameraMode.HOOD, CameraMode.INTERIOR }.Select(m => new CameraSettings { name = m.ToString(), mode = m, fov = 60 }).ToArray();
			camera.skyboxGO = Object("Skybox");
			camera.waterDrops = Object("WaterDrops", camera.transform, false, false);
			camera.snowDrops = Object("SnowDrops", camera.transform, false, false);
			camera.lightning = Object("LightningFlash", camera.transform, false, false);
			camera.cameraShakeCurveX = new AnimationCurve();
			camera.starterAnimationCurve = new AnimationCurve();
		});

	}

	// The driving controls; a race adds its pause and exit buttons.
	static InputController Controls(Transform canvas, bool race)
	{
		return Add<InputController>("Controls", canvas, controls =>
		{
			// One mapping per ControlMode, each with a root named after the mode that holds gas
			// and brake images wired to press and release. Buttons mode adds left and right, and
			// steering-wheel mode adds a wheel that also reports drags.
			controls.controlModeMappings = Enum.GetValues(typeof(ControlMode)).Cast<ControlMode>().Select(m =>
			{
				Transform root = Object(m.ToString(), controls.transform, true, false).transform;
				var mapping = new ControlModeMapping { id = m.ToString(), controlMode = m, rootGO = root.gameObject, gasSprite = UI<Image>("gas", root), brakeSprite = UI<Image>("brake", root) };
				Trigger(mapping.gasSprite, e => controls.gasPressed(), e => controls.gasReleased());
				Trigger(mapping.brakeSprite, e => controls.brakePressed(), e => controls.brakeReleased());
				if (m == ControlMode.BUTTONS)
				{
					Trigger(UI<Image>("left", root), e => controls.steerLeftPressed(true), e => controls.steerLeftPressed(false));
					Trigger(UI<Image>("right", root), e => controls.steerRightPressed(true), e => controls.steerRightPressed(false));
				}
				if (m == ControlMode.STEERING_WHEEL) Trigger(UI<Image>("wheel", root), e => controls.steerPressed(true), e => controls.steerPressed(false), controls.steerDragged);
				return mapping;
			}).ToArray();
			controls.nitroButtonGO = Button("Nitro", controls.transform, controls.nitroPointerDown).gameObject;
			controls.nitroBar = UI<Image>("bar", controls.nitroButtonGO.transform);
			controls.nitroActive = UI<Image>("active", controls.nitroButtonGO.transform);
			// Only a race gets the exit button, built hidden, its confirmation and a pause button;
			// the camera button is added either way.
			if (race)
			{
				controls.exitButtonGO = Button("Exit", controls.transform, controls.pauseClicked).gameObject;
				controls.exitButtonGO.SetActive(false);
				controls.exitButtonConfirmationGO = Object("ExitConfirmation", controls.transform, true, false);
				Button("Pause", controls.transform, controls.pauseClicked);
			}
			Button("Camera", controls.transform, controls.toggleCamera);
		});
	}

	// An EventTrigger on the control, its pointer down, up and drag entries calling the handlers, as the editor wires them.
	static void Trigger(Component control, UnityAction<BaseEventData> down, UnityAction<BaseEventData> up, UnityAction<BaseEventData> drag = null)
	{
		// Adds one entry per non-null handler in the order down, up, drag, so a control without a
		// drag handler gets only two entries.
		EventTrigger trigger = control.gameObject.AddComponent<EventTrigger>();
		foreach (var (id, call) in new[] { (EventTriggerType.PointerDown, down), (EventTriggerType.PointerUp, up), (EventTriggerType.Drag, drag) })
		{
			if (call == null) continue;
			var entry = new EventTrigger.Entry { eventID = id };
			entry.callback.AddListener(call);
			trigger.triggers.Add(entry);
		}
	}
}

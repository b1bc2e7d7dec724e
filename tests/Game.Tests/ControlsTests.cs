/*
 * Drives the home screen, the race's pause and control panels, the settings screen and a push
 * payload during a race through typed command lines, checking the screen state, input state and
 * stored values each one leaves. Race builds the shared starting point for the race tests, so they
 * begin past the countdown with a new player. The constants hold the path prefixes that the
 * command lines are built from.
 */
using Xunit;

// The controls that the scenes hold: the home screen's buttons, the race's pressable controls, the settings
// screen's boxes and groups, and the race scenes' popup and result buttons.
public class ControlsTests
{
	const string Home = "click Canvas/screens/HOME/", Pause = "click Canvas/Controls/Pause", Panel = "Canvas/Pause/ControlSettings/container/", Settings = "Canvas/Settings/container/";

	// A new player in a crew race, past its countdown.
	static Play Race()
	{
		Play play = Play.Driver();
		// The crew screen is opened, a race is chosen and started, and 4 s take it past the
		// countdown.
		play.Run(Home + "crews", "tap RaceMenuManager.GangRaceClicked 0 1 false false", "click Canvas/RaceMenu/raceInfo/raceButton", "wait 4");
		return play;
	}

	[Fact]
	public void TheHomeButtonsOpenEachScreen()
	{
		using (var play = Play.Menu())
		{
			string back = "click Canvas/TopMenu/container/home", state = "show MenuController.menuState";
			// Each home button sets the menu state and the top menu's home button returns before
			// the next one.
			Assert.Equal("GARAGE|GANGS|FREEMODE|MAP|INVENTORY", play.Lines(Home + "garage", state, back, Home + "crews", state, back, Home + "free", state, back,
				Home + "map", state, back, Home + "inventory", state, back));
			Assert.Equal("active|active", play.Lines(Home + "store", "active Canvas/Store/container/coins", "click Canvas/Store/container/close", Home + "settings", "wait 0.1", "active " + Settings + "close"));
		}
	}

	[Fact]
	public void TheFirstCrewRacesBrakeStepIsPassedByPressingTheBrake()
	{
		using (Play play = Play.Driver())
		{
			// Tilting, waiting and pressing nitro take the tutorial through its earlier steps
			// until the brake step is shown.
			play.Run(Home + "crews", "tap RaceMenuManager.GangRaceClicked 0 0 False False", "click Canvas/RaceMenu/raceInfo/raceButton", "wait 4.6",
				"tilt 0.3", "wait 0.2", "tilt 0", "wait 2.1", "click Canvas/Controls/Nitro", "wait 3.1");
			// The brake step stays up until the brake is pressed and released, then the camera
			// step follows 2.1 s later.
			Assert.Equal("active|inactive|active", play.Lines("active Tutorial(Clone)/controls/brake", "press Canvas/Controls/GYRO_AUTO/brake", "wait 0.1",
				"release Canvas/Controls/GYRO_AUTO/brake", "active Tutorial(Clone)/controls/brake", "wait 2.1", "active Tutorial(Clone)/controls/camera"));
		}
	}

	[Fact]
	public void TheRacePanelsModesSteerByPressingAndDraggingAndTheSettingsScreenShowsThem()
	{
		using (var play = Race())
		{
			// The lane before steering, so the check below proves that holding right moved the car
			// to a higher lane.
			int lane = GameController.carController.currentLaneIndex;
			// The pause panel opens on a mode other than GYRO_MANUEL, whose entry is inactive;
			// switching to BUTTONS makes the right button steer.
			Assert.Equal("inactive|True", play.Lines(Pause, "click Canvas/Pause/container/controls", "active " + Panel + "GYRO_MANUEL", "click " + Panel + "BUTTONS", "click " + Panel + "close",
				"click Canvas/Pause/container/resume", "press Canvas/Controls/BUTTONS/right", "wait 1.5", "show InputController.isSteerRightPressed", "release Canvas/Controls/BUTTONS/right"));
			Assert.True(GameController.carController.currentLaneIndex > lane);
			// A 64-pixel drag on the wheel gives a steering angle of 0.6, which holds while the
			// wheel is pressed and returns to 0 within 0.5 s of release.
			Assert.Equal("0.6|0.6|0", play.Lines(Pause, "click Canvas/Pause/container/controls", "click " + Panel + "STEERING_WHEEL", "click " + Panel + "close", "click Canvas/Pause/container/resume",
				"wait 1", "press Canvas/Controls/STEERING_WHEEL/wheel", "drag Canvas/Controls/STEERING_WHEEL/wheel 64 0", "show InputController.steeringAngle", "wait 0.5", "show InputController.steeringAngle",
				"release Canvas/Controls/STEERING_WHEEL/wheel", "wait 0.5", "show InputController.steeringAngle"));
			// The mode chosen in the race is kept and shown in the settings screen as "wheel".
			Assert.Equal("wheel", play.Lines(Pause, "click Canvas/Pause/container/home", "wait 0.1", "click Canvas/TopMenu/container/home", Home + "settings", "wait 0.1", "text " + Settings + "control/label"));
		}
	}

	[Fact]
	public void AVolumeSetInARaceStaysAndTheSettingsGroupsAndCameraBoxSetTheirValues()
	{
		using (var play = Race())
		{
			// The pause slider's volume must survive leaving the race; the settings toggles and
			// camera box are then set in the menu.
			play.Run(Pause, "slider Canvas/Pause/container/sound 0.4", "click Canvas/Pause/container/home", "wait 0.1", "click Canvas/TopMenu/container/home", Home + "settings", "wait 0.1",
				"toggle " + Settings + "mph on", "toggle " + Settings + "left on", "tapat " + Settings + "camera SelectBox.setValue back");
			// Switching mph and left on turns KMH and right-hand traffic off, both in the data and
			// in the settings toggles, and "back" stores the BACK camera mode.
			Assert.Equal("0.4|ON|False|False|False|False|BACK", play.Lines("pref sfxVolume", "text " + Settings + "sfx/label", "show DataController.instance.speedUnitKMH",
				"show SettingsController.instance.speedUnitKMHToggle.isOn", "show DataController.instance.trafficDirRight", "show SettingsController.instance.trafficDirRightToggle.isOn",
				"show DataController.instance.cameraMode"));
		}
	}

	[Fact]
	public void ARacePopsUpAPushPayload()
	{
		using (var play = Race())
			Assert.Equal("2|300", play.Lines("push {\"freeTicket\":2,\"freeCoin\":300}", "wait 0.1", "show DataController.instance.tickets", "show DataController.instance.coins"));
	}
}

/*
 * Plays through the tutorial's steps in the menus and in the first crew race with scripted input.
 * The tests check which step currrentTutorial names, where the spotlight and its proxy button sit,
 * and which pref keys hold finished steps. A saved step reads 0, and a step not yet saved reads
 * "(none)". Next and Menu are string arrays that Lines takes alongside plain commands. The prefs
 * string from one session seeds the next, so a step is checked as not shown again after a restart.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
	/// <summary>
	/// These paths start at the tutorial prefab's clone, so they are reached under
	/// "Tutorial(Clone)".
	/// </summary>
	const string Spot = "Tutorial(Clone)/spot", Proxy = Spot + "/button", Controls = "Tutorial(Clone)/controls/";

	// The spotlight shown now, then a tap on its proxy button.
	static readonly string[] Next = { "wait 0.5", "show TutorialController.currrentTutorial", "click " + Proxy };

	/// <summary>
	/// The 0.5 second wait lets the screen's tutorial step appear before it is queried.
	/// </summary>
	static string[] Menu(MenuState state) { return new[] { "tap MenuController.DisplayScreen " + state + " true Cases", "wait 0.5" }; }

	[Fact]
	public void AFinishedStepIsSavedAndNotShownAgainAfterARestart()
	{
		string prefs;
		using (var play = Play.Menu())
		{
			// The crews screen shows no tutorial at first. Visiting the garage saves CARBUILD as
			// 0.
			Assert.Equal("inactive|0", play.Lines(Menu(MenuState.GANGS), "active Tutorial(Clone)", Menu(MenuState.GARAGE), "pref CARBUILD"));
			prefs = play.prefs;
		}
		using (var play = Play.Menu(prefs))
		{
			// After the restart the crews screen shows GANGSELECT. Starting the race saves GORACE
			// and loads the game_beach scene.
			Assert.Equal("GANGSELECT|0|game_beach", play.Lines(Menu(MenuState.GANGS), "show TutorialController.currrentTutorial", "tap RaceMenuManager.GangRaceClicked 0 0 False False",
				"click Canvas/RaceMenu/raceInfo/raceButton", "pref GORACE", "wait 0.1", "scene"));
		}
		using (var play = Play.Menu(prefs))
		{
			Assert.Equal("inactive", play.Lines(Menu(MenuState.GANGS), "active Tutorial(Clone)"));
		}
	}

	[Fact]
	public void TheSpotlightCoversItsButtonAndItsProxyTapsTheButtonThenCloses()
	{
		using (var play = new Play())
		{
			// The hatch's fuel is set to 0 so that opening the fuel button leads to the FUELBUY
			// step.
			play.Run("tap PlayerPrefs.SetInt fuel_hatch 0", "wait 1", "tap MenuController.DisplayScreen GARAGE true Cases");
			RectTransform fill = Object.FindObjectOfType<FuelManager>().fullWithCoinButton.GetComponent<RectTransform>();
			// The fill button is given a known position and size so the proxy's copy of them can
			// be compared.
			fill.position = new Vector3(300, 200, 0);
			fill.sizeDelta = new Vector2(160, 60);
			// Just after the step opens, the background alpha is 0.1 and the proxy is still
			// inactive. After 0.6 more seconds the alpha is 0.5 and the proxy and arrow are shown.
			Assert.Equal("FUELBUY|0.1|inactive", play.Lines("click Canvas/Garage/CarProperties/FuelButton", "wait 0.1", "show TutorialController.currrentTutorial",
				"show TutorialController.uiButtonBg.color.a", "active " + Proxy));
			play.Run("wait 0.6");
			Assert.Equal("0.5|active|active|0.6", play.Lines("show TutorialController.uiButtonBg.color.a", "active " + Proxy, "active " + Spot + "/arrow", "show TutorialController.uiButtonArrow.transform.localScale.x"));
			RectTransform proxy = TutorialController.instance.uiButtonEventButton.GetComponent<RectTransform>();
			Assert.Equal((fill.position, fill.sizeDelta), (proxy.position, proxy.sizeDelta));
			Assert.Equal(100f / 720, TutorialController.instance.maskMaterial.GetFloat("_Radius"));
			// Tapping the proxy presses the real fill button: the fuel reads 10/10, the spotlight
			// closes and FUELFILL is saved.
			Assert.Equal("10/10|inactive|0", play.Lines("click " + Proxy, "wait 0.1", "text Canvas/Garage/CarProperties/fuel", "active " + Spot, "pref FUELFILL"));
		}
	}

	[Fact]
	public void TheFirstCrewRaceCoachesEachControlOnceThenIsWon()
	{
		using (var play = Play.Driver())
		{
			// The joystick control is chosen, and the first race of crew 0 is started.
			play.Run("tap SettingsController.controlChanged joystick", "tap MenuController.DisplayScreen GANGS true Cases", "tap RaceMenuManager.GangRaceClicked 0 0 False False", "click Canvas/RaceMenu/raceInfo/raceButton", "wait 3.5");
			// Only the gas hint shows at first, and the nitro control stays hidden until its step.
			Assert.Equal("Tutorial|INGAME|active|inactive", play.Lines("show GameController.race.raceMode", "show GameController.gameStatus", "active " + Controls + "gas", "active Canvas/Controls/Nitro"));
			// Each hint closes once its input arrives, and the next hint appears after a delay.
			// The order is gas, steering, nitro, brake, then camera.
			Assert.Equal("inactive|active", play.Lines("key UpArrow", "wait 0.1", "active " + Controls + "gas", "wait 1.1", "active " + Controls + "steering"));
			Assert.Equal("inactive|active|active", play.Lines("axis Horizontal 1", "wait 0.2", "axis Horizontal 0", "active " + Controls + "steering", "wait 2.1", "active " + Controls + "nitro", "active Canvas/Controls/Nitro"));
			Assert.Equal("inactive|active", play.Lines("key LeftShift", "wait 0.1", "active " + Controls + "nitro", "wait 3.1", "active " + Controls + "brake"));
			Assert.Equal("inactive|active", play.Lines("key DownArrow", "wait 0.1", "key DownArrow up", "active " + Controls + "brake", "wait 2.1", "active " + Controls + "camera"));
			// After the camera input the controls container stays active, and CONTROLS is not
			// saved until it closes 4 seconds later.
			Assert.Equal("inactive|active|(none)", play.Lines("key C", "wait 0.1", "active " + Controls + "camera", "active Tutorial(Clone)/controls", "pref CONTROLS"));
			play.Run("wait 4");
			Assert.Equal("inactive|0|INGAME", play.Lines("active Tutorial(Clone)/controls", "pref CONTROLS", "show GameController.gameStatus"));
			// One second later the race is over and won, with a card count of X2.
			Assert.Equal("GAMEOVER|active|X2", play.Lines("wait 1", "show GameController.gameStatus", "active Canvas/RacingUI/container/win", "text Canvas/RacingUI/container/card/count"));
			// Once done, the tutorial race shows no start button.
			play.Run("click Canvas/RacingUI/container/continue", "wait 0.1", "tap RaceMenuManager.GangClicked 0");
			// The first race point on the map is opened by invoking its Button directly.
			GameObject.Find("races/scroll/map/points").transform.GetChild(0).GetComponent<Button>().onClick.Invoke();
			Assert.Equal("active|inactive", play.Lines("active Canvas/RaceMenu/raceInfo/completed", "active Canvas/RaceMenu/raceInfo/raceButton"));
		}
	}

	[Fact]
	public void ANewPlayerIsLedFromTheFirstCarThroughTheFirstRaceUpgradeAndCase()
	{
		string prefs;
		using (var play = Play.Menu())
		{
			// The garage's car build ends the first group; the crews then lead to the first race.
			Assert.Equal("0|GANGSELECT|RACESELECT|GORACE|0|game_beach", play.Lines(Menu(MenuState.GARAGE), "pref CARBUILD", "click Canvas/TopMenu/container/home", Menu(MenuState.GANGS),
				Next, Next, Next, "pref GORACE", "wait 0.1", "scene"));
			// Won, it opens the crews with the prize card; its close button and then home end their groups.
			Assert.Equal("GANGS|CARDOPEN|CARDCLOSE|0|(none)|0", play.Lines("wait 3.5", "tap GameController.FinishRace True", "click Canvas/RacingUI/container/continue", "wait 0.1",
				"show MenuController.menuState", Next, Next, "pref CARDOPEN", "pref HOME", "click Canvas/TopMenu/container/home", "pref HOME"));
			// The garage leads to the card's upgrade (the card counted once), then back to the crews for the next race.
			Assert.Equal("UPGRADE|UPGRADETAB|USEBUTTON|BACK|400|0", play.Lines(Menu(MenuState.GARAGE), Next, Next, Next, Next, "pref coins", "pref UPGRADE"));
			Assert.Equal(1, InventoryController.GetCards(CardTypes.ENGINE, CarGroups.A, 1));
			// Back on the crews screen the steps lead to the next race, and GORACEUPGRADE is
			// saved.
			Assert.Equal("BACK|GANGSELECT|RACESELECT|GORACE|0", play.Lines(Next, Menu(MenuState.GANGS), Next, Next, Next, "pref GORACEUPGRADE"));
			play.Run("wait 3.5", "tap GameController.FinishRace True", "click Canvas/RacingUI/container/continue", "wait 0.1");
			// Races 2 and 3 of crew 0 are marked won, which finishes the crew so its case can be
			// claimed after the restart.
			play.Run("tap RaceMenuManager.GangRaceClicked 0 2 False False", "tap RacingController.SetRaceWon", "tap RaceMenuManager.GangRaceClicked 0 3 False False", "tap RacingController.SetRaceWon");
			prefs = play.prefs;
		}
		using (var play = Play.Menu(prefs))
		{
			// The finished crew's case is claimed, then opened from the inventory.
			Assert.Equal("CASECLAIM|HOME|HOME|CASEOPEN|CASEOPEN", play.Lines(Menu(MenuState.GANGS), Next, Next, "show MenuController.menuState", Menu(MenuState.INVENTORY), Next, Next));
			// Waits for the case to finish opening before the card steps.
			play.Run("wait 12");
			Assert.Equal("CARDOPEN|CARDCLOSE|BACK|0", play.Lines(Next, "wait 0.5", Next, "wait 0.5", "show TutorialController.currrentTutorial", "pref CASEOPEN"));
		}
	}

	[Fact]
	public void AResetLoadsTheScenarioWhoseCarTheCameraControlsAndTrafficFollow()
	{
		using (var play = Play.Menu())
		{
			// After a crew race: the scenario has none of its racers.
			play.Run("tap MenuController.DisplayScreen RACES true Cases", "tap RaceMenuManager.GangRaceClicked 0 1 false false", "tap RaceMenuManager.RaceButtonClicked", "wait 4", "tap InputController.homeClicked", "wait 0.1");
			// button1 on the reset popup confirms the reset.
			play.Run("tap MenuController.DisplayScreen GARAGE true Cases", "tap SettingsController.buttonResetGameClicked", "wait 0.2", "click Canvas/Popup/container/button1", "wait 0.1");
			Assert.Equal(GameStatus.SCENARIO, GameController.gameStatus);
			Assert.Empty(GameController.racerControllers);
			// The reset clears CARBUILD, and both the scenario and the camera use the hatch's car
			// controller.
			Assert.Equal("scenario|(none)|hatch|hatch|inactive", play.Lines("scene", "pref CARBUILD", "show ScenarioController.carController.model",
				"show CameraController.carController.model", "active Canvas/Controls/Nitro"));
			Transform car = ScenarioController.carController.carTransform;
			// After 2 seconds the car must have moved 30 to 60 units forward, with the camera 8 to
			// 10 units behind it and traffic active.
			float start = car.position.z;
			play.Run("wait 2");
			Assert.InRange(car.position.z - start, 30, 60);
			Assert.InRange(car.position.z - Camera.main.transform.position.z, 8, 10);
			Assert.NotEmpty(TrafficController.instance.activeAI);
			// Nothing in the scenario leads on: home does not leave it.
			Assert.Equal("scenario", play.Lines("tap InputController.homeClicked", "wait 0.5", "scene"));
		}
	}
}

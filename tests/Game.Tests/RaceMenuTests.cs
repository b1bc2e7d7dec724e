/*
 * Tests of the race menu, each on a fresh menu run driven by Play's typed lines: the crew list, a
 * crew's race map and race info, the free-mode screen, the custom race screen and the race editor.
 * Crew progress is made with Win, which marks races won through the same taps a finished race
 * makes, so no race has to be driven. Checks read texts, active states, prefs and static fields
 * through Play.Lines, joined by '|'. Two tests start a second Play on the first one's prefs folder
 * to check what a restart keeps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceMenuTests
{
	// Wins a crew's first races in turn, as the end of a won race does.
	static string[] Win(int gang, int races)
	{
		// Builds one line to open the RACES screen, then two lines per race in order: pick race i
		// of the crew, then mark it won. For example, Win(0, 2) gives five lines: the RACES line,
		// "GangRaceClicked 0 0 false false", "SetRaceWon", "GangRaceClicked 0 1 false false" and
		// "SetRaceWon".
		return new[] { "tap MenuController.DisplayScreen RACES true Cases" }.Concat(Enumerable.Range(0, races)
			.SelectMany(i => new[] { "tap RaceMenuManager.GangRaceClicked " + gang + " " + i + " false false", "tap RacingController.SetRaceWon" })).ToArray();
	}

	/// <summary>
	/// Looked up by path on every call and never kept, so a call made after the map's points change
	/// finds the points present at that moment.
	/// </summary>
	static Transform Points() { return GameObject.Find("races/scroll/map/points").transform; }

	/// <summary>
	/// Without a crew, only the GANGS screen opens. With a crew object name such as gang0, that
	/// crew is clicked to open its race map. The wait runs frames before any check is made.
	/// </summary>
	static void OpenGangs(Play play, string gang = null) { play.Run("tap MenuController.DisplayScreen GANGS true Cases", gang == null ? "" : "click " + gang, "wait 0.1"); }

	[Fact]
	public void CrewListShowsBossProgressAndLock()
	{
		using (var play = Play.Menu())
		{
			// Crew 0 finishes all four of its races and crew 1 wins one, so the list shows a
			// finished crew, a crew in progress and a locked crew.
			play.Run(Win(0, 4));
			play.Run(Win(1, 1));
			OpenGangs(play);
			Assert.Equal("Harbour Kings|Captain Ruiz|inactive", play.Lines("text gang0/gang", "text gang0/name", "active gang0/progress"));
			// One of crew 1's four races is won, so its progress reads 25 (1 of 4 = 25%). With
			// crew 0 finished, crew 1 shows as active and its lock is hidden.
			Assert.Equal("Dune Runners|Sandstorm Sal|25|active|inactive", play.Lines("text gang1/gang", "text gang1/name", "text gang1/progress/value", "active gang1/active", "active gang1/lock"));
			// Crew 2 is still locked while crew 1 is unfinished, and a locked crew shows no
			// progress.
			Assert.Equal("Neon Syndicate|active|inactive", play.Lines("text gang2/gang", "active gang2/lock", "active gang2/progress"));
			// The group of four is named after its fourth crew.
			Assert.Equal("Frost Wolves|active|Frost Wolves", play.Lines("text gang3/gang", "active gang3/lock", "text GangItem(Clone)/name"));
		}
	}

	[Fact]
	public void CrewsRaceMapShowsDoneCurrentAndLockedRaces()
	{
		using (var play = Play.Menu())
		{
			// With only race 0 won, the map should mark point 0 done, point 1 current and points 2
			// and 3 locked.
			play.Run(Win(0, 1));
			OpenGangs(play, "gang0");
			Transform points = Points();
			// Point colours are read in child order, so the order of points on the map is checked
			// along with their states.
			Assert.Equal(new[] { GameColors.racePointDone, GameColors.racePointActive, GameColors.racePointLocked, GameColors.racePointLocked },
				points.Cast<Transform>().Select(p => p.Find("bg").GetComponent<Image>().color));
			// The fourth and last point is the boss item, not a plain race point.
			Assert.Equal("GangBossItem(Clone)", points.GetChild(3).name);
			// The ring sits on the current race's point, which is point 1 after one win.
			Assert.Equal(points.GetChild(1).GetComponent<RectTransform>().anchoredPosition, GameObject.Find("map/ring").GetComponent<RectTransform>().anchoredPosition);
			// Clicking a locked point still opens race info, but with the locked mark shown and
			// the race button hidden.
			points.GetChild(2).GetComponent<Button>().onClick.Invoke();
			Assert.Equal("RACEINFO|active|inactive", play.Lines("show MenuController.menuState", "active raceInfo/locked", "active raceInfo/raceButton"));
			// A crew of one race puts its point at the start of the map.
			Object.FindObjectOfType<RaceMenuManager>().UpdateGangRaces(new Gangs { races = new[] { RacingController.instance.gangsRaces[0].races[0] } });
			// UpdateGangRaces is called directly with a one-race crew; the wait lets the map lay
			// out its points before the position is read.
			play.Run("wait 0.1");
			Assert.Equal(200f, Points().GetChild(0).GetComponent<RectTransform>().anchoredPosition.x);
		}
	}

	[Fact]
	public void FinishedCrewsCaseGoesToTheInventoryOnce()
	{
		using (var play = Play.Menu())
		{
			play.Run(Win(0, 4));
			OpenGangs(play);
			// Counted before the claim, so the check further down can prove that exactly one case
			// was added.
			int before = InventoryController.cases.Count;
			play.Run("click gang0/prizeCase", "wait 0.1");
			Case added = InventoryController.cases.Last();
			// The new case must be a bronze race-prize case tied to crew 0 (raceId 0). The field
			// name optaining is used as it stands.
			Assert.Equal((CaseTypes.BRONZE, CaseObtainingTypes.RACEPRIZE, 0), (added.type, added.optaining, added.raceId));
			// After the claim, the prize case button is hidden, progress shows again, a popup
			// opens, and the crew's last race pref reads 5.
			Assert.Equal("inactive|active|Congratulations!|5", play.Lines("active gang0/prizeCase", "active gang0/progress", "text Popup/container/title", "pref gangLastRaceId0"));
			// A second click finds no active button and returns the host's message instead, so the
			// inventory gains only the one case.
			Assert.Equal("no active object at gang0/prizeCase", play.Run("click gang0/prizeCase"));
			Assert.Equal(before + 1, InventoryController.cases.Count);
		}
	}

	[Fact]
	public void RaceInfoShowsModeRewardsRequirementAndEnergyCostAndPicksACar()
	{
		using (var play = Play.Menu())
		{
			// Frees the coupe so the player can pick it on the race info screen next to the
			// default hatch.
			play.Run("tap AllCarsController.SetCarFreeUntil coupe 2000000000");
			play.Run(Win(0, 1));
			OpenGangs(play, "gang0");
			Points().GetChild(0).GetComponent<Button>().onClick.Invoke();
			play.Run("wait 0.1", "click cars/coupe");
			// A race that is already done shows a fifth of its prize coins, formatted with
			// thousands separators. For example, a prizeCoin of 3000 shows as "600".
			string coin = (RacingController.instance.gangsRaces[0].races[0].prizeCoin / 5).ToString("N0");
			// For a done race, the card reward is hidden, the completed mark is shown, no
			// requirement is listed, and the coupe the player clicked becomes the current car.
			Assert.Equal(coin + "|inactive|active|active|inactive|inactive|coupe", play.Lines("text rewards/coin/value", "active rewards/card", "active raceInfo/completed",
				"active cars/coupe/Selection", "active cars/hatch/Selection", "active requirements", "show AllCarsController.currentCarId"));
			// Point 2 is locked. Clicking the hatch there leaves the current car as the coupe, and
			// the race button stays hidden while the requirement of 220 is shown.
			Points().GetChild(2).GetComponent<Button>().onClick.Invoke();
			play.Run("wait 0.1", "click cars/hatch");
			Assert.Equal("Nitro Race|nitro|1|X2|700|70|active|220|inactive|coupe", play.Lines("text raceInfo/title", "show RaceMenuManager.raceInfoIcon.sprite.name", "text raceInfo/energy",
				"text rewards/card/value", "text rewards/coin/value", "text rewards/xp/value", "active requirements", "text requirements/value", "active raceInfo/raceButton", "show AllCarsController.currentCarId"));
		}
	}

	[Fact]
	public void StartingACrewRaceSpendsEnergyShowsTheRacersAndLoadsTheRace()
	{
		using (var play = Play.Menu())
		{
			OpenGangs(play, "gang0");
			Points().GetChild(0).GetComponent<Button>().onClick.Invoke();
			// Using 10 energy leaves 0. The race button then opens the energy popup instead of
			// starting the race, and the menu scene stays loaded.
			play.Run("wait 0.1", "tap EnergyDataController.UseEnergy 10", "click raceInfo/raceButton", "wait 0.1");
			Assert.Equal("Tutorial|active|0|mainmenu", play.Lines("text raceInfo/title", "active Energy/container", "show EnergyDataController.energy", "scene"));
			// Once energy is refilled and the popup closed, the same button starts the race, and
			// one start takes energy from full to 9.
			play.Run("tap EnergyDataController.FillEnergy", "click Energy/container/close", "click raceInfo/raceButton");
			Assert.Equal("9|NormalRacing|0|Day|active|Tutorial", play.Lines("show EnergyDataController.energy", "show RacingController.currentRacingType", "show RacingController.currentGang.currentRaceId",
				"show ApplicationController.currentWeatherType", "active Loading/racing", "text racing/title/title"));
			// The racing loader lists the player first and then the crew race's rivals by name.
			Assert.Equal(new[] { "Player", "Rico", "Maya" }, GameObject.Find("racing/racers").transform.Cast<Transform>().Select(r => r.Find("name").GetComponent<Text>().text));
			play.Run("wait 0.1");
			// The level scene loads only after further frames have run.
			Assert.Equal("game_beach", play.Run("scene"));
		}
	}

	[Fact]
	public void FreeModeAndTheMultiplayerButtonStartARideWithThePickedCar()
	{
		// Each button gets its own fresh run, so the second check does not start from the state
		// the first one left.
		foreach (string button in new[] { "raceButton", "multiplayer" })
			using (var play = Play.Menu())
			{
				play.Run("tap AllCarsController.SetCarFreeUntil coupe 2000000000", "tap MenuController.DisplayScreen FREEMODE true Cases", "wait 0.1");
				// A new player's free-mode high score is 0 and the hatch is selected; the coupe,
				// freed above, is not selected yet.
				Assert.Equal("0|active|inactive", play.Lines("text freeMode/highscore", "active freeMode/cars/hatch/Selection", "active freeMode/cars/coupe/Selection"));
				play.Run("click freeMode/cars/coupe", "click freeMode/" + button);
				Assert.Equal("coupe|9|Missions|Oneway|active", play.Lines("show AllCarsController.currentCarId", "show EnergyDataController.energy",
					"show ApplicationController.currentGameType", "show ApplicationController.currentLaneType", "active Loading/loading"));
				// The ride's weather is read rather than fixed, and the scene check that follows
				// is chosen to match it.
				string night = play.Run("show ApplicationController.currentWeatherType");
				play.Run("wait 0.1");
				Assert.Equal(night == "Night" ? "game_beach_night" : "game_beach", play.Run("scene"));
			}
	}

	[Fact]
	public void CustomRaceIsSetUpAndStartedAndItsOptionsKept()
	{
		string prefs;
		using (var play = Play.Menu())
		{
			// Kept so the second Play can restart the same player and read back the options that
			// were saved.
			prefs = play.prefs;
			// Moves the map to the Desert level before opening the custom race screen, so the
			// settings below belong to that level.
			play.Run("tap MenuController.DisplayScreen MAP true Cases", "wait 0.2", "tap ScrollSnap.GotoLevel Desert", "click MAP/custom");
			Assert.Equal("Free Ride|Gain Multiplier|0.95c|False", play.Lines("text customize/modeLabel", "text customize/prizeTitle", "text customize/prize", "show CustomizeUIController.weatherRain.interactable"));
			// Turning on two-way lanes and raising police changes the shown prize multiplier from
			// 0.95c to 1.05c.
			play.Run("toggle lanes/twoway on", "click police/plus");
			Assert.Equal("True|False|1.05c", play.Lines("show CustomizeUIController.oneWayRow.isOn", "show CustomizeUIController.twoWayRow.interactable", "text customize/prize"));
			play.Run("click customize/mode", "toggle modes/elimination on", "click racers/count/plus", "slider time/slider 90", "slider difficulty/slider 1", "slider trafficRate 0.8");
			// In Elimination mode, the lanes and distance rows are hidden and the time row is
			// shown. The racer count of 4 and the time label are checked as the screen shows them.
			Assert.Equal("Elimination|Big Prize|inactive|inactive|active|4|01:00", play.Lines("text customize/modeLabel", "text customize/prizeTitle", "active lanes", "active racing/distance", "active racing/time", "text racers/count/value", "text time/label"));
			play.Run("click customize/start");
			// Pressing start copies the screen's choices into RacingController.customizedRace; the
			// four racers, time, police rate and traffic rate are read back from it.
			Assert.Equal("Customized|Elimination|[Racer8, Boss1, Boss2, Boss3]|60|0.1|0.8|active|Elimination", play.Lines("show RacingController.currentRacingType", "show RacingController.customizedRace.raceMode",
				"show RacingController.customizedRace.racers", "show RacingController.customizedRace.time", "show RacingController.customizedRace.policeRate", "show RacingController.customizedRace.trafficRate",
				"active Loading/racing", "text racing/title/title"));
			play.Run("wait 0.1");
			Assert.Equal("game", play.Run("scene"));
		}
		using (var play = Play.Menu(prefs))
		{
			play.Run("tap MenuController.DisplayScreen MAP true Cases", "click MAP/custom");
			// On the restart, the custom screen opens with the mode, racer count, police value and
			// traffic rate from the earlier run.
			Assert.Equal("Elimination|4|1|0.8", play.Lines("text customize/modeLabel", "text racers/count/value", "text police/value", "show CustomizeUIController.trafficRateSlider.value"));
			// Closing the screen returns to the MAP state with the customize panel hidden.
			play.Run("click customize/close");
			Assert.Equal("inactive|MAP", play.Lines("active MAP/customize", "show MenuController.menuState"));
		}
	}

	[Fact]
	public void ACustomRaceAfterANightCrewRaceRunsOnTheMapsLevelByDay()
	{
		using (var play = Play.Menu())
		{
			// Starts crew 1's race 3 and lets it run for 4 seconds, then goes home, so the custom
			// race below follows a finished trip to a crew race.
			play.Run("tap MenuController.DisplayScreen RACES true Cases", "tap RaceMenuManager.GangRaceClicked 1 3 false false", "tap RaceMenuManager.RaceButtonClicked", "wait 4", "tap InputController.homeClicked", "wait 0.1");
			play.Run("tap MenuController.DisplayScreen MAP true Cases", "wait 0.2", "click MAP/custom");
			Assert.Equal("0.95c|True", play.Lines("text customize/prize", "show CustomizeUIController.weatherRain.interactable"));
			// After pressing start, the level reads Village and the weather reads Day, both in the
			// custom race's data and in the application's current weather.
			Assert.Equal("Village|Day|Day", play.Lines("click customize/start", "show ApplicationController.currentLevelType", "show RacingController.customizedRace.weatherType", "show ApplicationController.currentWeatherType"));
		}
	}

	[Fact]
	public void RaceEditorShowsAndAppliesTheCurrentRacesValuesAndLostRaceCount()
	{
		using (var play = Play.Menu())
		{
			// Picks crew 0's race 1 and opens the editor, whose fields are filled from that race.
			play.Run("tap MenuController.DisplayScreen GANGS true Cases", "tap RaceMenuManager.GangRaceClicked 0 1 false true", "click editor/edit");
			Assert.Equal("NoTraffic|Racer2,Racer3|0.3|0|2500|0", play.Lines("show RacesEditorController.racingMode.text", "show RacesEditorController.racers.text",
				"show RacesEditorController.difficulty.text", "show RacesEditorController.trafficRate.text", "show RacesEditorController.distance.text", "show RacesEditorController.lostRaceCount.text"));
			// The distance field is given no value, and the check below shows distance stays at
			// 2500, so an empty input leaves that value unchanged.
			play.Run("input window/difficulty 0.9", "input window/distance", "input window/lostRaceCount 3", "tap EnergyDataController.UseEnergy 4", "click window/update");
			// Update closes the window and applies the difficulty to the current race. The lost
			// race count is saved under a pref key with crew 0 and race 1, the indices the race
			// was picked with.
			Assert.Equal("inactive|0.9|2500|3|10", play.Lines("active editor/window", "show RacingController.currentRace.difficulty", "show RacingController.currentRace.distance",
				"pref loseRaceCount_0_1", "show EnergyDataController.energy"));
			// Reopening the editor shows the saved count of 3, and closing it hides the window
			// without applying anything.
			play.Run("click editor/edit", "click window/close");
			Assert.Equal("3|inactive", play.Lines("show RacesEditorController.lostRaceCount.text", "active editor/window"));
		}
	}

	[Fact]
	public void CrewProgressIsKeptSoAWonRaceOpensTheNext()
	{
		string prefs;
		using (var play = Play.Menu())
		{
			prefs = play.prefs;
			// Race 0 is won once, which sets the crew's last race to 1.
			play.Run(Win(0, 1));
			// Race 0 is picked again (third argument true) and won again; the pref stays at 1, so
			// winning an already won race does not advance the crew.
			play.Run("tap RaceMenuManager.GangRaceClicked 0 0 true false", "tap RacingController.SetRaceWon");
			Assert.Equal("1", play.Run("pref gangLastRaceId0"));
		}
		using (var play = Play.Menu(prefs))
		{
			OpenGangs(play);
			// After the restart, one of four races won still shows as 25, and crew 1 stays locked.
			Assert.Equal("25|active", play.Lines("text gang0/progress/value", "active gang1/lock"));
			play.Run("click gang0", "wait 0.1");
			// The restarted map puts the ring on point 1, the race that the saved progress opens.
			Assert.Equal(Points().GetChild(1).GetComponent<RectTransform>().anchoredPosition, GameObject.Find("map/ring").GetComponent<RectTransform>().anchoredPosition);
		}
	}
}

/*
 * Keeps the run's state in static fields that Awake resets on each scene load and that the HUD and
 * the result screens read. gameStatus gates the flow: Update, near passes and Pause act only in
 * INGAME, which StartRace sets after the countdown, and FinishRace leaves INGAME so a run ends
 * once. In multiplayer the recorded lists are packed and handed to SaveGame when the run ends.
 * Restart reloads the active scene after paying its energy cost, while GoHome and GoGarage load
 * the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The heart of a race scene. Awake builds the run: the player's car from the selected car, the
/// racers of the current race and the weather. Start begins the countdown, after which Update runs
/// the race clock and the rules of the race mode (finish by distance, time limit, elimination, no
/// crash), the multiplayer target against the opponent's recorded run, or the free-mode score, and
/// ends the run with its result. It answers the pause, resume, restart and home buttons. In free mode
/// (race is null) a crash ends the run.
/// </summary>
public class GameController : MonoBehaviour
{
	/// <summary>
	/// Pause, Resume and Restart raise these, each checked for null first so a run with no
	/// subscribers does not throw.
	/// </summary>
	public delegate void gameEventHandler();
	public static event gameEventHandler gamePaused;
	public static event gameEventHandler gameResumed;
	public static event gameEventHandler gameRestarted;

	public static GameController instance;
	public static CarController carController;
	public static CarController opponentController;
	public static CarController[] racerControllers = new CarController[0];
	/// <summary>
	/// Starts as MENU; Awake sets STARTING, StartRace sets INGAME, Pause and Resume switch between
	/// INGAME and PAUSED, and FinishRace sets GAMEOVER.
	/// </summary>
	public static GameStatus gameStatus = GameStatus.MENU;
	public static RaceData race;
	// The card won in the race; the menu's prize screen shows it and adds it to the inventory.
	public static Card prizeCard;
	public static float gameTime;
	public static float selfScore;
	public static float finalHighspeedDuration;
	public static float currentOppositeLaneDuration;
	public static float finalWrongLaneDuration;
	public static int nearPassCount;
	/// <summary>
	/// Grows by one for each near pass within 3 seconds of the previous one. It drops back to 1
	/// after 3 seconds without a near pass or on a crash.
	/// </summary>
	public static int multiplier = 1;
	public static bool isRecording;
	/// <summary>
	/// FinishRace packs each float as 4 raw bytes.
	/// </summary>
	public static List<float> multiplayerDataCar = new List<float>();
	public static List<IngameData> multiplayerIngameData = new List<IngameData>();

	public GameObject finishLine;
	public ParticleSystem crashParticle;
	public GameObject rain;
	public GameObject snow;

	/// <summary>
	/// Keeps the finish line from being placed again on every later frame.
	/// </summary>
	private bool finishShown;
	/// <summary>
	/// Game time of the next elimination; it starts at race.time and grows by race.time after each
	/// one.
	/// </summary>
	private float nextElimination;
	private float lastNearPassTime;

	void Awake()
	{
		instance = this;
		Time.timeScale = 1;
		gameStatus = GameStatus.STARTING;
		// Static fields outlive a scene reload, so a restart would carry the last run's values
		// without this reset.
		gameTime = selfScore = finalHighspeedDuration = currentOppositeLaneDuration = finalWrongLaneDuration = 0;
		nearPassCount = 0;
		multiplier = 1;
		isRecording = ApplicationController.currentGameType == GameType.Multiplayer;
		multiplayerDataCar = new List<float>();
		multiplayerIngameData = new List<IngameData>();

		bool custom = ApplicationController.currentGameType == GameType.Customizable;
		// Only racing and customizable racing get a race. Free mode and multiplayer leave it null,
		// which the rest of the class reads as "no race rules".
		race = ApplicationController.currentGameType == GameType.Racing || custom && DataController.instance.customizableModeIsRacing ? RacingController.instance.currentRace : null;
		carController = CarController.InstantiatePlayer(AllCarsController.GetMyCarWithId(AllCarsController.currentCarId));
		// On a two-way road with traffic not driving on the right, the player starts in lane 1
		// instead of the default.
		if (ApplicationController.currentLaneType == LaneType.Twoway && !DataController.instance.trafficDirRight)
		{
			carController.startLaneIndex = 1;
		}
		InputController.instance.carController = carController;

		RacerLabels[] racers = race != null ? race.racers : new RacerLabels[0];
		racerControllers = new CarController[racers.Length];
		for (int i = 0; i < racers.Length; i++)
		{
			RacerData racerData = RacingController.instance.GetRacerDataFromName(racers[i]);
			racerControllers[i] = CarController.InstantiateRacer(racerData, AllCarsController.GetCarWithModel(racerData.carModel), race.difficulty);
			// Spreads racers over the three lanes after the player's, modulo 4. With the player in
			// lane 0, racers 0 to 3 get lanes 1, 2, 3 and 1 again; with lane 1 they get 2, 3, 0
			// and 2.
			racerControllers[i].startLaneIndex = (carController.startLaneIndex + 1 + i % 3) % 4;
		}

		if (isRecording)
		{
			MultiPlayerCarData opponent = MultiplayerConnection.OpponentCarData;
			opponentController = CarController.InstantiateOpponent(opponent.CarModel, opponent.BodyColorID, opponent.TireColorID, opponent.WindowColorID, opponent.BodyDecalID, opponent.TireDecalID, opponent.WindowDecalID, opponent.TireID);
		}

		// Resets every car only once all of them exist.
		carController.ResetCar();
		foreach (CarController racer in racerControllers)
		{
			racer.ResetCar();
		}

		string weather = custom ? DataController.instance.customizableModeWeatherMode : string.Empty;
		// A race sets the weather from its own flags, custom mode from the saved mode string, and
		// any other mode shows neither.
		rain.SetActive(race != null ? race.rain : weather == "rain");
		snow.SetActive(race != null ? race.snow : weather == "snow");
	}

	void Start()
	{
		StarterController.instance.Begin();
	}

	// Called by StarterController when the countdown ends.
	public void StartRace()
	{
		gameStatus = GameStatus.INGAME;
		if (race == null)
		{
			return;
		}
		// The first elimination comes race.time seconds after the start.
		nextElimination = race.time;
		if (race.raceMode == RaceMode.Tutorial && TutorialController.ShouldDisplayTutorial(TutorialGroup.CONTROLS))
		{
			TutorialController.DisplayControls();
		}
	}

	void OnEnable()
	{
		// Paired with the removals in OnDisable so a destroyed controller from an earlier scene
		// keeps no handlers on these static events; next goes home as well.
		InputController.pausePressed += Pause;
		InputController.resumePressed += Resume;
		InputController.restartPressed += Restart;
		InputController.homePressed += GoHome;
		InputController.nextPressed += GoHome;
		InputController.garagePressed += GoGarage;
	}

	void OnDisable()
	{
		InputController.pausePressed -= Pause;
		InputController.resumePressed -= Resume;
		InputController.restartPressed -= Restart;
		InputController.homePressed -= GoHome;
		InputController.nextPressed -= GoHome;
		InputController.garagePressed -= GoGarage;
	}

	void OnDestroy()
	{
		// Clears the static reference only if no newer controller has replaced it.
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		if (gameStatus != GameStatus.INGAME)
		{
			return;
		}
		// Pause stops this, because Update returns outside INGAME.
		gameTime += Time.deltaTime;
		// Resets the near-pass chain after 3 seconds without a pass.
		if (Time.time - lastNearPassTime > 3)
		{
			multiplier = 1;
		}
		// A multiplayer race is won by reaching the room's distance (km) or points before the opponent's run does.
		if (ApplicationController.currentGameType == GameType.Multiplayer)
		{
			MultiPlayerGameType room = MultiplayerConnection.SelectedRoomType;
			// A positive TargetDistance chooses the distance goal; otherwise points decide. Update
			// then returns, so race rules never apply in multiplayer.
			if (room.TargetDistance > 0 ? carController.getDistance() >= room.TargetDistance : selfScore >= room.TargetPoint)
			{
				FinishRace(true);
			}
			return;
		}
		if (race == null)
		{
			// Free mode scores 100 points per second on the oncoming side, times the multiplier: 2
			// seconds at x3 give 600.
			if (currentOppositeLaneDuration > 0)
			{
				selfScore += Time.deltaTime * 100 * multiplier;
			}
			return;
		}

		if (race.raceMode == RaceMode.Elimination)
		{
			if (gameTime >= nextElimination)
			{
				Eliminate();
			}
			return;
		}
		// When what is left of the race fits in the generated level, the finish line is placed
		// that far ahead, at the road's position there.
		float left = race.distance - carController.totalDistance;
		if (!finishShown && left < LevelController.instance.levelLength)
		{
			showFinishLine(new Vector3(TrafficController.instance.getPosX(left), TrafficController.instance.getPosY(left), left));
		}
		// race.distance is compared with getDistance times 1000, so a 2000 race needs getDistance
		// 2.0. The player is checked before the racers, so a tie in the same frame is a win.
		if (carController.getDistance() * 1000 >= race.distance)
		{
			FinishRace(true);
			return;
		}
		foreach (CarController racer in racerControllers)
		{
			if (racer.getDistance() * 1000 >= race.distance)
			{
				FinishRace(false);
				return;
			}
		}
		// A timed race is lost only if the time runs out before either finish check above ends it.
		if (race.raceMode == RaceMode.Timed && gameTime > race.time)
		{
			FinishRace(false);
		}
	}

	// Every race.time seconds the last car still in the race drops out; the player wins when no racer is left.
	void Eliminate()
	{
		// With race.time 30, eliminations fall at 30, 60, 90 seconds and so on.
		nextElimination += race.time;
		CarController last = null;
		foreach (CarController racer in racerControllers)
		{
			if (racer.inGame && (last == null || racer.getDistance() < last.getDistance()))
			{
				last = racer;
			}
		}
		// No racer is left in the race, so the player has outlasted them all.
		if (last == null)
		{
			FinishRace(true);
		}
		else if (last.getDistance() > carController.getDistance())
		{
			// Even the slowest racer still in the race is ahead, so the player is last and loses.
			FinishRace(false);
		}
		else
		{
			// Removes the slowest racer, then wins the run if that was the last one.
			last.HideCar();
			if (!racerControllers.Any(racer => racer.inGame))
			{
				FinishRace(true);
			}
		}
	}

	public int Position()
	{
		// Counts 1 plus each racer still in the race that is strictly ahead, so a tie favours the
		// player.
		int position = 1;
		foreach (CarController racer in racerControllers)
		{
			if (racer.inGame && racer.getDistance() > carController.getDistance())
			{
				position++;
			}
		}
		return position;
	}

	// Ends a race: the reward for a win, the lost count for a lost crew race, then the result screen.
	public void FinishRace(bool won)
	{
		// Makes a second call in the same run do nothing, for example when a crash and a finish
		// come in the same frame.
		if (gameStatus != GameStatus.INGAME)
		{
			return;
		}
		gameStatus = GameStatus.GAMEOVER;
		if (ApplicationController.currentGameType == GameType.Multiplayer)
		{
			// The recorded run goes to the server, which serves it as a later player's opponent.
			if (won)
			{
				multiplayerIngameData.Add(new IngameDataFinished(gameTime));
			}
			isRecording = false;
			// Four bytes per float, so 10 recorded values give 40 bytes.
			byte[] positions = new byte[multiplayerDataCar.Count * 4];
			System.Buffer.BlockCopy(multiplayerDataCar.ToArray(), 0, positions, 0, positions.Length);
			MultiplayerConnection.Instance.SaveGame(positions, multiplayerIngameData.SelectMany(d => d.Serialize()).ToArray(), won, won);
			// A multiplayer result shows 1st on a win and 2nd on a loss, with no coins or XP.
			RacingUIController.instance.Display(won, won ? 1 : 2, 0, 0, null);
			return;
		}
		if (race == null)
		{
			// The score is cut to whole points before the best score is compared and saved.
			int score = (int)selfScore;
			bool newHighscore = score > DataController.instance.highscore;
			if (newHighscore)
			{
				DataController.instance.highscore = score;
			}
			GameOverController.instance.Display(score, newHighscore);
			return;
		}

		RacingController racing = RacingController.instance;
		bool crewRace = racing.currentRacingType == RacingType.NormalRacing;
		int coins = 0;
		int xp = 0;
		Card card = null;
		if (won)
		{
			// A crew race counts as a first win only when it is the crew's latest race. Replays
			// pay a fifth of the coins in integer division, so 500 becomes 100 and 4 becomes 0.
			bool firstWin = crewRace && racing.currentGang.currentRaceId == racing.currentGang.lastRaceId;
			coins = crewRace && !firstWin ? race.prizeCoin / 5 : race.prizeCoin;
			xp = race.prizeXP;
			DataController.instance.addCoins(coins, CoinTransactionType.SINGLEPLAYER);
			DataController.instance.xp += xp;
			// The card prize is given only on a first win, and prizeCard keeps it for the menu.
			if (firstWin && race.prizeCardCount > 0)
			{
				prizeCard = card = new Card { type = race.prizeCardType, carGroup = race.prizeCardGroup, stage = race.prizeCardStage, count = race.prizeCardCount };
			}
			racing.SetRaceWon();
		}
		else if (crewRace)
		{
			// Adds one to the saved loss count for this crew and race.
			DataController.instance.setLoseRaceCountForRace(racing.currentGangId, race.id, DataController.instance.getLoseRaceCountForRace(racing.currentGangId, race.id) + 1);
		}
		RacingUIController.instance.Display(won, Position(), coins, xp, card);
	}

	public static void playerMadeNearPass(float side)
	{
		if (gameStatus != GameStatus.INGAME)
		{
			return;
		}
		nearPassCount++;
		// Raises the multiplier before scoring. Passes at 10, 12 and 14 seconds, after a long gap,
		// score 100, 200 and 300.
		if (Time.time - instance.lastNearPassTime <= 3)
		{
			multiplier++;
		}
		instance.lastNearPassTime = Time.time;
		selfScore += 100 * multiplier;
		InGameController.instance.ShowNotification(NotificationType.NEAR_PASS, "x" + multiplier);
		if (isRecording)
		{
			multiplayerIngameData.Add(new IngameDataMultiplierChanged(gameTime, multiplier));
		}
	}

	public void playerMadeCrash()
	{
		multiplier = 1;
		// A crash ends the run in free mode or in a no-crash race; multiplayer and other race
		// modes only lose the multiplier.
		if (race == null ? ApplicationController.currentGameType != GameType.Multiplayer : race.raceMode == RaceMode.NoCrash)
		{
			FinishRace(false);
		}
	}

	public void recordCrash(CollisionType type, AIController ai, bool carCrashed)
	{
		if (isRecording)
		{
			// Stores the index of the AI car involved so the crash can be matched in the replay.
			multiplayerIngameData.Add(new IngameDataCrash(gameTime, ai.multiplayerIndex, type, carCrashed));
		}
	}

	public void recordNitroChanged(bool on)
	{
		if (isRecording)
		{
			multiplayerIngameData.Add(new IngameDataNitroChanged(gameTime, on));
		}
	}

	public void playCrashParticleAtPos(Vector3 position, bool play)
	{
		// Moves the particles even when play is false, so a later Play starts at this spot.
		crashParticle.transform.position = position;
		if (play)
		{
			crashParticle.Play();
		}
	}

	public void showFinishLine(Vector3 position)
	{
		// Marks the finish line as placed so Update stops placing it.
		finishShown = true;
		finishLine.transform.position = position;
		finishLine.SetActive(true);
	}

	public void MoveRacersToStart()
	{
		foreach (CarController racer in racerControllers)
		{
			// Eliminated racers stay hidden and are not moved.
			if (racer.inGame)
			{
				racer.MoveToStart();
			}
		}
	}

	void Pause()
	{
		if (gameStatus != GameStatus.INGAME)
		{
			return;
		}
		gameStatus = GameStatus.PAUSED;
		// A time scale of 0 freezes Time.deltaTime, so movement and the race clock stop.
		Time.timeScale = 0;
		PauseController.instance.Display();
		if (gamePaused != null)
		{
			gamePaused();
		}
	}

	void Resume()
	{
		if (gameStatus != GameStatus.PAUSED)
		{
			return;
		}
		PauseController.instance.Hide();
		Time.timeScale = 1;
		gameStatus = GameStatus.INGAME;
		if (gameResumed != null)
		{
			gameResumed();
		}
	}

	// A new try costs what starting the run cost: the crew's energy per race, 1 in free mode, none in custom mode.
	public int RestartCost()
	{
		if (ApplicationController.currentGameType == GameType.Customizable)
		{
			return 0;
		}
		// Normal crew races cost the crew's energy per race; any other non-custom run costs 1.
		return race != null && RacingController.instance.currentRacingType == RacingType.NormalRacing ? RacingController.instance.currentGang.energyPerRace : 1;
	}

	void Restart()
	{
		int cost = RestartCost();
		// Without enough energy, a restart goes home instead.
		if (EnergyDataController.energy < cost)
		{
			GoHome();
			return;
		}
		EnergyDataController.UseEnergy(cost);
		// Restores the time scale, because a restart can come from the pause screen.
		Time.timeScale = 1;
		if (gameRestarted != null)
		{
			gameRestarted();
		}
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public void GoHome()
	{
		Time.timeScale = 1;
		gameStatus = GameStatus.MENU;
		// Leaving a crew race lets the menu open straight on the races.
		ApplicationController.shouldForwardToRaces = race != null && RacingController.instance.currentRacingType == RacingType.NormalRacing;
		SceneManager.LoadScene("mainmenu");
	}

	void GoGarage()
	{
		// GoHome then loads the menu, which reads this flag.
		ApplicationController.shouldForwardToGarage = true;
		GoHome();
	}
}

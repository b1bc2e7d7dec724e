/*
 * Tests of races in play. Each test starts from Play.Driver (a menu with the device at rest and a
 * fixed random seed), enters a crew race, a free run or a custom race, and then steps frames with
 * "wait" lines while it reads the car, traffic, HUD and result screens. Race lets a test change
 * the picked RaceData before start is pressed. Place and NearPass move traffic and the player's
 * car to stage near passes and crashes. Frames and Until step one frame length at a time, to count
 * frames where a condition holds or to wait until it holds. Results are compared as '|'-joined
 * strings from Play.Lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests
{
	/// <summary>
	/// Prefixes for typed lines. Car reads fields of the player's car controller; Result and Over
	/// are paths to the race result and game-over containers; Status reads the game status.
	/// </summary>
	const string Car = "show GameController.carController.", Result = "Canvas/RacingUI/container/", Over = "Canvas/GameOver/container/", Status = "show GameController.gameStatus";

	// A crew's race started from the race menu, its data first changed as the test needs.
	static Play Race(int gang, int race, Action<RaceData> change = null, params string[] menu)
	{
		// Menu lines run before the race is picked, so settings such as speed unit, camera or
		// quality are already in place when the race loads.
		Play play = Play.Driver(menu);
		play.Run("tap MenuController.DisplayScreen RACES true Cases", "tap RaceMenuManager.GangRaceClicked " + gang + " " + race + " false false");
		// GangRaceClicked has just made the picked race RacingController's currentRace. Changing
		// it here, before the race button is pressed, makes the race start with the changed data.
		change?.Invoke(RacingController.instance.currentRace);
		play.Run("tap RaceMenuManager.RaceButtonClicked", "wait 0.04");
		return play;
	}

	static Play Free() { return Play.Driver("tap MenuController.DisplayScreen RACES true Cases", "tap RaceMenuManager.FreeModeButtonClicked", "wait 0.04"); }

	static Play Custom(params string[] settings)
	{
		// Settings that do not start with "tap " are taken as CustomizeUIController methods. For
		// example, "raceModeChanged free" becomes "tap CustomizeUIController.raceModeChanged
		// free", while "tap SettingsController.trafficDirChanged false" passes unchanged. Start is
		// tapped after all of them.
		return Play.Driver(new[] { "tap MenuController.DisplayScreen MAP true Cases" }.Concat(settings.Select(s => s.StartsWith("tap ") ? s : "tap CustomizeUIController." + s)).Concat(new[] { "tap CustomizeUIController.buttonStartClicked", "wait 0.04" }).ToArray());
	}

	/// <summary>
	/// Leaves the race with no traffic and no rivals, so only the player's own driving changes what
	/// is measured.
	/// </summary>
	static void NoTraffic(RaceData r) { r.raceMode = RaceMode.NoTraffic; r.trafficRate = 0; r.racers = new RacerLabels[0]; }

	// Leaves one traffic car (a sedan): in the lane, dz ahead of the player, driving at speed.
	static void Place(int lane, float dz, float speed)
	{
		TrafficController traffic = TrafficController.instance;
		// First throws if no active traffic car has a name starting with "Sedan", so the race must
		// have traffic when this is called.
		AIController ai = traffic.activeAI.First(a => a.name.StartsWith("Sedan"));
		// The other cars are copied to an array before the loop, so activeAI is not enumerated
		// while makeReusable handles each car.
		foreach (AIController other in traffic.activeAI.Where(a => a != ai).ToArray()) traffic.makeReusable(other);
		float z = GameController.carController.getPosition().z + dz;
		// Current and target lanes are set equal, so the car has no lane change in progress.
		ai.currentLaneIndex = ai.targetLaneIndex = lane;
		// Top, target and current speed are all set to the same value, so the car keeps that
		// speed.
		ai.topSpeed = ai.targetSpeed = ai.speed = speed;
		// The x position comes from the lane's position at that z, so the car is placed on the
		// road where the lane runs.
		ai.transform.position = new Vector3(traffic.getPosXForLane(lane, z), 0, z);
	}

	// A slow car just beside the player's lane, and the player's car moved close to its side to pass it.
	static void NearPass(Play play)
	{
		// The sedan is put in lane 1, 25 ahead at speed 40, and the player's front axle is moved
		// to x 1.3, beside that lane.
		Place(1, 25, 40);
		Transform axle = GameController.carController.frontAxle;
		axle.position = new Vector3(1.3f, axle.position.y, axle.position.z);
		// Lets the player's car catch up and pass the slower sedan, so the near pass is counted
		// before the caller checks it.
		play.Run("wait 0.8");
	}

	// Runs frames for the given seconds, counting those in which the test holds.
	static int Frames(Play play, float seconds, Func<bool> test)
	{
		int count = 0;
		// Each pass runs one "wait 0.03" line and advances t by Commands.FrameLength, so the
		// number of passes is seconds divided by FrameLength, rounded up. The test is checked
		// after each frame, never before the first one.
		for (float t = 0; t < seconds; t += Commands.FrameLength) { play.Run("wait 0.03"); if (test()) count++; }
		return count;
	}

	// Runs frames until the test holds, for at most the given seconds.
	static bool Until(Play play, float seconds, Func<bool> test)
	{
		// The test is checked before each frame, so a condition that already holds costs no
		// frames. The final call checks it again, so the result is false only when the time ran
		// out with the condition still failing.
		for (float t = 0; t < seconds && !test(); t += Commands.FrameLength) play.Run("wait 0.03");
		return test();
	}

	/// <summary>
	/// Fails the test unless the game reaches GAMEOVER within the given seconds.
	/// </summary>
	static void Ends(Play play, float seconds) { Assert.True(Until(play, seconds, () => GameController.gameStatus == GameStatus.GAMEOVER)); }

	[Fact]
	public void SetsUpTheRaceFromTheSelectedCarAndTheCrewsRaceThenCountsDown()
	{
		using (var play = Race(0, 1, r =>
		{
			// Gives the selected car an engine upgrade card and body colour 3 before start, to
			// check that the race builds the player's car from this data.
			CarData car = AllCarsController.GetMyCarWithId(AllCarsController.currentCarId);
			car.addUpgradeCard(UpgradeTypes.ENGINE);
			car.currentBodyColor = AllCarsController.instance.allBodyColors[3];
		}))
		{
			// One engine card gives a top speed of 156.66667, colour index 3 is carried over, the
			// input follows the spawned hatch, the camera starts in TOP, and the countdown shows 3
			// while the game is STARTING.
			Assert.Equal("game_beach|hatch|156.66667|3|hatch(Clone)|TOP|3|STARTING", play.Lines("scene", Car + "model", Car + "cachedCarData.upgradedTopSpeed", Car + "cachedCarData.currentBodyColor.index",
				"show InputController.carController.name", "show CameraController.currentCameraSettings.mode", "text Canvas/Starter/counter", Status));
			Assert.Equal("CarMetallic", GameController.carController.bodyTransform.GetComponent<MeshRenderer>().sharedMaterial.shader.name);
			// The rivals are hatches too, and their top speeds (160.2 and 160.8) come from the
			// crew race, not from the player's upgrade.
			Assert.Equal("hatch:160.2 hatch:160.8", string.Join(" ", GameController.racerControllers.Select(r => r.model + ":" + r.cachedCarData.upgradedTopSpeed.ToString("0.0"))));
			// The counter shows 2 after 1.5 seconds and GO after 3.1; the game is then INGAME.
			Assert.Equal("2|GO|INGAME", play.Lines("wait 1.5", "text Canvas/Starter/counter", "wait 1.6", "text Canvas/Starter/counter", Status, "wait 0.5"));
			// Half a second after INGAME, gameTime is about 0.5, so gameTime starts counting at GO
			// and not at the countdown.
			Assert.InRange(GameController.gameTime, 0.4f, 0.6f);
		}
	}

	[Fact]
	public void DrivesWithGasBrakeNitroAndSteeringInEachControlMode()
	{
		// The speed unit is switched before the race, so the HUD speed checked below is in miles
		// per hour.
		using (var play = Race(0, 1, NoTraffic, "tap SettingsController.speedUnitChanged false"))
		{
			CarController car = GameController.carController;
			// Control mode 3 shows the on-screen buttons and hides the gyro controls. After 15
			// seconds on a clear road, the car reaches gear 5 in lane 2.
			Assert.Equal("active|inactive|5|2", play.Lines("tap ControlSettingsController.ControlModeClicked 3", "active Canvas/Controls/BUTTONS", "active Canvas/Controls/GYRO_AUTO", "wait 15", Car + "currentGear", Car + "currentLaneIndex"));
			Assert.InRange(car.currentSpeed, 145, 150);
			// The HUD converts km/h to mph with 0.6213712 and rounds. For example, 148 km/h ×
			// 0.6213712 = 91.96, which shows as 92.
			Assert.Equal(Mathf.RoundToInt(car.currentSpeed * 0.6213712f).ToString(), play.Run("text Canvas/HUD/speed"));
			Assert.Equal("True", play.Lines("click Canvas/Controls/Nitro", "wait 1.5", Car + "isNitroActive"));
			// While nitro runs, the car goes above its normal top speed of 145–150.
			Assert.InRange(car.currentSpeed, 152, 165.1f);
			// After nitro ends, its button hides. Steering right for 0.5 seconds moves the car one
			// lane to 3, and holding it on makes the car scrape the roadside.
			Assert.Equal("False|inactive|3|ROADSIDE", play.Lines("wait 1", Car + "isNitroActive", "active Canvas/Controls/Nitro",
				"tap InputController.steerRightPressed true", "wait 0.5", Car + "currentLaneIndex", "wait 1.5", Car + "scratchingType", "tap InputController.steerRightPressed false"));
			// The scraping car's front axle rests at the road edge x of 8.1 minus half the car's
			// width, checked to 3 decimal places.
			Assert.Equal(8.1f - car.halfWidth, car.frontAxle.position.x, 3);
			float speed = car.currentSpeed;
			play.Run("tap InputController.brakePressed", "wait 0.5", "tap InputController.brakeReleased");
			// Half a second of braking takes 30 to 60 off the speed.
			Assert.InRange(car.currentSpeed, speed - 60, speed - 30);
			int lane = car.currentLaneIndex;
			play.Run("tap ControlSettingsController.ControlModeClicked 0", "tilt -0.3", "wait 0.8");
			// In control mode 0, a tilt of -0.3 reads as a steering angle of -0.9, and the car
			// moves one lane to the left.
			Assert.Equal((-0.9f, lane - 1), ((float)Math.Round(InputController.steeringAngle, 3), car.currentLaneIndex));
			play.Run("tilt 0", "tap ControlSettingsController.ControlModeClicked 2", "wait 1", "tap InputController.steerPressed true");
			// The drag is sent straight to InputController; a drag of 64 units to the right gives
			// a steering angle of 0.6.
			InputController.instance.steerDragged(new UnityEngine.EventSystems.PointerEventData { delta = new Vector2(64, 0) });
			// The angle holds at 0.6 while the pointer is down and goes back to 0 on release. Mode
			// 4 turns auto gas off, axis 1 gives full steering, and the up arrow presses the gas.
			Assert.Equal("0.6|0.6|0|False|1|True", play.Lines("show InputController.steeringAngle", "wait 0.5", "show InputController.steeringAngle", "tap InputController.steerPressed false", "wait 0.5", "show InputController.steeringAngle",
				"tap ControlSettingsController.ControlModeClicked 4", "show InputController.autoGas", "axis Horizontal 1", "wait 0.1", "show InputController.steeringAngle", "key UpArrow", "wait 0.1", Car + "isGasPressed"));
		}
	}

	[Fact]
	public void CameraStartsInTheSavedModeAndSwitchesInTheRace()
	{
		// The camera setting is saved as back before the race, so the race starts in BACK.
		using (var play = Race(0, 1, NoTraffic, "tap SettingsController.cameraChanged back"))
		{
			Transform interior = GameController.carController.interiorContainer;
			const string mode = "show CameraController.currentCameraSettings.mode", parent = "show CameraController.transform.parent", click = "click Canvas/Controls/Camera";
			// BACK has no parent. Two clicks reach INTERIOR, where the camera is parented to
			// camPivot.
			Assert.Equal("BACK|null|INTERIOR|camPivot", play.Lines(mode, parent, click, click, mode, parent + ".name"));
			// The car's interior is shown only in the interior view.
			Assert.True(interior.gameObject.activeSelf);
			// The next click gives HOOD, parented to headPivot, and one more returns to BACK with
			// no parent.
			Assert.Equal("HOOD|headPivot|BACK|null", play.Lines(click, mode, parent + ".name", click, mode, parent, "wait 5"));
			Assert.False(interior.gameObject.activeSelf);
			// Five seconds after going back to BACK, the camera trails the car by 6 to 8 units in
			// z.
			Assert.InRange(GameController.carController.carTransform.position.z - Camera.main.transform.position.z, 6, 8);
		}
	}

	[Fact]
	public void TrafficFillsTheRoadAheadChangesLanesAndIsRecycled()
	{
		// trafficMobility 1 is set on crew 1's race 3 so that traffic changes lanes within the
		// frames counted below.
		using (var play = Race(1, 3, r => r.trafficMobility = 1))
		{
			List<AIController> ai = TrafficController.instance.activeAI;
			Func<AIController, float> dz = a => a.transform.position.z - GameController.carController.getPosition().z;
			// At the start, 12 traffic cars are active, all driving the player's way and 40 to 312
			// units ahead.
			Assert.Equal(12, ai.Count);
			Assert.All(ai, a => Assert.True(a.isSameDirection && dz(a) >= 40 && dz(a) <= 312));
			// Recycled: a car whose distance to the player jumps from behind (or far ahead) to the road ahead.
			var last = new Dictionary<AIController, float>();
			// A car counts as recycled when its distance to the player changes by more than 50
			// between two frames, which normal driving in one frame does not do.
			int recycled = 0;
			// At least one frame must show a traffic car changing lanes.
			Assert.True(Frames(play, 12, () =>
			{
				recycled += ai.Count(a => last.TryGetValue(a, out float d) && Math.Abs(dz(a) - d) > 50);
				foreach (AIController a in ai) last[a] = dz(a);
				return ai.Any(a => a.currentLaneIndex != a.targetLaneIndex);
			}) > 0);
			// Cars were recycled while the count stayed at 12, so recycling moves existing cars
			// and does not add new ones.
			Assert.True(recycled > 0 && ai.Count == 12);
			// After 12 seconds, every car is between 110 behind and 320 ahead of the player.
			Assert.All(ai, a => Assert.InRange(dz(a), -110, 320));
		}
		// Two-way lanes in the custom mode, with the traffic driving on the left.
		using (var play = Custom("tap SettingsController.trafficDirChanged false", "raceModeChanged free", "laneModeChanged false", "trafficRateChanged 0.5"))
		{
			// In two-way custom lanes, the player starts in lane 1.
			Assert.Equal("Twoway|1", play.Lines("show ApplicationController.currentLaneType", Car + "currentLaneIndex"));
			// With left-hand traffic, lanes 0 and 1 carry cars going the player's way and the
			// others carry oncoming cars.
			Assert.All(TrafficController.instance.activeAI, a => Assert.Equal(a.currentLaneIndex < 2, a.isSameDirection));
		}
	}

	// A police car chasing in a free run comes from behind and passes the player.
	[Fact]
	public void PoliceChaseThePlayerInAFreeRun()
	{
		// A police rate of 10 in a free run is used so that a police car shows up within the 30
		// seconds waited below.
		using (var play = Custom("raceModeChanged free", "policeRateChanged 10"))
		{
			CarController car = GameController.carController;
			Func<AIController> police = () => TrafficController.instance.activeAI.FirstOrDefault(a => a.type == AIType.POLICE);
			Assert.True(Until(play, 30, () => police() != null));
			AIController cop = police();
			// The police car starts behind the player in chase mode with its siren lights on.
			Assert.True(cop.actionMode && cop.sirenLights.activeSelf && cop.transform.position.z < car.getPosition().z);
			// The same police car then gets more than 5 units ahead of the player, so it is
			// neither replaced nor recycled before it passes.
			Assert.True(Until(play, 10, () => police() == cop && cop.transform.position.z > car.getPosition().z + 5));
			// Running into the player's back, the police car crashes: it slows down and is recycled.
			car.AIColliderEnter(Vector2.zero, CollisionType.BACK, cop);
			// The crash is sent straight to the player's collider handler. The police car is
			// marked crashed and leaves activeAI within 15 seconds.
			Assert.True(cop.isCrashed && Until(play, 15, () => !TrafficController.instance.activeAI.Contains(cop)));
		}
	}

	[Fact]
	public void NearPassFillsTheNitroAndACrashSlowsTheRaceDown()
	{
		// A Nitro race with no rivals, so only traffic is near the player.
		using (var play = Race(0, 2, r => { r.raceMode = RaceMode.Nitro; r.racers = new RacerLabels[0]; }))
		{
			CarController car = GameController.carController;
			// Nitro is used until empty, so the refill checked after the near pass can be told
			// apart from a tank that was never used.
			play.Run("wait 5.5", "click Canvas/Controls/Nitro", "wait 2.5");
			Assert.True(car.nitroTimeLeft <= 0);
			NearPass(play);
			// One near pass counts once and shows an x1 notification.
			Assert.Equal("1|x1", play.Lines("show GameController.nearPassCount", "text Canvas/HUD/notification0/label"));
			// A near pass fills the nitro back to its full time.
			Assert.Equal(car.nitroTotalTime, car.nitroTimeLeft);
			// A sedan at speed 20 placed 25 ahead in the player's lane makes the player crash into
			// it within the next frames.
			Place(car.currentLaneIndex, 25, 20);
			// A crash shows the particles, keeps the multiplier at 1 and does not end the race,
			// which stays INGAME.
			Assert.Equal("CRASHED|True|1|INGAME", play.Lines("wait 0.6", Car + "carStatus", "show GameController.crashParticle.isPlaying", "show GameController.multiplier", Status));
			// Time runs slower during the crash.
			Assert.True(Time.timeScale < 1);
			// Three seconds later, the car is NORMAL again at full time scale, with its speed cut
			// to 80 or less.
			Assert.Equal("NORMAL|1", play.Lines("wait 3", Car + "carStatus", "show Time.timeScale"));
			Assert.InRange(car.currentSpeed, 0, 80);
			// A reset in the crash's slow motion or in a gear shift gives back the time scale and the gearbox.
			play.Run("wait 2");
			// Another crash is set up so that ResetCar can be called while time is slowed.
			Place(car.currentLaneIndex, 25, 20);
			Assert.True(Until(play, 1, () => Time.timeScale < 1));
			car.ResetCar();
			// The reset brings the time scale back to 1 at once. The car then gets into a gear
			// change so that the next reset happens mid-shift.
			Assert.True(Time.timeScale == 1 && Until(play, 3, () => car.isChangingGear));
			car.ResetCar();
			play.Run("wait 2");
			// After a reset during a gear shift, the car still shifts up past gear 1.
			Assert.True(car.currentGear > 1);
		}
	}

	[Fact]
	public void RacersOvertakeWithNitroByDifficultyAvoidTrafficAndTheFinishLineShowsOnTheLastLap()
	{
		// A distance of 900 for crew 2's race 2 is set for the lap and finish line checks below.
		using (var play = Race(2, 2, r => r.distance = 900))
		{
			CarController[] racers = GameController.racerControllers;
			var lanes = new HashSet<string>();
			// The finish line is hidden at first, and the player is 1st of 4 just after the start.
			Assert.Equal("inactive|1/4", play.Lines("active FinishLine", "wait 3.1", "text Canvas/HUD/position"));
			// Each frame's lane set across the rivals is stored, so two or more sets show that at
			// least one rival changed lanes.
			Frames(play, 4, () => lanes.Add(string.Join(",", racers.Select(r => r.currentLaneIndex))));
			// At least one rival has used some nitro.
			Assert.True(lanes.Count > 1 && racers.Any(r => r.nitroTimeLeft < r.nitroTotalTime));
			// By now the rivals have passed the player, who is last of 4.
			Assert.Equal("4/4", play.Run("text Canvas/HUD/position"));
			Assert.True(Until(play, 10, () => GameController.carController.totalDistance > 0));
			// Once the player's totalDistance leaves 0, every rival's totalDistance reads 500.
			Assert.All(racers, r => Assert.Equal(500, r.totalDistance));
			// The finish line then shows at z 400.
			Assert.Equal(("active", 400f), (play.Run("active FinishLine"), GameController.instance.finishLine.transform.position.z));
		}
		// With Racer2 and Racer3 as rivals, no frame in 8 seconds has a rival using nitro.
		using (var play = Race(0, 1, r => r.racers = new[] { RacerLabels.Racer2, RacerLabels.Racer3 }))
			Assert.Equal(0, Frames(play, 8, () => GameController.racerControllers.Any(r => r.isNitroActive)));
	}

	[Fact]
	public void RainWithLightningOrSnowFollowTheRaceAndTheQualitySetting()
	{
		// The ultra quality setting is chosen before the race, so the rain effect checked below
		// runs at that quality.
		using (var play = Race(0, 1, r => r.rain = true, "tap SettingsController.qualityChanged ultra"))
		{
			// Ultra rain shows rain but not snow, emits 3000 and 1000 particles, and puts water
			// drops on the main camera.
			Assert.Equal("active|inactive|3000|1000|active", play.Lines("active Rain", "active Snow", "wait 0.1", "show RainController.myParticleSystem.emissionRate", "show RainController.spitParticleSystem.emissionRate", "active \"Main Camera/WaterDrops\""));
			// Lightning appears in at least one frame within 12 seconds of rain.
			Assert.True(Frames(play, 12, () => CameraController.instance.lightning.activeSelf) > 0);
		}
		// Low quality snow shows snow only, emits 500 particles, and hides the camera's snow
		// drops.
		using (var play = Race(0, 1, r => r.snow = true, "tap SettingsController.qualityChanged low"))
			Assert.Equal("inactive|active|500|inactive", play.Lines("active Rain", "active Snow", "wait 0.1", "show SnowController.myParticleSystem.emissionRate", "active \"Main Camera/SnowDrops\""));
	}

	[Fact]
	public void TheFirstToTheDistanceWinsAndEachModeEndsTheRaceItsWay()
	{
		using (var play = Race(0, 1, r => r.distance = 600))
		{
			// With distance 600 on a clear race, the player finishes first within 20 seconds.
			Ends(play, 20);
			Assert.Equal("True|active|1", play.Lines("show RacingUIController.isOpen", "active " + Result + "win", "text " + Result + "position"));
		}
		// Timed: the race's time runs out before the distance is covered.
		using (var play = Race(1, 2, r => { NoTraffic(r); r.raceMode = RaceMode.Timed; r.time = 5; }))
			Assert.Equal("1.1|INGAME|GAMEOVER|active", play.Lines("wait 7", "text Canvas/HUD/time", Status, "wait 1.2", Status, "active " + Result + "lose"));
		// Elimination: every race.time seconds the last racer drops out; the player wins when the last rival drops out.
		using (var play = Race(1, 1, r => { r.raceMode = RaceMode.Elimination; r.trafficRate = 0; r.time = 4; r.difficulty = 0.1f; }))
		{
			// Just before the first drop-out, three rivals are still racing.
			play.Run("wait 6.9");
			Assert.Equal(3, GameController.racerControllers.Count(r => r.inGame));
			// 0.6 seconds later, one rival has dropped out.
			play.Run("wait 0.6");
			Assert.Equal(2, GameController.racerControllers.Count(r => r.inGame));
			Ends(play, 15);
			Assert.Equal("active", play.Run("active " + Result + "win"));
			// Three rivals dropping out every 4 seconds end the race near game time 12 (3 × 4).
			Assert.InRange(GameController.gameTime, 11.9f, 12.1f);
		}
		// NoCrash: a crash loses the race.
		using (var play = Race(1, 0, r => { r.raceMode = RaceMode.NoCrash; r.racers = new RacerLabels[0]; }))
		{
			play.Run("wait 4");
			// Four seconds in, a slow sedan is placed ahead in the player's lane to cause a crash.
			Place(GameController.carController.currentLaneIndex, 25, 20);
			Assert.Equal("GAMEOVER|active", play.Lines("wait 1", Status, "active " + Result + "lose"));
		}
	}

	[Fact]
	public void AWinPaysThePrizeAndOpensTheNextRaceALossIsCounted()
	{
		// The menu lines first win crew 0's race 0, so the race 1 started here is the crew's
		// current race.
		using (var play = Race(0, 1, r => r.distance = 600, "tap MenuController.DisplayScreen RACES true Cases", "tap RaceMenuManager.GangRaceClicked 0 0 false false", "tap RacingController.SetRaceWon"))
		{
			// Coins and XP are read before the race ends, so the payout can be checked as a
			// difference.
			int coins = DataController.instance.coins, xp = DataController.instance.xp;
			Ends(play, 20);
			// A win pays 600 coins and 60 XP with two cards, and the crew's last race goes to 2.
			Assert.Equal("600|60|X2|2", play.Lines("text " + Result + "coin", "text " + Result + "xp", "text " + Result + "card/count", "pref gangLastRaceId0"));
			Assert.Equal((coins + 600, xp + 60), (DataController.instance.coins, DataController.instance.xp));
			// The card reaches the inventory through the menu's prize screen.
			Assert.Equal("2", play.Lines("click " + Result + "continue", "wait 0.1", "pref cards_TIRE_A_1"));
			// Race 1 is run again and the brake is pressed after the countdown, so the player
			// falls behind and loses.
			play.Run("tap RaceMenuManager.GangRaceClicked 0 1 false false", "tap RaceMenuManager.RaceButtonClicked", "wait 3.2", "tap InputController.brakePressed");
			Ends(play, 20);
			// A loss shows the lose screen in 3rd place with no coins. It counts one loss for crew
			// 0 race 1 and leaves the crew's last race at 2.
			Assert.Equal("active|3|0|1|2", play.Lines("active " + Result + "lose", "text " + Result + "position", "text " + Result + "coin", "pref loseRaceCount_0_1", "pref gangLastRaceId0"));
			// The loss pays nothing on top of the earlier win.
			Assert.Equal(coins + 600, DataController.instance.coins);
		}
	}

	[Fact]
	public void ResultScreensGoBackToTheMenu()
	{
		using (var play = Race(0, 1, NoTraffic))
		{
			// From the win screen, the garage button returns to the menu scene in the GARAGE
			// state.
			Assert.Equal("mainmenu|GARAGE", play.Lines("wait 4", "tap RacingUIController.WinRacingDelayed", "wait 1.1", "click " + Result + "garage", "wait 0.1", "scene", "show MenuController.menuState"));
			play.Run("tap MenuController.DisplayScreen RACES true Cases", "tap RaceMenuManager.GangRaceClicked 0 1 false false", "tap RaceMenuManager.RaceButtonClicked", "wait 0.04");
			// After a win, the game is still INGAME 0.9 seconds later and the result screen is
			// open 0.2 seconds after that. Continue goes back to the menu in the GANGS state.
			Assert.Equal("INGAME|True|active|mainmenu|GANGS", play.Lines("wait 4", "tap RacingUIController.WinRacingDelayed", "wait 0.9", Status, "wait 0.2", "show RacingUIController.isOpen",
				"active " + Result + "win", "click " + Result + "continue", "wait 0.1", "scene", "show MenuController.menuState"));
		}
	}

	[Fact]
	public void PauseStopsTheRaceResumeGoesOnRestartPutsTheCarsBack()
	{
		using (var play = Race(0, 1, NoTraffic))
		{
			CarController car = GameController.carController;
			const string pause = "click Canvas/Controls/Pause", controls = "Canvas/Pause/ControlSettings/container";
			// A pause click during the countdown has no effect. In the race, pause stops time,
			// opens the pause screen and shows energy 1.
			Assert.Equal("STARTING|PAUSED|0|active|1", play.Lines(pause, Status, "wait 3.5", pause, Status, "show Time.timeScale", "active Canvas/Pause/container", "text Canvas/Pause/container/energy"));
			float z = car.getPosition().z;
			play.Run("wait 1", "slider Canvas/Pause/container/sound 0.5");
			// While paused, the car does not move and sound stays at 0, even after the volume
			// slider is moved.
			Assert.Equal((z, 0f), (car.getPosition().z, AudioListener.volume));
			// The pause screen's control settings switch the controls to BUTTONS, and closing them
			// hides the panel.
			Assert.Equal("active|BUTTONS|active|inactive", play.Lines("click Canvas/Pause/container/controls", "active " + controls, "click " + controls + "/BUTTONS",
				"show InputController.controlMode", "active Canvas/Controls/BUTTONS", "click " + controls + "/close", "active " + controls));
			Assert.Equal("INGAME|1|inactive", play.Lines("click Canvas/Pause/container/resume", Status, "show Time.timeScale", "active Canvas/Pause/container", "wait 1"));
			// After resume, the car moves again and the volume is back to 1.
			Assert.True(car.getPosition().z > z + 10 && AudioListener.volume == 1);
			// A quick pause and resume leaves the volume at 1.
			play.Run(pause, "wait 0.1", "click Canvas/Pause/container/resume", "wait 1");
			Assert.Equal(1f, AudioListener.volume);
			// Restart takes one more energy, 9 to 8, and starts the countdown again with gameTime
			// at 0.
			Assert.Equal("9|STARTING|8|0", play.Lines("show EnergyDataController.energy", pause, "click Canvas/Pause/container/restart", "wait 0.1", Status, "show EnergyDataController.energy", "show GameController.gameTime"));
			// Restart replaces the car controller with a new one placed back at the start line.
			Assert.NotSame(car, GameController.carController);
			Assert.InRange(GameController.carController.getPosition().z, -2, 2);
		}
	}

	[Fact]
	public void FreeAndCustomRunsScoreAndApplyTheirSettings()
	{
		using (var play = Free())
		{
			play.Run("wait 8");
			// A free run scores just by driving fast, and the time spent at high speed is counted.
			Assert.True(GameController.selfScore > 100 && GameController.finalHighspeedDuration > 1);
			NearPass(play);
			NearPass(play);
			// Two near passes in a row raise the multiplier shown to x2, and it falls back to x1
			// after 3.5 seconds.
			Assert.Equal("2|x2|x1", play.Lines("show GameController.nearPassCount", "text Canvas/HUD/position", "wait 3.5", "text Canvas/HUD/position"));
			// A crash ends the free run; the next frames must log no exception.
			Place(GameController.carController.currentLaneIndex, 25, 20);
			Assert.DoesNotContain("Exception", play.Run("wait 1"));
			string score = ((int)GameController.selfScore).ToString("N0");
			// On a first run, the score becomes the high score, shown as new and saved as a whole
			// number in the highscore pref. Home returns to the menu.
			Assert.Equal($"True|{score}|{score}|active|2|{(int)GameController.selfScore}|mainmenu", play.Lines("show GameOverController.isOpen", "text " + Over + "score", "text " + Over + "highscore",
				"active " + Over + "new", "text " + Over + "nearpass", "pref highscore", "click " + Over + "home", "wait 0.1", "scene"));
		}
		using (var play = Custom("raceModeChanged free", "laneModeChanged false", "trafficRateChanged 0"))
		{
			// Tilting left for a second moves the car into an oncoming lane on an empty two-way
			// road.
			play.Run("wait 3.3", "tilt -0.2", "wait 1", "tilt 0", "wait 1");
			Assert.InRange(GameController.carController.currentLaneIndex, 0, 1);
			Assert.True(GameController.finalWrongLaneDuration > 1);
			// The notification shows the current time spent in the oncoming lane, to one decimal
			// place.
			Assert.Equal(GameController.currentOppositeLaneDuration.ToString("0.0"), play.Run("text Canvas/HUD/notification0/label"));
			// The score goes by the second: a second of 60 frames adds what a second of 30 frames adds.
			play.Run("wait 10");
			// The score is taken after a second of normal frames and again after 60 direct steps
			// of 1/60 second each.
			float score = GameController.selfScore;
			play.Run("wait 1");
			float second = GameController.selfScore - score;
			for (int i = 0; i < 60; i++) EngineLoop.Step(1 / 60f);
			// The 60 steps must add within 5% of what the one second of normal frames added. For
			// example, if that second added 100, the steps must add 95 to 105.
			Assert.InRange(GameController.selfScore - score - second, second * 0.95f, second * 1.05f);
		}
		// A custom timed race with 30 seconds, distance setting 1, two racers and no traffic.
		using (var play = Custom("raceModeChanged timed", "raceTimeChanged 30", "raceDistanceChanged 1", "racerCountChanged 2", "trafficRateChanged 0"))
		{
			RaceData race = GameController.race;
			// The custom race carries the settings: distance setting 1 becomes 1000, and two
			// racers give two rival controllers.
			Assert.Equal("Timed|1000|30|2", $"{race.raceMode}|{race.distance}|{race.time}|{GameController.racerControllers.Length}");
			Ends(play, 30);
			// A win here pays the race's prizeCoin, shown with thousands separators.
			Assert.Equal("active|" + race.prizeCoin.ToString("N0"), play.Lines("active " + Result + "win", "text " + Result + "coin"));
		}
	}
}

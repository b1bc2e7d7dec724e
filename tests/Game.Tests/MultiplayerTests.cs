/*
 * Drives the multiplayer flow through MultiplayerConnection's static state: saving a recorded run,
 * finding a random opponent or rematching one, racing an opponent's run, and a room card. The
 * helpers build rooms, recorded runs and games, and stand in for the rooms menu by setting the
 * selected room and car before each session. Runs that expect the server's answers sit inside a
 * using of Server, and the same calls are checked again without it. Dispose puts the game type
 * back to Racing, since Race sets the static to Multiplayer for the tests that follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MultiplayerTests : IDisposable
{
	/// <summary>
	/// Each room bets 1,500 and shows 12,345 online; km and points set its target.
	/// </summary>
	static MultiPlayerGameType Room(int id, int km, int points = 0) { return new MultiPlayerGameType { RoomID = id, Name = "Room" + id, Level = LevelType.City, TargetDistance = km, TargetPoint = points, Bet = 1500, Online = 12345 }; }

	// A fresh game in the menu, with the player's car and room set as a rooms menu would set them (this version has none).
	static Play Menu(MultiPlayerGameType room)
	{
		var play = Play.Menu();
		MultiplayerConnection.SelectedRoomType = room;
		// The player's car as a rooms menu would pass it, so a run saved here is raced later by a
		// muscle car.
		MultiplayerConnection.CarData = new MultiPlayerCarData("muscle", 120, 2, 0, 0, 0, 0, 0, 1, 200, 80, 60, 3);
		MultiplayerConnection.IsRematchRequested = false;
		return play;
	}

	// A recorded run: a record every 0.1 s of a car keeping lane 2 at the given speed (m/s).
	static byte[] Run(int records, float speed)
	{
		// Five floats per record: time, a fixed 1.45, distance at the given speed, 0 and the
		// record's index; 50 records at 30 m/s span 4.9 s and end at 147 m.
		var floats = Enumerable.Range(0, records).SelectMany(i => new[] { i * 0.1f, 1.45f, i * 0.1f * speed, 0, i }).ToArray();
		// Four bytes per float, so 50 records give 1,000 bytes.
		var bytes = new byte[floats.Length * 4];
		Buffer.BlockCopy(floats, 0, bytes, 0, bytes.Length);
		return bytes;
	}

	static GameData Game(int room, int seed, byte[] run, params IngameData[] events)
	{
		// The opponent is always player 99 in a hatch, and the events are serialized and joined
		// into one byte array.
		return new GameData { GameID = 1, RoomID = room, Seed = seed, Speed = 1.5f, Opponent = new GameUserData { UserID = 99, CarData = new MultiPlayerCarData("hatch", 100, 1, 0, 0, 0, 0, 0, 0, 180, 70, 50, 2) },
			MultiplayerData = new MultiplayerData(run, events.SelectMany(e => e.Serialize()).ToArray()) };
	}

	// Another player's game in the room, whose run is saved as the game saves one; returns that player's id.
	static int Saved(MultiPlayerGameType room, byte[] run)
	{
		using (var play = Menu(room))
		{
			// A game with seed 7 and no run of its own, so SaveGame has a game to save the run
			// under.
			MultiplayerConnection.GameData = Game(room.RoomID, 7, new byte[0]);
			// The 0.1 s wait afterwards lets the save finish before this session ends, so a later
			// player can find the run.
			MultiplayerConnection.Instance.SaveGame(run, null, true, true);
			play.Run("wait 0.1");
			return DataController.instance.user_id;
		}
	}

	static string Find(Play play, bool cancel = false)
	{
		string result = "none";
		MultiplayerConnection.GameReadyHandler ready = game => result = "ready";
		MultiplayerConnection.GameNotFoundHandler notFound = () => result = "not found";
		MultiplayerConnection.GameReady += ready;
		MultiplayerConnection.GameNotFound += notFound;
		// The cancel runs right after the search starts, and 7 s gives the search time to answer.
		play.Run("tap MultiplayerConnection.FindRandomOpponent", cancel ? "tap MultiplayerConnection.CancelFindRandomOpponent" : "", "wait 7");
		// The handlers come off again so a later Find does not count this one's events.
		MultiplayerConnection.GameReady -= ready;
		MultiplayerConnection.GameNotFound -= notFound;
		// " searching" is added only if a search is still running after the wait.
		return result + (MultiplayerConnection.isSearching ? " searching" : "");
	}

	static string Rematch(Play play)
	{
		string result = "none";
		// The callback turns a success into "True" and the opponent's id, and a failure into
		// "False".
		MultiplayerConnection.Instance.StartCoroutine(MultiplayerConnection.Instance.RematchOpponent((ok, game) => result = ok + (ok ? " " + game.Opponent.UserID : "")));
		play.Run("wait 6");
		return result;
	}

	// A multiplayer race against the game's opponent, as the code runs one when the game type is Multiplayer.
	static Play Race(MultiPlayerGameType room, GameData game)
	{
		var play = Menu(room);
		MultiplayerConnection.GameData = game;
		// The input statics outlive earlier sessions, so steering is reset before the race starts.
		InputController.steeringAngle = InputController.steeringTemp = 0;
		InputController.isSteerPressed = InputController.isSteerLeftPressed = InputController.isSteerRightPressed = false;
		ApplicationController.currentGameType = GameType.Multiplayer;
		ApplicationController.currentLaneType = LaneType.Oneway;
		ApplicationController.currentWeatherType = WeatherType.Day;
		// The race scene is loaded directly with Multiplayer as the game type, without the rooms
		// menu.
		SceneManager.LoadScene("game_beach");
		play.Run("wait 0.04");
		return play;
	}

	public void Dispose() { ApplicationController.currentGameType = GameType.Racing; }

	[Fact]
	public void FindsARandomOpponentFromARunAnotherPlayerSavedInTheRoom()
	{
		using (new Server())
		{
			byte[] run = Run(50, 30);
			int other = Saved(Room(1, 1), run);
			using (var play = Menu(Room(1, 1)))
			{
				// The opponent found is the player who saved the run, with the muscle car, seed 7
				// and speed 1.5 of that saved game.
				Assert.Equal("ready", Find(play));
				GameData game = MultiplayerConnection.GameData;
				Assert.Equal(other + " muscle 7 1.5", game.Opponent.UserID + " " + game.Opponent.CarData.CarModel + " " + game.Seed + " " + game.Speed);
				Assert.Equal(run, game.MultiplayerData.OpponentPositions);
			}
		}
	}

	[Fact]
	public void FindingEndsInGameNotFoundWithoutARunInTheRoomOrWithoutTheServerAndInNothingOnceCancelled()
	{
		using (new Server())
		{
			Saved(Room(1, 1), Run(50, 30));
			using (var play = Menu(Room(2, 1)))
			{
				// Room 2 has no saved run, so the search answers not found.
				Assert.Equal("not found", Find(play));
				MultiplayerConnection.SelectedRoomType = Room(1, 1);
				// A cancelled search fires neither handler and does not stay searching.
				Assert.Equal("none", Find(play, true));
			}
		}
		using (var play = Menu(Room(1, 1)))
		{
			// Without a server the search also ends in not found.
			Assert.Equal("not found", Find(play));
		}
	}

	[Fact]
	public void RematchesTheSameOpponentInANewGameOrAnswersTheFailure()
	{
		GameData first;
		using (new Server())
		{
			int other = Saved(Room(1, 1), Run(50, 30));
			using (var play = Menu(Room(1, 1)))
			{
				Find(play);
				first = MultiplayerConnection.GameData;
				// The rematch brings back the same opponent under a new game id.
				Assert.Equal("True " + other, Rematch(play));
				Assert.NotEqual(first.GameID, MultiplayerConnection.GameData.GameID);
			}
		}
		using (var play = Menu(Room(1, 1)))
		{
			MultiplayerConnection.GameData = first;
			// Without a server, the earlier game's rematch fails.
			Assert.Equal("False", Rematch(play));
		}
	}

	[Fact]
	public void SavesTheRecordedRaceForALaterPlayerToRaceAgainst()
	{
		using (new Server())
		{
			byte[] recorded;
			int racer;
			// Room 3 is won at 300 points against an opponent running only 10 m/s.
			using (var play = Race(Room(3, 0, 300), Game(3, 7, Run(50, 10))))
			{
				// Twelve seconds end the race with the win screen.
				Assert.Equal("GAMEOVER|active", play.Lines("wait 12", "show GameController.gameStatus", "active Canvas/RacingUI/container/win"));
				// The recorded floats turn into bytes the same way Run does, so they can be
				// compared with what the finder downloads.
				recorded = new byte[GameController.multiplayerDataCar.Count * 4];
				Buffer.BlockCopy(GameController.multiplayerDataCar.ToArray(), 0, recorded, 0, recorded.Length);
				racer = DataController.instance.user_id;
				play.Run("wait 0.1");
			}
			using (var play = Menu(Room(3, 0, 300)))
			{
				Assert.Equal("ready", Find(play));
				MultiplayerData data = MultiplayerConnection.GameData.MultiplayerData;
				Assert.Equal(racer, MultiplayerConnection.GameData.Opponent.UserID);
				// At 20 bytes per record, more than 1,000 bytes means the race recorded more than
				// 50 records.
				Assert.True(recorded.Length > 20 * 50);
				Assert.Equal(recorded, data.OpponentPositions);
				var events = new List<IngameData>();
				while (data.HasIngameDataLeft) events.Add(data.GetNextIngameData());
				// The saved events end with the finish of the race.
				Assert.IsType<IngameDataFinished>(events.Last());
			}
		}
	}

	[Fact]
	public void RacesTheOpponentsRecordedRunThroughTrafficLaidOutFromTheGamesSeed()
	{
		// Each traffic car's lane and its multiplayer position minimum, joined so two races'
		// layouts can be compared.
		Func<string> traffic = () => string.Join(" ", ((MultiPlayerTrafficController)TrafficController.instance).aiControllers.Select(ai => ai.currentLaneIndex + ":" + ai.multiplayerPositionMin));
		string layout;
		// 200 records at 40 m/s, with nitro switched on and a finish event at 14.
		using (var play = Race(Room(4, 0, 100000), Game(4, 8, Run(200, 40), new IngameDataNitroChanged(1, true), new IngameDataFinished(14))))
		{
			CarController ghost = GameController.opponentController;
			Assert.Equal("hatch", ghost.model);
			// Every material of the opponent's car uses a shader whose name starts with Opponent.
			Assert.All(ghost.GetComponentsInChildren<MeshRenderer>().SelectMany(r => r.materials), m => Assert.StartsWith("Opponent", m.shader.name));
			Assert.Equal(12, TrafficController.instance.activeAI.Count);
			layout = traffic();
			play.Run("wait 5");
			// The ghost follows the run: after 5 s its distance is within 3 m behind 40 m/s times
			// the game time.
			Assert.InRange(ghost.getDistance() * 1000, 40 * GameController.gameTime - 3, 40 * GameController.gameTime);
			// The recorded nitro event turns the ghost's exhaust on.
			Assert.True(ghost.GetComponentInChildren<ExhaustController>().isOn);
			// The player's crash into traffic is recorded and the race goes on, until the opponent's run finishes first.
			Assert.Equal("INGAME", play.Run("wait 11", "show GameController.gameStatus"));
			Assert.Contains(GameController.multiplayerIngameData, d => d is IngameDataCrash);
			Assert.Equal("GAMEOVER|active", play.Lines("wait 4", "show GameController.gameStatus", "active Canvas/RacingUI/container/lose"));
		}
		using (var play = Race(Room(4, 0, 100000), Game(4, 8, Run(10, 40))))
		{
			// Seed 8 again lays out the same traffic; seed 7 lays out a different one.
			Assert.Equal(layout, traffic());
		}
		using (var play = Race(Room(4, 0, 100000), Game(4, 7, Run(10, 40))))
		{
			Assert.NotEqual(layout, traffic());
		}
	}

	[Fact]
	public void ARoomCardShowsItsGameTypeAndItsPopup()
	{
		using (var play = Menu(Room(1, 1)))
		{
			Room card = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Views/Room"), GameObject.Find("Canvas").transform).GetComponent<Room>();
			card.Setup(Room(2, 5));
			// Room 2 is shown with its target of 5 km, 3,000 paid to the winner from a 1,500 bet,
			// and the city background.
			Assert.Equal("Room2 12,345 3,000 1,500 5 KM city True", string.Join(" ", card.NameLabel.text, card.OnlineCountText.text, card.WinnerPaidText.text, card.BetText.text, card.TargetText.text, card.BgImage.texture.name, card.UnlockedGroup.activeSelf));
			Assert.Equal("Game Type|The first to reach 5 km wins.", play.Lines("tap Room.InfoClickableClicked", "wait 0.1", "text Canvas/Popup/container/title", "text Canvas/Popup/container/message"));
			card.Setup(Room(3, 0, 2000));
			// A points room shows its target as points in both the card and the popup.
			Assert.Equal("2,000|The first to reach 2000 points wins.", card.TargetText.text + "|" + play.Run("click Canvas/Popup/container/button0", "tap Room.InfoClickableClicked", "wait 0.1", "text Canvas/Popup/container/message"));
		}
	}
}

/*
 * A persistent singleton that holds the current match state in static fields and talks to the game
 * server through HTTP form posts. FindRandomOpponent posts the room and car data, waits, parses
 * the reply into GameData, and raises GameReady or GameNotFound. RematchOpponent posts against the
 * current opponent and reports back through a callback. SaveGame uploads the result along with the
 * player's recorded positions and events encoded as Base64. Any call that reads GameData, CarData
 * or SelectedRoomType needs those fields set first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using I2.Loc;
using Newtonsoft.Json;

public class MultiplayerConnection : MonoBehaviour
{
	public static MultiplayerConnection Instance;
	
	public delegate void GameNotFoundHandler();

	public delegate void GameReadyHandler(GameData gameData);
	
	public delegate void MultiPlayerSettingsReceivedHandler();

	public delegate void RematchResultDelegate(bool isSuccess, GameData gameData);

	public static event GameReadyHandler GameReady;
	
	public static event GameNotFoundHandler GameNotFound;
	
	public static event MultiPlayerSettingsReceivedHandler MultiPlayerSettingsReceived;
	
	public static MultiPlayerCarData CarData;

	public static GameData GameData;

	public static MultiPlayerGameType SelectedRoomType;

	public static Coroutine FindGameCoroutine;

	public static Texture2D SelfCarPicture;
	public static Texture2D OpponentCarPicture;

	public static bool IsRematchRequested;

	public static bool isConnected = true;
	public static bool isSearching; 

	
	void Awake()
	{
        // Only the first instance is kept; any later copy, such as one in a reloaded scene,
        // destroys itself.
        if (Instance)
		{
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		Instance = this;		
	}

	/// <summary>
	/// Returns null before any match exists; otherwise it reads through GameData.Opponent.
	/// </summary>
	public static MultiPlayerCarData OpponentCarData
	{
		get {
			if (GameData == null) {
				return null;
			} else {
				return GameData.Opponent.CarData;
			}
		}
	}
	
	/// <summary>
	/// The coroutine runs on this persistent object, and its response is never inspected.
	/// </summary>
	public void SaveGame(byte[] carPositions, byte[] ingameData, bool didWin, bool didFinish)
	{
		StartCoroutine(SaveGameEnumerator(carPositions, ingameData, didWin, didFinish));
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
	}

	private void connectivityChanged(bool nowConnected) {
		isConnected = nowConnected;
	}
	
	public IEnumerator SaveGameEnumerator(byte[] carPositions, byte[] ingameData, bool didWin, bool didFinish)
	{
		var form = new WWWForm();
		form.AddField("user_id", DataController.instance.user_id);
		form.AddField("user_level", DataController.instance.playerLevel);
		form.AddField("version", 17);
		form.AddField("game_id", GameData.GameID);
		form.AddField("room_id", GameData.RoomID);
		form.AddField("seed", GameData.Seed);
		// Speed is sent as text using the current culture's number formatting.
		form.AddField("speed", GameData.Speed.ToString());
		form.AddField("is_P1", GameData.IsPlayer1 ? "1" : "0");
		form.AddField("did_win", didWin ? "1" : "0");
		form.AddField("did_finish", didFinish ? "1" : "0");
		
		form.AddField("car_data", JsonConvert.SerializeObject(CarData));

		// Either recording may be null, in which case its form field is left out.
		if (carPositions != null) {
			form.AddField("car_positions", Convert.ToBase64String(carPositions));
		}
		if (ingameData != null) {
			form.AddField("ingame_data", Convert.ToBase64String(ingameData));
		}
		
		WWW www = new WWW("http://game-server.example/cmd/savegame", form);
		yield return www;
	}

	public void CancelFindRandomOpponent()
	{
		// Does something only while a search coroutine is stored. isSearching is cleared here
		// because a stopped coroutine never reaches its own reset.
		if (FindGameCoroutine != null) {
			StopCoroutine(FindGameCoroutine);
			FindGameCoroutine = null;
			isSearching = false;
		}
	}

	public void FindRandomOpponent()
	{
		FindGameCoroutine = StartCoroutine(FindRandomOpponentEnumerator());
	}

	/// <summary>
	/// Allows only one pending rematch; a second call fails at once through the callback. It must
	/// be run with StartCoroutine.
	/// </summary>
	public IEnumerator RematchOpponent(RematchResultDelegate rematchResult)
	{
		if (IsRematchRequested) {
			rematchResult(false, null);
			yield break;
		}

		IsRematchRequested = true;

		// Waits a random 2 to 5 seconds before posting.
		yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f));

		var form = new WWWForm();
		form.AddField("user_id", DataController.instance.user_id);
		form.AddField("game_id", GameData.GameID);
		form.AddField("room_id", GameData.RoomID);
		form.AddField("car_data", JsonConvert.SerializeObject(CarData));
		form.AddField("opponent_id", JsonConvert.SerializeObject(GameData.Opponent.UserID));
		form.AddField("opponent_car", JsonConvert.SerializeObject(OpponentCarData));
		form.AddField("type", "rematch");

		WWW www = new WWW("http://game-server.example/cmd/findgame", form);
		yield return www;
		// Cleared before parsing, so later rematches are allowed whatever the outcome.
		IsRematchRequested = false;
		if (www.error == null) {
			try {
				GameData gameData = JsonConvert.DeserializeObject<GameData>(www.text);
				if (gameData != null) {
					// reuse some stuff
					Texture2D oldPictureTexture = GameData.Opponent.PictureTexture;
					GameData = gameData;
					if (oldPictureTexture != null) {
						GameData.Opponent.PictureTexture = oldPictureTexture;
					}
					// Reading of the new recordings starts from their beginning.
					GameData.MultiplayerData.ResetIndexes();
					rematchResult(true, GameData);
				} else {
					rematchResult(false, null);
				}
			} catch {
				rematchResult(false, null);
			}
		} else {
			rematchResult(false, null);
		}
	}

	/// <summary>
	/// Runs as FindGameCoroutine, so CancelFindRandomOpponent can stop it at any yield.
	/// </summary>
	public IEnumerator FindRandomOpponentEnumerator()
	{
		isSearching = true;
		var form = new WWWForm();
		form.AddField("user_id", DataController.instance.user_id);
		form.AddField("user_level", DataController.instance.playerLevel);
		form.AddField("room_id", SelectedRoomType.RoomID);
		form.AddField("car_data", JsonConvert.SerializeObject(CarData));

		WWW www = new WWW("http://game-server.example/cmd/findgame", form);
		yield return www;

		// After the reply arrives there is an extra 1-3 seconds plus RoomID seconds of waiting;
		// for example, room 2 waits 3 to 5 seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 3f) + SelectedRoomType.RoomID);

		if (www.error == null) {
			try {
				GameData gameData = JsonConvert.DeserializeObject<GameData>(www.text);
				if (gameData != null) {
					// A found match marks the connection as up and clears any leftover rematch
					// flag.
					isConnected = true;
					IsRematchRequested = false;
					GameData = gameData;
					GameData.MultiplayerData.ResetIndexes();
					if (GameReady != null) {
						GameReady (gameData);
					}
				} else {
					if (GameNotFound != null) {
						GameNotFound();
					}
				}
			}
			catch (Exception e) {
				Debug.Log(e.Message);
				if (GameNotFound != null) {
					GameNotFound();
				}
			}
		}
		else {
			if (GameNotFound != null) {
				GameNotFound ();
			}
		}

		isSearching = false;
	}
}

/*
 * Match description parsed from the server: game and room IDs, player side, opponent, opponent
 * recordings, seed and speed.
 */
using UnityEngine;

[System.Serializable]
public class GameData {
	public int GameID;
	public int RoomID;
	public bool IsPlayer1;
	
	public GameUserData Opponent;
	public MultiplayerData MultiplayerData;

	public int Seed;
	public float Speed;
	public bool SelfFinished;

}

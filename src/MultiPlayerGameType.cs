/*
 * Room definition: level, VIP level, score or distance target, bet, display color and online
 * count.
 */
using UnityEngine;

[System.Serializable]
public class MultiPlayerGameType
{
	public int RoomID;
	public string Name;
	public LevelType Level;
	public int VipLevel;
	public int TargetPoint;
	public int TargetDistance;
	public int Bet;
	public Color32 Color;
	public int Online;
}

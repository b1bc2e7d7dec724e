/*
 * Serializable car setup: the model, the CarPR value, color, decal and tire IDs, and the four
 * stats. MultiplayerConnection sends it as JSON with matchmaking, rematch and save requests, and
 * the opponent's copy arrives inside GameUserData. The constructor only assigns each parameter to
 * its matching field.
 */
using UnityEngine;

[System.Serializable]
public class MultiPlayerCarData {
	public string CarModel;
	public int CarPR;
	public int BodyColorID;
	public int TireColorID;
	public int WindowColorID;
	public int BodyDecalID;
	public int TireDecalID;
	public int WindowDecalID;
	public int TireID;
	public float TopSpeed;
	public float Handling;
	public float Acceleration;
	public float Nitro;

	public MultiPlayerCarData(string carModel, int carPr, int bodyColor, int tireColor, int windowColor, int bodyDecal, int tireDecal, int windowDecal, int tireId, float topSpeed, float handling, float acceleration, float nitro)
	{
		CarModel = carModel;
		CarPR = carPr;
		BodyColorID = bodyColor;
		TireColorID = tireColor;
		WindowColorID = windowColor;
		BodyDecalID = bodyDecal;
		TireDecalID = tireDecal;
		WindowDecalID = windowDecal;
		TireID = tireId;
		TopSpeed = topSpeed;
		Handling = handling;
		Acceleration = acceleration;
		Nitro = nitro;
	}
}

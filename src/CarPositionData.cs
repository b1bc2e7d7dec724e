/*
 * Holds one sampled car state (time, X/Z position, rotation and score); Clone returns a new object
 * with every field copied.
 */
using UnityEngine;
using Newtonsoft.Json;

public class CarPositionData
{
	public float Time;
	public float PosX;
	public float PosZ;
	public float RotationX;
	public float Score;

	public CarPositionData Clone()
	{
		return new CarPositionData
		{
			Time = Time,
			PosX = PosX,
			PosZ = PosZ,
			RotationX = RotationX,
			Score = Score
		};
	}
}

/*
 * Places AI traffic reproducibly from the match seed and speed. Start seeds Random with
 * GameData.Seed and puts each car into whichever of four lanes is currently shortest, with a
 * random gap. The longest lane then becomes the repeat length, and the previous random state is
 * restored. Update moves every car along a shared scroll position plus its own sine drift within
 * its slot. It also wraps cars forward by whole repeat lengths, so they stay within reach of the
 * player.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiPlayerTrafficController : TrafficController 
{
	private float totalLength;
	private float globalSpeed;
	public List<AIController> aiControllers;
	public GameObject aiPrefab;
	private float[] laneLengths;
	private float levelOffset;


	private void Start() {
		// The global random state is saved so that seeding for the match does not change random
		// draws elsewhere; it is restored once placement is done.
		int originalRandomSeed = Random.seed;
		Random.InitState(MultiplayerConnection.GameData.Seed);

		// One entry per lane, holding the total length already filled in that lane.
		laneLengths = new float[4];

		for (int i = 0; i < aiControllers.Count; ++i)
		{
			AIController ai = aiControllers [i];
			positionAICar(ai, i);
		}

		// The traffic pattern repeats every totalLength units along Z.
		totalLength = laneLengths [longestLengthLane ()];
		Random.InitState(originalRandomSeed);
		// globalSpeed is in units per second of game time; for example, a Speed of 1.2 scrolls
		// traffic at 60.
		globalSpeed = MultiplayerConnection.GameData.Speed * 50f;
	}

	private void positionAICar(AIController ai, int index) {
		int laneIndex = shortestLengthLane();
		// The gap grows with match speed; for example, halfLength 2 and Speed 1 give a minimum of
		// 4+40+40=84 and a maximum of 84+40+100=224.
		float minDistance = ai.halfLength * 2.0f + 40 + (40 * MultiplayerConnection.GameData.Speed);
		float maxDistance = minDistance + 40 + (100 * MultiplayerConnection.GameData.Speed);
		float distance = Random.Range(minDistance, maxDistance);
		
		ai.currentLaneIndex = laneIndex;
		ai.trafficController = this;
		ai.multiplayerIndex = index;
		ai.Setup ();
		ai.isActive = true;
		activeAI.Add(ai);

		ai.multiplayerSinOffset = Random.Range(0f, 40f);
		// The car's slot runs from its lane's previous end to that end plus the gap, inset by half
		// the car's length at each end.
		ai.multiplayerPositionMin = laneLengths[laneIndex] + ai.halfLength;
		ai.multiplayerPositionMax = laneLengths[laneIndex] + distance - ai.halfLength;
		// Only cars whose level is above 2 get a sideways offset within the lane.
		ai.multiplayerXOffset = ai.level > 2 ? Random.Range(-.4f, .4f) : 0f;
		
		laneLengths [laneIndex] += distance;
	}

	
	/// <summary>
	/// Ties go to the lowest index, because only a strictly smaller length replaces the current
	/// pick.
	/// </summary>
	private int shortestLengthLane() {
		int shortestLane = 0;
		float shortestLength = 1000000;
		for (int j = 0; j < 4; j++) {
			if (shortestLength > laneLengths[j]) {
				shortestLength = laneLengths[j];
				shortestLane = j;
			}
		}
		return shortestLane;
	}
	
	private int longestLengthLane() {
		int longestLane = 0;
		float longestLength = 0;
		for (int j = 0; j < 4; j++) {
			if (longestLength < laneLengths[j]) {
				longestLength = laneLengths[j];
				longestLane = j;
			}
		}
		return longestLane;
	}

	private float sinPosition(AIController ai) {
		// Maps the sine into 0..1 and then into [min, max]; the 0.1 factor gives a period of about
		// 62.8 seconds of game time.
		float posZ = (Mathf.Sin((GameController.gameTime + ai.multiplayerSinOffset) * 0.1f) + 1f) / 2 * (ai.multiplayerPositionMax - ai.multiplayerPositionMin) + ai.multiplayerPositionMin;
		return posZ;
	}

	/// <summary>
	/// Each call moves all traffic back by one level length through levelOffset, which Update adds
	/// to every position.
	/// </summary>
	public override void MoveToStart() {
		float levelLength = LevelController.instance.levelLength;
		levelOffset -= levelLength;
	}

	/// <summary>
	/// Clears crash, blink and rotation state, so a wrapped car can collide and give score again.
	/// </summary>
	public override void makeReusable(AIController ai) {
		ai.isCrashed = false;
		ai.multiplayerCrashedOffsets = new List<int>();
		ai.isColliderEnabled = true;
		
		ai.yRotation = 0;
		ai.currentBlinkDuration = 0;
		ai.totalBlinkDuration = 0;
		ai.canGiveScore = true;
		
		ai.aiTransform.eulerAngles = new Vector3(0f, 0, 0f);
		ai.SwitchStops(false);
		ai.SwitchSignals(false);
	}

	private void Update() {
		float position = GameController.gameTime * globalSpeed + levelOffset;

		// After wrapping, each car sits at or beyond 120 units behind the player, and less than
		// one totalLength past that point.
		float visibleLength = GameController.carController.getPosition().z - 120f;

		int oldOffset;

		foreach (AIController ai in aiControllers) {
			float prevPos = ai.aiTransform.position.z;
			float newPosZ = position + sinPosition(ai);

			oldOffset = ai.multiplayerOffset;
			// This is the smallest whole number of repeats that lifts the car to at least
			// visibleLength. For example, visible 500, base 100 and totalLength 300 give
			// ceil(1.33)=2, which puts the car at 700.
			ai.multiplayerOffset = Mathf.CeilToInt((visibleLength - newPosZ) / totalLength);

			newPosZ += ai.multiplayerOffset * totalLength;
			float lanePos;
			// Each repeat shifts the car by one lane; the double modulo keeps negative sums in
			// 0..3, so -1 maps to 3.
			switch (((ai.multiplayerOffset + ai.currentLaneIndex) % 4 + 4) % 4) {
			case 0:
				lanePos = -4.5f;
				break;
			case 1:
				lanePos = -1.45f;
				break;
			case 2:
				lanePos = 1.45f;
				break;
			default:
				lanePos = 4.5f;
				break;
			}
			lanePos += ai.multiplayerXOffset;
			// A car that crashed during this repeat keeps its last position for the rest of that
			// repeat.
			if (ai.multiplayerCrashedOffsets.Contains(ai.multiplayerOffset)) {
				continue;
			}
			// When a new repeat starts, a crashed car is restored; otherwise the car becomes able
			// to give score again.
			if (ai.multiplayerOffset != oldOffset) {
				if (ai.isCrashed) {
					makeReusable(ai);
				} else {
					ai.canGiveScore = true;
				}
			}
			ai.aiTransform.position = new Vector3(lanePos, 0, newPosZ);
			// Speed comes from the Z change since the last frame, divided by deltaTime and then by
			// 0.52.
			ai.speed = ((newPosZ - prevPos) / Time.deltaTime) / 0.52f;
		}
	}
}	

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The traffic of a race scene. It keeps trafficRate * maxCars cars on the four lanes ahead of the
/// player, taken from a pool of cars that AIController hands back through makeReusable once they
/// fall out of range or finish crashing, and sends a police car from behind by the police rate.
/// On a two-way road the lanes on the oncoming side carry cars driving toward the player. It also
/// answers the lane and gap questions that AIController and the racers ask.
/// </summary>
public class TrafficController : MonoBehaviour
{
	public static float[] lanePositions = new float[] { -4.5f, -1.45f, 1.45f, 4.5f };

	public GameObject[] trafficPrefabs;
	public GameObject policePrefab;
	public int maxCars = 24;

	[System.NonSerialized]
	public List<AIController> activeAI = new List<AIController>();
	private List<AIController> reusableAI = new List<AIController>();

	private int carCount;
	private float trafficSpeed = 1;
	private float trafficMobility = 0.5f;
	private float policeRate;
	private float difficulty = 0.5f;

	private static TrafficController _instance;
	public static TrafficController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TrafficController>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	// Race data gives the rates; custom free mode takes the player's settings; free mode a mid traffic.
	void Start()
	{
		RaceData race = GameController.race;
		DataController data = DataController.instance;
		float trafficRate = 0.5f;
		if (race != null)
		{
			trafficRate = race.raceMode == RaceMode.NoTraffic ? 0 : race.trafficRate;
			trafficMobility = race.trafficMobility;
			policeRate = race.policeRate;
			difficulty = race.difficulty;
		}
		else if (ApplicationController.currentGameType == GameType.Customizable)
		{
			trafficRate = data.customizableModeTrafficRate;
			trafficMobility = data.customizableModeTrafficMobility;
			policeRate = data.customizableModePoliceRate;
			difficulty = data.customizableModeRaceDifficulty;
		}
		if (ApplicationController.currentGameType == GameType.Customizable)
		{
			trafficSpeed = 0.5f + data.customizableModeTrafficSpeed;
		}
		carCount = Mathf.RoundToInt(maxCars * trafficRate);

		for (int i = 0; i < carCount * 3 && TrafficCount() < carCount; i++)
		{
			Spawn(Random.Range(40f, 310f), false);
		}
	}

	void Update()
	{
		float playerZ = GameController.carController.getPosition().z;
		if (TrafficCount() < carCount)
		{
			Spawn(playerZ + Random.Range(200f, 310f), false);
		}
		if (GameController.gameStatus == GameStatus.INGAME && policeRate > 0 && TrafficCount() == activeAI.Count && Random.Range(0f, 1f) < policeRate * Time.deltaTime * 0.1f)
		{
			Spawn(playerZ - 60f, true);
		}
	}

	private int TrafficCount()
	{
		return activeAI.FindAll(ai => ai.type != AIType.POLICE).Count;
	}

	private bool IsSameDirection(int lane)
	{
		return ApplicationController.currentLaneType != LaneType.Twoway || (lane >= 2) == DataController.instance.trafficDirRight;
	}

	private static bool InLane(AIController ai, int lane)
	{
		return ai.currentLaneIndex == lane || ai.targetLaneIndex == lane;
	}

	private void Spawn(float z, bool police)
	{
		int lane = Random.Range(0, 4);
		if (police && !IsSameDirection(lane))
		{
			return;
		}
		foreach (AIController other in activeAI)
		{
			if (InLane(other, lane) && Mathf.Abs(other.aiTransform.position.z - z) < 30)
			{
				return;
			}
		}
		foreach (CarController car in Cars())
		{
			if (car.currentLaneIndex == lane && Mathf.Abs(car.carTransform.position.z - z) < 30)
			{
				return;
			}
		}

		AIController ai = reusableAI.Find(a => (a.type == AIType.POLICE) == police);
		if (ai != null)
		{
			reusableAI.Remove(ai);
		}
		else
		{
			ai = Instantiate(police ? policePrefab : trafficPrefabs[Random.Range(0, trafficPrefabs.Length)]).GetComponent<AIController>();
			if (police)
			{
				ai.type = AIType.POLICE;
			}
		}

		ai.trafficController = this;
		ai.actionMode = police;
		ai.actionDifficulty = difficulty;
		ai.trafficSpeed = trafficSpeed;
		ai.trafficMobility = trafficMobility;
		ai.currentLaneIndex = lane;
		ai.targetLaneIndex = lane;
		ai.totalDistance = GameController.carController.totalDistance;
		ai.positionZ = z;
		ai.transform.position = new Vector3(getPosXForLane(lane, z), getPosY(z), z);
		ai.Setup();
		ai.SetProperties(IsSameDirection(lane));
		ai.isActive = true;
		activeAI.Add(ai);
	}

	public virtual void makeReusable(AIController ai)
	{
		ai.isCrashed = false;
		ai.isColliderEnabled = true;
		ai.yRotation = 0;
		ai.currentBlinkDuration = 0;
		ai.totalBlinkDuration = 0;
		ai.canGiveScore = true;
		ai.aiTransform.eulerAngles = Vector3.zero;
		ai.ResetAI();
		if (activeAI.Remove(ai))
		{
			reusableAI.Add(ai);
		}
	}

	public virtual void MoveToStart()
	{
		float levelLength = LevelController.instance.levelLength;
		foreach (AIController ai in activeAI)
		{
			ai.MoveToPosition(levelLength);
			ai.totalDistance += levelLength;
		}
	}

	// After the player's crash the police start the chase over from behind; the list stays as it is, as the
	// player's collision check may be going through it.
	public void resetAllPoliceAIs()
	{
		float z = GameController.carController.getPosition().z - 60;
		foreach (AIController ai in activeAI.FindAll(a => a.type == AIType.POLICE))
		{
			ai.MoveToPosition(ai.aiTransform.position.z - z);
		}
	}

	public float getPosX(float z)
	{
		return LevelController.instance.getPosX(z);
	}

	public float getPosY(float z)
	{
		return LevelController.instance.getPosY(z);
	}

	public float getPosXForLane(int lane, float z)
	{
		return getPosX(z) + lanePositions[lane];
	}

	// The nearest car ahead of ai in its lane, in its own direction, with the near bumper as its position.
	public bool getNextCar(AIController ai, out float frontPosZ, out float frontSpeed, out bool frontIsChangingLane)
	{
		frontPosZ = 0;
		frontSpeed = 0;
		frontIsChangingLane = false;
		float dir = ai.isSameDirection ? 1 : -1;
		float nearest = float.MaxValue;
		foreach (AIController other in activeAI)
		{
			float distance = (other.aiTransform.position.z - ai.aiTransform.position.z) * dir;
			if (other != ai && InLane(other, ai.currentLaneIndex) && distance > 0 && distance < nearest)
			{
				nearest = distance;
				frontPosZ = other.aiTransform.position.z - other.halfLength * dir;
				frontSpeed = other.isSameDirection == ai.isSameDirection ? other.speed : -other.speed;
				frontIsChangingLane = other.currentLaneIndex != other.targetLaneIndex;
			}
		}
		foreach (CarController car in Cars())
		{
			float distance = (car.carTransform.position.z - ai.aiTransform.position.z) * dir;
			if (car.currentLaneIndex == ai.currentLaneIndex && distance > 0 && distance < nearest)
			{
				nearest = distance;
				frontPosZ = car.carTransform.position.z - car.halfLength * dir;
				frontSpeed = car.currentSpeed * dir;
				frontIsChangingLane = false;
			}
		}
		return nearest < float.MaxValue;
	}

	// The nearest traffic car ahead of a racer in its lane, with its rear bumper as its position.
	public bool getNextCar(CarController racer, out float frontPosZ, out float frontSpeed, out bool isTherePoliceCar)
	{
		frontPosZ = 0;
		frontSpeed = 0;
		isTherePoliceCar = false;
		float z = racer.carTransform.position.z;
		float nearest = float.MaxValue;
		foreach (AIController other in activeAI)
		{
			float distance = other.aiTransform.position.z - z;
			if (InLane(other, racer.currentLaneIndex) && distance > 0 && distance < nearest)
			{
				nearest = distance;
				frontPosZ = other.aiTransform.position.z - other.halfLength;
				frontSpeed = other.isSameDirection ? other.speed : -other.speed;
				isTherePoliceCar = other.type == AIType.POLICE;
			}
		}
		return nearest < float.MaxValue;
	}

	// True when ai may move into lane: the lane runs its way and nothing is beside it there.
	// gapBehind and gapAhead are the free road behind and ahead of it in that lane.
	public bool getAICarInArea(int lane, AIController ai, out float gapBehind, out float gapAhead)
	{
		gapBehind = gapAhead = 1000;
		if (lane < 0 || lane >= lanePositions.Length || IsSameDirection(lane) != ai.isSameDirection)
		{
			return false;
		}
		float dir = ai.isSameDirection ? 1 : -1;
		float z = ai.aiTransform.position.z;
		foreach (AIController other in activeAI)
		{
			if (other != ai && InLane(other, lane) && !Gap((other.aiTransform.position.z - z) * dir, ai.halfLength + other.halfLength, ref gapBehind, ref gapAhead))
			{
				return false;
			}
		}
		foreach (CarController car in Cars())
		{
			if (car.currentLaneIndex == lane && !Gap((car.carTransform.position.z - z) * dir, ai.halfLength + car.halfLength, ref gapBehind, ref gapAhead))
			{
				return false;
			}
		}
		return true;
	}

	private static bool Gap(float distance, float lengths, ref float gapBehind, ref float gapAhead)
	{
		float gap = Mathf.Abs(distance) - lengths;
		if (gap < 5)
		{
			return false;
		}
		if (distance > 0)
		{
			gapAhead = Mathf.Min(gapAhead, gap);
		}
		else
		{
			gapBehind = Mathf.Min(gapBehind, gap);
		}
		return true;
	}

	// The lane of the racer's way with the most free road ahead; the racer keeps its lane unless another is clearly freer.
	public int findBestLaneForSpeed(CarController racer)
	{
		int bestLane = racer.currentLaneIndex;
		float bestGap = IsSameDirection(bestLane) ? FreeRoad(racer, bestLane) : -1;
		for (int lane = 0; lane < lanePositions.Length; lane++)
		{
			float gap = IsSameDirection(lane) ? FreeRoad(racer, lane) : -1;
			if (gap > bestGap + 10)
			{
				bestLane = lane;
				bestGap = gap;
			}
		}
		return bestLane;
	}

	private float FreeRoad(CarController racer, int lane)
	{
		float free = 300;
		float z = racer.carTransform.position.z;
		foreach (AIController other in activeAI)
		{
			float otherZ = other.aiTransform.position.z;
			if (InLane(other, lane) && otherZ + other.halfLength > z - racer.halfLength)
			{
				free = Mathf.Min(free, otherZ - other.halfLength - z - racer.halfLength);
			}
		}
		return free;
	}

	private IEnumerable<CarController> Cars()
	{
		if (GameController.instance == null)
		{
			yield break;
		}
		if (GameController.carController.inGame)
		{
			yield return GameController.carController;
		}
		foreach (CarController racer in GameController.racerControllers)
		{
			if (racer.inGame)
			{
				yield return racer;
			}
		}
	}
}

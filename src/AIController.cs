/*
 * Drives one computer-controlled car along the lanes that TrafficController describes. Each active
 * frame, Update first runs SetDrivingDynamics for tires, body bob and brake lights. Outside
 * multiplayer it then lets CheckFrontCar pick a target speed, eases the real speed toward it, and
 * moves the car along Z while setting X to its lane or along an eased curve between lanes. Lane
 * choices go from CheckFrontCar through HandleLaneChange or ForceLaneChange, which draw candidates
 * from FindLaneToSwitch and check gaps with getAICarInArea, to ChangeLane, which sets the
 * switching state that Update then plays out. Setup must run before SetProperties and before
 * Update, because both use aiTransform, carController and bodyContainer. Cars that fall out of
 * range, or finish crashing, are handed back through makeReusable, and ResetAI parks them until
 * reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIController : MonoBehaviour
{
    public AIType type;
    public AudioType hornType;

    public float minSpeed;
    public float maxSpeed;
    public float accelerationRate = 0.5f;
    public float brakeRate = 1f;
    public float skidAngle;

    /// <summary>
    /// Half of the car's length and width in world units. They set the bumper-to-bumper gap to the
    /// car ahead, the near-pass windows, the collision box and the gizmo.
    /// </summary>
    public float halfLength;
    public float halfWidth;

    public Transform[] bodyObjs;
    public Transform[] tireTransforms;
    public Transform shadowTransform;

    public Renderer blinkerLeft;
    public Renderer blinkerRight;

    public GameObject sirenLights;
    public GameObject[] stopLights;
    public GameObject[] farLights;
    public GameObject[] farFlares;

    [HideInInspector]
    public int multiplayerIndex;
    [HideInInspector]
    public float multiplayerPositionMin;
    [HideInInspector]
    public float multiplayerPositionMax;
    [HideInInspector]
    public float multiplayerSinOffset;
    [HideInInspector]
    public int multiplayerOffset;
    [HideInInspector]
    public float multiplayerXOffset;
    [HideInInspector]
    public List<int> multiplayerCrashedOffsets = new List<int>();

    [System.NonSerialized]
    public Transform aiTransform;
    [System.NonSerialized]
    public bool isSameDirection = true;
    [System.NonSerialized]
    public int currentLaneIndex;
    [System.NonSerialized]
    public int targetLaneIndex;
    /// <summary>
    /// previousLaneId and nextLaneId hold the start and end lanes of the current lane change.
    /// Update samples both lane X positions at the new Z each frame, so the curve follows the road
    /// shape.
    /// </summary>
    [System.NonSerialized]
    public int nextLaneId;
    [System.NonSerialized]
    public int previousLaneId;
    [System.NonSerialized]
    public bool isColliderEnabled = true;
    /// <summary>
    /// Cleared the first frame the car enters the near-pass window behind the player, whether or
    /// not the pass was close enough. This gives each car one chance to score.
    /// </summary>
    [System.NonSerialized]
    public bool canGiveScore = true;

    [System.NonSerialized]
    public TrafficController trafficController;

    [System.NonSerialized]
    public bool isActive;

    [System.NonSerialized]
    public float yRotation;
    [System.NonSerialized]
    public float currentBlinkDuration;
    [System.NonSerialized]
    public float totalBlinkDuration;

    public int level = 1;

    [System.NonSerialized]
    public float trafficSpeed;
    /// <summary>
    /// Used as a 0 to 1 chance in WillChangeLane and as a lane-change cooldown in ChangeLane of (1
    /// - trafficMobility) * 10 seconds. For example, 0.7 gives a 3 s gap between lane changes.
    /// </summary>
    [System.NonSerialized]
    public float trafficMobility;
    [System.NonSerialized]
    public float totalDistance;
    [System.NonSerialized]
    public bool actionMode;
    [System.NonSerialized]
    public float actionDifficulty;
    [System.NonSerialized]
    public float raceDistance;

    [System.NonSerialized]
    public float topSpeed;
    [System.NonSerialized]
    public float targetSpeed;
    [System.NonSerialized]
    public float speed;

    /// <summary>
    /// Z position stored at the start of the last positioning step. CheckFrontCar uses it against
    /// the front car's position, and the near-pass check uses it as well.
    /// </summary>
    [System.NonSerialized]
    public float positionZ;

    private float accelerationSpeed;
    private float brakeSpeed;
    private float singleBlinkDuration = 0.1f;
    private float invulnerableDuration = 1f;
    private float blinkerDuration = 0.15f;
    private float laneChangeDuration = 3f;

    private Transform playerTransform;
    private CarController carController;
    private bool _canBlink = false;
    private bool _isCrashed;
    private AIController frontCar;
    /// <summary>
    /// Starts true so that the first SwitchStops(false) counts as a change and writes the off state
    /// instead of being skipped.
    /// </summary>
    private bool stopLightState = true;
    private bool lightState = true;
    private Transform bodyContainer;
    private AudioSource engineAudio;
    /// <summary>
    /// Gear 1 to 5 and engineRPM are simulated only in action mode. RPM scales acceleration and
    /// sets the engine pitch.
    /// </summary>
    private float currentGear = 1;
    private float engineRPM = 0.1f;
    private float signalsBeginTime;
    private float laneChangeMovementBeginTime;
    private float lastLaneChangeTime;
    private float stopLightTime;
    /// <summary>
    /// True when this car's Z is more than halfLength ahead of the player's Z. The police chase
    /// logic acts only then.
    /// </summary>
    private bool isPlayerFront;
    private bool isSwitchingLane;
    private int selectedLane = -1;
    private int speedingUpLane = -1;
    private bool emergencyBrake;
    private float laneChangeTryTime;
    private bool mobilityResult1;
    private bool mobilityResult2;
    private float lastMobilityCalculation;
    /// <summary>
    /// Turns speed into world units per frame in Update: speed * deltaTime * 0.4. SetProperties
    /// also uses it as the mobility threshold below which traffic top speed is capped at 200.
    /// </summary>
    private const float speedFactor = 0.4f;
    /// <summary>
    /// Counts lane changes that HandleLaneChange has started.
    /// </summary>
    private int laneChangeCount;

    private float positionX;
    private float accelerationAngle;
    private float velocityX;
    private float playerPositionZ;
    private float distanceToPlayer;
    private AnimationCurve shakingCurve;
    private float totalRoadLength;
    private CollisionData _collisionData;

    public bool isCrashed
    {
        get
        {
            return _isCrashed;
        }
        // Setting true stamps signalsBeginTime so the hazard-blinker flashing starts in phase.
        // Setting false changes only the flag.
        set
        {
            _isCrashed = value;

            if (value)
            {
                signalsBeginTime = Time.time;
                if (ApplicationController.currentGameType == GameType.Multiplayer)
                {
                    multiplayerCrashedOffsets.Add(multiplayerOffset);
                }
            }
        }
    }

    /// <summary>
    /// Must run before SetProperties and Update. It caches the player's controller, using
    /// GameController when one exists and otherwise the ScenarioController, and caches the
    /// transform, body container, engine audio and level curves. It also puts the lights into their
    /// starting state for the current weather.
    /// </summary>
    public void Setup()
    {
        if (GameController.instance != null)
        {
            carController = GameController.carController;
        }
        else
        {
            carController = ScenarioController.carController;
        }
        playerTransform = carController.transform;

        aiTransform = transform;
        // Body bob and skid rotation act on a child named "body" when there is one; otherwise on
        // the first entry of bodyObjs, which must then be assigned.
        if (aiTransform.Find("body") != null)
        {
            bodyContainer = aiTransform.Find("body");
        }
        else
        {
            bodyContainer = bodyObjs[0];
        }
        engineAudio = GetComponent<AudioSource>();
        volumeChanged(DataController.instance.sfxVolume);
        foreach (GameObject g in farLights)
        {
            g.SetActive(ApplicationController.currentWeatherType == WeatherType.Night);
        }

        // Blinkers are used only when both renderers are assigned; every later blinker access is
        // guarded by _canBlink.
        if (blinkerLeft != null && blinkerRight != null)
        {
            blinkerLeft.enabled = false;
            blinkerRight.enabled = false;

            _canBlink = true;

        }

        for (int i = 0; i < farFlares.Length; i++)
        {
            farFlares[i].SetActive(false);
        }
        if (sirenLights != null)
        {
            sirenLights.SetActive(false);
        }

        // Headlight mode for the brake-light shader: everything except Day counts as lit, which
        // picks the dimmer -0.5 idle value in SwitchStops.
        lightState = ApplicationController.currentWeatherType != WeatherType.Day;
        SwitchStops(false);
        shakingCurve = LevelController.instance.shakingCurve;
        totalRoadLength = LevelController.instance.levelLength;
    }

    /// <summary>
    /// Applies the effects volume straight to the engine source. OnEnable subscribes this method to
    /// DataController.sfxVolumeChanged, and Setup calls it once for the starting value.
    /// </summary>
    private void volumeChanged(float volume)
    {
        if (engineAudio != null)
        {
            engineAudio.volume = volume;
        }
    }

    /// <summary>
    /// Sets heading and speed profile for a new run of this car, so actionMode, actionDifficulty,
    /// trafficSpeed and trafficMobility must already be set by the caller. Oncoming cars get a
    /// mirrored shadow, and at night their flares are lit.
    /// </summary>
    public void SetProperties(bool isSameDir)
    {
        isSameDirection = isSameDir;
        if (isSameDir)
        {
            aiTransform.eulerAngles = new Vector3(0, 0, 0);
            shadowTransform.localScale = Vector3.one;
            for (int i = 0; i < farFlares.Length; i++)
            {
                farFlares[i].SetActive(false);
            }

        }
        else
        {
            aiTransform.eulerAngles = new Vector3(0, 180, 0);
            shadowTransform.localScale = new Vector3(-1, 1, 1);
            if (ApplicationController.currentWeatherType == WeatherType.Night)
            {
                for (int i = 0; i < farFlares.Length; i++)
                {
                    farFlares[i].SetActive(true);
                }
            }

        }
        if (actionMode)
        {
            // Police in action mode scale everything by difficulty + 0.5. Difficulty 0.5 gives a
            // multiplier of 1, so accel = accelerationRate * 100 and topSpeed = maxSpeed * 0.75.
            // The car starts already at top speed with sirens on.
            if (type == AIType.POLICE)
            {
                brakeSpeed = brakeRate * (actionDifficulty + 0.5f);
                accelerationSpeed = accelerationRate * (actionDifficulty + 0.5f) * 100;

                topSpeed = targetSpeed = speed = maxSpeed * (actionDifficulty * 0.5f + 0.5f);
                sirenLights.SetActive(true);
            }
            else
            {
                brakeSpeed = brakeRate;
                accelerationSpeed = accelerationRate * (actionDifficulty + 0.5f) * 100;
                // Action traffic keeps whatever speed the caller already set and accelerates from
                // there toward a top speed placed between minSpeed and maxSpeed by difficulty. For
                // example, min 100, max 200, difficulty 0.3 gives 130.
                topSpeed = minSpeed + (maxSpeed - minSpeed) * actionDifficulty;
                targetSpeed = speed;
            }
        }
        else
        {
            brakeSpeed = brakeRate;
            accelerationSpeed = accelerationRate * 100;
            // Normal traffic cruises at a random speed between minSpeed and topSpeed, both scaled
            // by trafficSpeed. For example, maxSpeed 250 and trafficSpeed 1 give topSpeed 250,
            // which becomes 200 when mobility is 0.4 or lower.
            topSpeed = maxSpeed * trafficSpeed;
            if (trafficMobility <= speedFactor)
            {
                topSpeed = Mathf.Clamp(topSpeed, 0, 200);
            }
            targetSpeed = Random.Range(minSpeed * trafficSpeed, topSpeed);
            speed = targetSpeed;
            if (type == AIType.POLICE)
            {
                sirenLights.SetActive(false);
            }
        }

        // Clears the failed-lane-change timer so a reused car doesn't inherit an earlier car's
        // impatience.
        laneChangeTryTime = 0;
    }

    /// <summary>
    /// Answers whether the car is willing to change lanes now, rerolling at most once per second so
    /// the decision doesn't flicker each frame. Index 1 succeeds roughly with chance
    /// trafficMobility. Index 2 needs mobility above a roll from 0.5 to 1, so it never succeeds at
    /// mobility 0.5 or below; at 0.75 it succeeds about half the time.
    /// </summary>
    private bool WillChangeLane(int index)
    {
        if (Time.time - lastMobilityCalculation > 1)
        {
            mobilityResult1 = trafficMobility > Random.Range(0.01f, 1.0f);
            mobilityResult2 = trafficMobility > Random.Range(0.5f, 1.0f);
            lastMobilityCalculation = Time.time;
        }

        return index == 1 ? mobilityResult1 : mobilityResult2;
    }

    /// <summary>
    /// Picks this frame's targetSpeed from the gap to the car ahead in the lane, trying lane
    /// changes before braking. At speed 150, speedFactor is 1, so the car looks 70 units ahead (105
    /// in action mode). The base following distance is 20 (10 in action mode), plus the closing
    /// speed. Behind a car at 100 that makes 20 + 50 = 70, or (10 + 50) * 0.3 = 18 in action mode.
    /// </summary>
    private void CheckFrontCar()
    {
        float distance = 0;
        float frontCarPosition;
        float frontCarSpeed;
        float speedFactor = Mathf.Clamp(speed / 150, 0.5f, 2);
        float laneCheckDistance = (speedFactor * 50 + 20) * (actionMode ? 1.5f : 1);
        float distanceToFrontCar = speedFactor * 20 * (actionMode ? 0.5f : 1);
        bool willChangeLaneFirst = WillChangeLane(1);
        bool willChangeLaneSecond = WillChangeLane(2);

        emergencyBrake = false;

        // In action mode, cars are always willing to change lanes. After 2 s of failed tries, a
        // lane change is attempted even with no car ahead.
        if (actionMode)
        {
            willChangeLaneFirst = true;
            willChangeLaneSecond = true;

            if (laneChangeTryTime < 2)
            {
                targetSpeed = topSpeed;
            }
            else
            {
                HandleLaneChange(0, 0);
            }
        }
        else
        {
            targetSpeed = topSpeed;
        }

        bool frontCarIsInLaneChange;

        // Distance is bumper to bumper: the front car's position minus this car's position minus
        // halfLength, mirrored for oncoming cars. It stays 0 when no car ahead is reported.
        if (trafficController.getNextCar(this, out frontCarPosition, out frontCarSpeed, out frontCarIsInLaneChange))
        {
            if (isSameDirection)
            {
                distance = frontCarPosition - positionZ - halfLength;
            }
            else
            {
                distance = (positionZ - halfLength) - frontCarPosition;
            }

            // A car ahead that is itself changing lanes makes this one willing to change too, so
            // the two cars don't stall behind each other.
            if (frontCarIsInLaneChange)
            {
                willChangeLaneFirst = true;
                willChangeLaneSecond = true;
            }

            if (distance < laneCheckDistance)
            {
                float changeLaneDistance = Mathf.Clamp(speed - frontCarSpeed, 1, 200);
                distanceToFrontCar += changeLaneDistance;

                if (actionMode)
                {
                    distanceToFrontCar *= 0.3f;
                }

                // Overlapping the car ahead by less than 100 units drops the car at once to half
                // the front car's speed, unless the front car is faster.
                if (distance <= 0) //Crashed
                {
                    float moveTargetSpeed = frontCarSpeed * 0.5f;
                    if (frontCarSpeed <= speed && distance > -100)
                    {
                        targetSpeed = moveTargetSpeed;
                        speed = targetSpeed;
                        emergencyBrake = true;
                    }
                }
                else if (distance < 1) //Close Crash Slow down
                {
                    float newTargetSpeed = frontCarSpeed * 0.9f;

                    // Speed is snapped to 90% of the front car's speed only when a lane change
                    // actually starts here.
                    if (frontCarSpeed <= speed && distance > -100 && HandleLaneChange(frontCarSpeed, distance))
                    {
                        targetSpeed = newTargetSpeed;
                        speed = targetSpeed;
                        emergencyBrake = true;
                    }
                }
                else if (distance < distanceToFrontCar) //Slow Down
                {
                    // Inside the following distance, overtaking keeps full speed when it starts.
                    // Otherwise the car brakes hard toward 90% of the front car's speed, but only
                    // when that is a slowdown.
                    if (willChangeLaneSecond && frontCarSpeed < topSpeed && HandleLaneChange(frontCarSpeed, distance))
                    {
                        targetSpeed = topSpeed;
                    }
                    else
                    {
                        float slowDownSpeed = frontCarSpeed * 0.9f;
                        if (slowDownSpeed <= speed)
                        {
                            targetSpeed = slowDownSpeed;
                            emergencyBrake = true;
                        }
                    }
                }
                else if (distance > distanceToFrontCar + 3)
                {
                    if (actionMode && willChangeLaneSecond && frontCarSpeed < topSpeed)
                    {
                        HandleLaneChange(frontCarSpeed, distance);
                    }
                }
                else if (willChangeLaneFirst && frontCarSpeed < topSpeed && HandleLaneChange(frontCarSpeed, distance))
                {
                    targetSpeed = topSpeed;
                }
                else if (actionMode && laneChangeTryTime >= 2) //Slow Down
                {
                    targetSpeed = speed * 0.8f;
                    speedingUpLane = currentLaneIndex;
                    MenuSoundController.instance.playFromPool(hornType);
                }
                else
                {
                    targetSpeed = frontCarSpeed;
                }
            }
        }

        // A police car ahead of the player in the player's lane drops to 60% of the player's speed
        // so the player closes in. From another lane it steers toward the player's lane at half
        // speed, or holds the player's speed within 40 units ahead and 80% of it farther out.
        if (type == AIType.POLICE && actionMode && isPlayerFront)
        {
            if (currentLaneIndex == carController.currentLaneIndex)
            {
                targetSpeed = carController.currentSpeed * 0.6f;
            }
            else
            {
                if (distanceToPlayer > 10)
                {
                    if (ForceLaneChange(carController.currentLaneIndex))
                    {
                        targetSpeed = carController.currentSpeed * 0.5f;
                    }
                    else if (positionZ < playerPositionZ + 40)
                    {
                        targetSpeed = carController.currentSpeed;
                    }
                    else
                    {
                        targetSpeed = carController.currentSpeed * 0.8f;
                    }
                }
            }
        }

        // The clamp keeps any branch within 0 to topSpeed. A car brought to a full stop tries to
        // change lanes and, if one starts, creeps off at 20.
        targetSpeed = Mathf.Clamp(targetSpeed, 0, topSpeed);
        if (targetSpeed == 0 && HandleLaneChange(frontCarSpeed, distance))
        {
            targetSpeed = 20;
        }
    }

    /// <summary>
    /// Starts a lane change toward the freest lane and returns true only when ChangeLane accepts
    /// it. The gap test compares the second value from getAICarInArea against frontCarDistance, and
    /// a lane must beat that gap to qualify. If none qualifies, laneChangeTryTime grows by the
    /// frame time and resets after 4 s. Picking the current lane counts as no change.
    /// </summary>
    private bool HandleLaneChange(float frontCarSpeed, float frontCarDistance)
    {
        if (isSwitchingLane || !isSameDirection)
        {
            return false;
        }

        int laneToSwitch = -1;
        int[] availableLanes = FindLaneToSwitch();

        float gapBehind = 0;
        float gapAhead = 0;
        float maxDistance = 0;

        // Action mode scans lanes outward from the current one, starting with the current lane
        // itself. It keeps the lane with the largest gap, and looks at a farther lane only when
        // the lane between returned true. From lane 2 or 3, lanes 1 and 0 are considered only on
        // Oneway roads.
        if (actionMode)
        {
            if (currentLaneIndex == 0)
            {
                if (trafficController.getAICarInArea(0, this, out gapBehind, out gapAhead) && gapAhead > maxDistance)
                {
                    maxDistance = gapAhead;
                    if (maxDistance > frontCarDistance)
                    {
                        laneToSwitch = 0;
                    }
                }
                if (trafficController.getAICarInArea(1, this, out gapBehind, out gapAhead))
                {
                    if (gapAhead > maxDistance)
                    {
                        maxDistance = gapAhead;
                        if (maxDistance > frontCarDistance)
                        {
                            laneToSwitch = 1;
                        }
                    }
                    if (trafficController.getAICarInArea(2, this, out gapBehind, out gapAhead))
                    {
                        if (gapAhead > maxDistance)
                        {
                            maxDistance = gapAhead;
                            if (maxDistance > frontCarDistance)
                            {
                                laneToSwitch = 2;
                            }
                        }
                        if (trafficController.getAICarInArea(3, this, out gapBehind, out gapAhead) && gapAhead > maxDistance)
                        {
                            maxDistance = gapAhead;
                            if (maxDistance > frontCarDistance)
                            {
                                laneToSwitch = 3;
                            }
                        }
                    }
                }
            }
            else if (currentLaneIndex == 1)
            {
                if (trafficController.getAICarInArea(1, this, out gapBehind, out gapAhead) && gapAhead > maxDistance)
                {
                    maxDistance = gapAhead;
                    if (maxDistance > frontCarDistance)
                    {
                        laneToSwitch = 1;
                    }
                }
                if (trafficController.getAICarInArea(2, this, out gapBehind, out gapAhead))
                {
                    if (gapAhead > maxDistance)
                    {
                        maxDistance = gapAhead;
                        if (maxDistance > frontCarDistance)
                        {
                            laneToSwitch = 2;
                        }
                    }
                    if (trafficController.getAICarInArea(3, this, out gapBehind, out gapAhead) && gapAhead > maxDistance)
                    {
                        maxDistance = gapAhead;
                        if (maxDistance > frontCarDistance)
                        {
                            laneToSwitch = 3;
                        }
                    }
                }
                if (trafficController.getAICarInArea(0, this, out gapBehind, out gapAhead) && gapAhead > maxDistance)
                {
                    maxDistance = gapAhead;
                    if (maxDistance > frontCarDistance)
                    {
                        laneToSwitch = 0;
                    }
                }
            }
            else if (currentLaneIndex == 2)
            {
                if (trafficController.getAICarInArea(2, this, out gapBehind, out gapAhead) && gapAhead > maxDistance)
                {
                    maxDistance = gapAhead;
                    if (maxDistance > frontCarDistance)
                    {
                        laneToSwitch = 2;
                    }
                }

                if (ApplicationController.currentLaneType == LaneType.Oneway)
                {
                    if (trafficController.getAICarInArea(1, this, out gapBehind, out gapAhead))
                    {
                        if (gapAhead > maxDistance)
                        {
                            maxDistance = gapAhead;
                            if (maxDistance > frontCarDistance)
                            {
                                laneToSwitch = 1;
                            }
                        }
                        if (trafficController.getAICarInArea(0, this, out gapBehind, out gapAhead) && gapAhead > maxDistance)
                        {
                            maxDistance = gapAhead;
                            if (maxDistance > frontCarDistance)
                            {
                                laneToSwitch = 0;
                            }
                        }
                    }
                }

                if (trafficController.getAICarInArea(3, this, out gapBehind, out gapAhead) && gapAhead > maxDistance)
                {
                    maxDistance = gapAhead;
                    if (maxDistance > frontCarDistance)
                    {
                        laneToSwitch = 3;
                    }
                }
            }
            else if (currentLaneIndex == 3)
            {
                if (trafficController.getAICarInArea(3, this, out gapBehind, out gapAhead) && gapAhead > maxDistance)
                {
                    maxDistance = gapAhead;
                    if (maxDistance > frontCarDistance)
                    {
                        laneToSwitch = 3;
                    }
                }

                if (trafficController.getAICarInArea(2, this, out gapBehind, out gapAhead))
                {
                    if (gapAhead > maxDistance)
                    {
                        maxDistance = gapAhead;
                        if (maxDistance > frontCarDistance)
                        {
                            laneToSwitch = 2;
                        }
                    }

                    if (ApplicationController.currentLaneType == LaneType.Oneway)
                    {
                        if (trafficController.getAICarInArea(1, this, out gapBehind, out gapAhead))
                        {
                            if (gapAhead > maxDistance)
                            {
                                maxDistance = gapAhead;
                                if (maxDistance > frontCarDistance)
                                {
                                    laneToSwitch = 1;
                                }
                            }
                            if (trafficController.getAICarInArea(0, this, out gapBehind, out gapAhead) && gapAhead > maxDistance)
                            {
                                maxDistance = gapAhead;
                                if (maxDistance > frontCarDistance)
                                {
                                    laneToSwitch = 0;
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Traffic looks only at the direct neighbours from FindLaneToSwitch and takes the last
            // one whose gap beats the front car's distance. From lane 1 that means lane 2 wins
            // over lane 0 when both are free.
            for (int i = 0; i < availableLanes.Length; i++)
            {
                if (availableLanes[i] != currentLaneIndex && trafficController.getAICarInArea(availableLanes[i], this, out gapBehind, out gapAhead) && gapAhead > frontCarDistance)
                {
                    laneToSwitch = availableLanes[i];
                }
            }
        }

        if (currentLaneIndex != laneToSwitch)
        {
            if (laneToSwitch > -1)
            {
                laneChangeTryTime = 0;
                ++laneChangeCount;
                selectedLane = laneToSwitch;
                return ChangeLane(laneToSwitch);
            }
            else
            {
                laneChangeTryTime += Time.deltaTime;
                if (laneChangeTryTime > 4)
                {
                    laneChangeTryTime = 0;
                }
                return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Changes lane without any gap comparison. With no target it takes the first neighbour that
    /// getAICarInArea reports true for. With a target it takes that lane when it is a direct
    /// neighbour, and otherwise steps one lane toward it. For example, from lane 0 toward lane 3
    /// the candidates are {1}, so lane 1 is tried.
    /// </summary>
    private bool ForceLaneChange(int newLaneIndex = -1)
    {
        if (isSwitchingLane || !isSameDirection)
        {
            return false;
        }

        int[] availableLanes = FindLaneToSwitch();
        float gapBehind = 0;
        float gapAhead = 0;

        for (int i = 0; i < availableLanes.Length; i++)
        {
            if (newLaneIndex == -1)
            {
                if (availableLanes[i] != currentLaneIndex && trafficController.getAICarInArea(availableLanes[i], this, out gapBehind, out gapAhead))
                {
                    return ChangeLane(availableLanes[i]);
                }
            }
            else
            {
                if (availableLanes[i] == newLaneIndex && trafficController.getAICarInArea(newLaneIndex, this, out gapBehind, out gapAhead))
                {
                    return ChangeLane(newLaneIndex);
                }
            }
        }

        if (newLaneIndex > -1)
        {
            int neighbourLaneIndex = newLaneIndex > currentLaneIndex ? currentLaneIndex + 1 : currentLaneIndex - 1;
            if (trafficController.getAICarInArea(neighbourLaneIndex, this, out gapBehind, out gapAhead))
            {
                return ChangeLane(neighbourLaneIndex);
            }
        }

        return false;
    }

    /// <summary>
    /// Starts the lateral move unless traffic's mobility cooldown is still running; action mode
    /// ignores the cooldown. The duration is per lane crossed in action mode: speed 200 with
    /// trafficSpeed 1 gives 2 s per lane. For traffic it gets shorter with speed: speed 300 gives 3
    /// - 1 = 2 s, and speeds above 450 hit the 1.5 s floor.
    /// </summary>
    private bool ChangeLane(int newLaneIndex)
    {
        if (actionMode || Time.time - lastLaneChangeTime > (1 - trafficMobility) * 10)
        {
            isSwitchingLane = true;
            lastLaneChangeTime = Time.time;
            laneChangeMovementBeginTime = Time.time;

            targetLaneIndex = newLaneIndex;
            previousLaneId = currentLaneIndex;
            nextLaneId = newLaneIndex;

            if (actionMode)
            {
                laneChangeDuration = Mathf.Clamp(speed / trafficSpeed / 100, 1.5f, 3) * Mathf.Abs(currentLaneIndex - targetLaneIndex);
            }
            else
            {
                laneChangeDuration = Mathf.Clamp(3 - speed / trafficSpeed / 300, 1.5f, 3);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs in a fixed order: body dynamics, then speed decision, range check, crash handling,
    /// driving, lane tracking and near-pass scoring. A car recycled by makeReusable returns at once
    /// so it doesn't move after being handed back.
    /// </summary>
    void Update()
    {
        if (isActive)
        {
            SetDrivingDynamics();
            if (ApplicationController.currentGameType != GameType.Multiplayer)
            {
                if (actionMode)
                {
                    if (GameController.gameStatus != GameStatus.STARTING && !isCrashed)
                    {
                        CheckFrontCar();

                        // In racing, an AI more than 200 units ahead of the player halves its
                        // target so the player can catch up.
                        if (ApplicationController.currentGameType == GameType.Racing)
                        {
                            if (aiTransform.position.z > playerTransform.position.z + 200)
                            {
                                targetSpeed = topSpeed * 0.5f;
                            }
                        }

                        if (type == AIType.POLICE)
                        {
                            if (aiTransform.position.z < playerTransform.position.z - 150)
                            {
                                trafficController.makeReusable(this);
                                return;
                            }
                        }
                    }
                }
                else
                {
                    CheckFrontCar();

                    // Traffic is recycled once it is 110 units behind or 320 units ahead of the
                    // player.
                    if (aiTransform.position.z < playerTransform.position.z - 110 ||
                        aiTransform.position.z > playerTransform.position.z + 320)
                    {
                        trafficController.makeReusable(this);
                        return;
                    }
                }
            }


            if (isCrashed)
            {
                // A crashed traffic car slows by 20 per second. Once it is below 5, off the road
                // (|x| > 6) or in multiplayer, it stops moving entirely because of the return and
                // is recycled after 1 s outside multiplayer. Until then it keeps driving with
                // hazards flashing on a 0.3 s cycle.
                if (!actionMode)
                {
                    if (speed > 0)
                    {
                        speed = Mathf.Max(0, speed - Time.deltaTime * 20);
                    }
                    if (ApplicationController.currentGameType == GameType.Multiplayer || speed < 5 || (aiTransform.position.x > 6 || aiTransform.position.x < -6))
                    {
                        if (currentBlinkDuration > singleBlinkDuration)
                        {
                            currentBlinkDuration = 0;
                        }

                        currentBlinkDuration += Time.deltaTime;
                        totalBlinkDuration += Time.deltaTime;

                        if (totalBlinkDuration >= invulnerableDuration && ApplicationController.currentGameType != GameType.Multiplayer)
                        {
                            trafficController.makeReusable(this);
                        }
                        return;
                    }
                    else if (_canBlink)
                    {
                        float total = Time.time - signalsBeginTime;
                        if ((total) % (blinkerDuration * 2) < blinkerDuration)
                        {
                            blinkerLeft.enabled = true;
                            blinkerRight.enabled = true;
                        }
                        else
                        {
                            blinkerLeft.enabled = false;
                            blinkerRight.enabled = false;
                        }
                    }
                }
                else
                {
                    CrashSimulation();
                    if (!isActive)
                    {
                        return;
                    }
                }
            }

            positionZ = aiTransform.position.z;
            playerPositionZ = playerTransform.position.z;
            // distanceToPlayer measures this car's front bumper relative to the player's Z. It is
            // positive while the bumper is ahead and is used by the police chase and near-pass
            // checks.
            distanceToPlayer = positionZ - playerPositionZ + halfLength;
            isPlayerFront = positionZ > playerPositionZ + halfLength;

            if (ApplicationController.currentGameType != GameType.Multiplayer)
            {
                if (actionMode)
                {
                    // Simple gearbox: RPM climbs at deltaTime / gear and shifts up at 1, then
                    // drops to gear / 10. For example, from gear 1 at RPM 1 it goes to gear 2 at
                    // RPM 0.2, and each higher gear fills more slowly. Slowing reverses this down
                    // to gear 1.
                    if (targetSpeed > speed)
                    {
                        if (engineRPM < 1)
                        {
                            engineRPM += Time.deltaTime * (1 / currentGear);
                        }
                        if (engineRPM >= 1 && currentGear < 5)
                        {
                            currentGear += 1;
                            engineRPM = currentGear / 10;
                        }
                    }
                    else if (targetSpeed < speed)
                    {
                        if (engineRPM > currentGear / 10)
                        {
                            engineRPM -= Time.deltaTime * (1 / currentGear);
                        }
                        if (engineRPM <= currentGear / 10 && currentGear > 1)
                        {
                            currentGear -= 1;
                            engineRPM = currentGear / 10;
                        }
                    }

                    // Nose-up pitch of RPM * 3 degrees, applied only while the car is still more
                    // than 2 below target.
                    if (targetSpeed > speed + 2)
                    {
                        accelerationAngle = engineRPM * 3;
                    }
                    else
                    {
                        accelerationAngle = 0;
                    }

                    if (targetSpeed > speed)
                    {
                        // Acceleration is scaled by RPM, so it dips right after each upshift.
                        // Braking is brakeSpeed * 100 per second, doubled under emergencyBrake.
                        speed = Mathf.MoveTowards(speed, targetSpeed, Time.deltaTime * accelerationSpeed * engineRPM);
                    }
                    else
                    {
                        speed = Mathf.MoveTowards(speed, targetSpeed, Time.deltaTime * brakeSpeed * (emergencyBrake ? 200 : 100));
                    }

                    if (engineAudio != null)
                    {
                        engineAudio.pitch = 0.6f + engineRPM;
                    }
                }
                else
                {
                    if (targetSpeed > speed)
                    {
                        speed = Mathf.MoveTowards(speed, targetSpeed, Time.deltaTime * accelerationSpeed);
                    }
                    else
                    {
                        speed = Mathf.MoveTowards(speed, targetSpeed, Time.deltaTime * brakeSpeed * (emergencyBrake ? 200 : 100));
                    }
                }


                Vector3 newPosition = aiTransform.position;

                // Oncoming cars move toward negative Z. Height comes from the road profile at the
                // new Z.
                float newTranslation = (speed * Time.deltaTime) * speedFactor;
                if (!isSameDirection) newTranslation = -newTranslation;
                newPosition.z += newTranslation;
                newPosition.y = TrafficController.instance.getPosY(newPosition.z);

                float rotationZ = 0;
                if (isSwitchingLane)
                {
                    float currentLaneMovementTime = Time.time - laneChangeMovementBeginTime;
                    float nextLaneXPos = TrafficController.instance.getPosXForLane(nextLaneId, newPosition.z);
                    float previousLaneXPos = TrafficController.instance.getPosXForLane(previousLaneId, newPosition.z);
                    // X follows an ease-in-out curve from the old lane's X to the new lane's X
                    // over laneChangeDuration. The switch ends when X comes within 0.01 of the
                    // target lane, which also turns the blinkers off.
                    newPosition.x = EaseInOutQuad(currentLaneMovementTime, previousLaneXPos, nextLaneXPos - previousLaneXPos, laneChangeDuration);

                    if (DataController.instance.qualityLevel > 1 && actionMode)
                    {
                        if (previousLaneId > nextLaneId)
                        {
                            // Body roll runs from +1 to -1 (or the reverse) across the change and
                            // is divided by the duration. It is later multiplied by skidAngle, and
                            // only on quality above 1 in action mode.
                            rotationZ = EaseInOutQuad(currentLaneMovementTime, 1, -2, laneChangeDuration);
                        }
                        else
                        {
                            rotationZ = EaseInOutQuad(currentLaneMovementTime, -1, 2, laneChangeDuration);
                        }
                        rotationZ /= laneChangeDuration;
                    }

                    float total = Time.time - laneChangeMovementBeginTime;
                    if (_canBlink)
                    {
                        // Moving to a lower lane index flashes the left blinker, and a higher
                        // index the right, each 0.15 s on and 0.15 s off.
                        if (nextLaneId < previousLaneId)
                        {
                            if ((total) % (blinkerDuration * 2) < blinkerDuration)
                            {
                                if (!blinkerLeft.enabled)
                                {
                                    blinkerLeft.enabled = true;
                                }
                            }
                            else
                            {
                                if (blinkerLeft.enabled)
                                {
                                    blinkerLeft.enabled = false;
                                }
                            }
                        }
                        else
                        {
                            if ((total) % (blinkerDuration * 2) < blinkerDuration)
                            {
                                if (!blinkerRight.enabled)
                                {
                                    blinkerRight.enabled = true;
                                }
                            }
                            else
                            {
                                if (blinkerRight.enabled)
                                {
                                    blinkerRight.enabled = false;
                                }
                            }
                        }
                    }

                    if (Mathf.Abs(newPosition.x - nextLaneXPos) < 0.01f)
                    {
                        isSwitchingLane = false;
                        if (_canBlink)
                        {
                            blinkerRight.enabled = false;
                            blinkerLeft.enabled = false;
                        }
                    }
                }
                else
                {
                    newPosition.x = TrafficController.instance.getPosXForLane(currentLaneIndex, newPosition.z);
                }

                // The car turns to face its actual movement, so it angles into lane changes, and
                // oncoming cars, moving toward negative Z, face backward. The small check skips
                // frames with no movement, when the direction would be zero.
                Vector3 dir = (newPosition - aiTransform.position).normalized;
                if (dir != Vector3.zero)
                {
                    Quaternion q = Quaternion.LookRotation(dir);
                    aiTransform.rotation = Quaternion.Slerp(aiTransform.rotation, q, Time.deltaTime * 10);
                    if (DataController.instance.qualityLevel > 1 && actionMode)
                    {
                        bodyContainer.localRotation = Quaternion.Lerp(bodyContainer.localRotation, Quaternion.Euler(-accelerationAngle, bodyContainer.localEulerAngles.y, rotationZ * skidAngle), Time.deltaTime * 5);
                    }
                }

                aiTransform.position = newPosition;

                // The lane index becomes the first lane whose centre is within 1.875 units of the
                // car. Between lanes no match is found and the previous index is kept.
                for (int i = 0; i < TrafficController.lanePositions.Length; i++)
                {
                    if (aiTransform.position.x > TrafficController.instance.getPosXForLane(i, aiTransform.position.z) - 1.875f &&
                     aiTransform.position.x < TrafficController.instance.getPosXForLane(i, aiTransform.position.z) + 1.875f)
                    {
                        currentLaneIndex = i;
                        break;
                    }
                }
            }

            // Near pass: the player goes at least 100 and is driving normally. This car's front
            // bumper sits between 0.3 and 3 units behind the player's Z; with halfLength 2, that
            // means this car's Z is 2.3 to 5 behind. It is awarded if the centres are within both
            // half-widths plus 0.8 sideways, signed +1 when this car is on the right.
            if (carController.currentSpeed >= 100 && carController.carStatus == CarStatus.NORMAL && canGiveScore && positionZ > 0 && distanceToPlayer > -3 && distanceToPlayer < -0.3f)
            {
                float posXDifference = Mathf.Abs(aiTransform.position.x - playerTransform.position.x);
                canGiveScore = false;
                if (posXDifference < halfWidth + carController.halfWidth + 0.8f)
                {
                    if (aiTransform.position.x > playerTransform.position.x)
                    {
                        GameController.playerMadeNearPass(1);
                    }
                    else
                    {
                        GameController.playerMadeNearPass(-1);
                    }
                    MenuSoundController.instance.playFromPool(AudioType.NEAR_PASS);
                }
            }
        }
    }

    /// <summary>
    /// Visual motion that runs every active frame, even when crashed. At quality above 1, tires
    /// spin by speed * deltaTime * 50 degrees while the first tire is visible. The body of
    /// same-direction cars bobs along the level's shaking curve, sampled by Z as a fraction of
    /// level length, and police bob at 70%.
    /// </summary>
    private void SetDrivingDynamics()
    {
        if (DataController.instance.qualityLevel > 1)
        {
            if (tireTransforms[0].GetComponent<Renderer>().isVisible)
            {
                for (int i = 0; i < tireTransforms.Length; i++)
                {
                    float tireRotationX = (speed * Time.deltaTime) * 50;
                    tireTransforms[i].Rotate(tireRotationX, 0, 0);
                }
            }

            if (isSameDirection)
            {
                float posY = shakingCurve.Evaluate(aiTransform.position.z / totalRoadLength);
                if (type == AIType.POLICE) posY *= 0.7f;
                bodyContainer.localPosition = new Vector3(bodyContainer.localPosition.x, posY, bodyContainer.localPosition.z);
            }
        }

        if (isSameDirection)
        {
            if (ApplicationController.currentGameType != GameType.Multiplayer)
            {
                // Brake lights come on when the target is more than 3 below the current speed.
                // SwitchStops keeps them on for at least a second.
                if (targetSpeed < speed - 3)
                {
                    SwitchStops(true);
                }
                else
                {
                    SwitchStops(false);
                }
            }
        }
    }

    /// <summary>
    /// Action-mode crash motion: it reduces targetSpeed by 20 per second while the car spins at
    /// yRotation * 5 degrees per second and drifts sideways by yRotation units per second. It then
    /// uses the same hazard and recycle timing as traffic crashes, but with a speed threshold of
    /// 25.
    /// </summary>
    private void CrashSimulation()
    {
        if (!actionMode)
        {
            return;
        }

        if (speed > 0)
        {
            targetSpeed = Mathf.Max(0, targetSpeed - Time.deltaTime * 20);
            if (isSameDirection)
            {
                aiTransform.Rotate(new Vector3(0, yRotation * 5 * Time.deltaTime, 0));
                aiTransform.position += new Vector3(yRotation * Time.deltaTime, 0, 0);
            }
        }
        if (ApplicationController.currentGameType == GameType.Multiplayer || speed < 25 || (aiTransform.position.x > 6 || aiTransform.position.x < -6))
        {
            if (currentBlinkDuration > singleBlinkDuration)
            {
                currentBlinkDuration = 0;
            }

            currentBlinkDuration += Time.deltaTime;
            totalBlinkDuration += Time.deltaTime;

            if (totalBlinkDuration >= invulnerableDuration && ApplicationController.currentGameType != GameType.Multiplayer)
            {
                trafficController.makeReusable(this);
            }
            return;
        }
        else if (_canBlink)
        {
            float total = Time.time - signalsBeginTime;
            if ((total) % (blinkerDuration * 2) < blinkerDuration)
            {
                blinkerLeft.enabled = true;
                blinkerRight.enabled = true;
            }
            else
            {
                blinkerLeft.enabled = false;
                blinkerRight.enabled = false;
            }
        }
    }

    /// <summary>
    /// Turning on always applies, while turning off waits until one second after the last switch
    /// on, so short brake taps don't flicker. The first light is a shader value of 1 when braking,
    /// and -0.5 or -1 at rest depending on lightState; the rest are toggled active.
    /// Renderer.material gives each car its own material instance.
    /// </summary>
    public void SwitchStops(bool isOn)
    {
        if (!stopLightState || Time.time > stopLightTime + 1)
        {
            if (stopLightState != isOn)
            {
                stopLightState = isOn;
                for (int i = 0; i < stopLights.Length; i++)
                {
                    if (i == 0)
                    {
                        stopLights[i].GetComponent<Renderer>().material.SetFloat("_StopLight", isOn ? 1 : (lightState ? -0.5f : -1));
                    }
                    else
                    {
                        stopLights[i].SetActive(isOn);
                    }
                }

                if (isOn)
                {
                    stopLightTime = Time.time;
                }
            }
        }
    }

    public void SwitchSignals(bool isOn)
    {
        if (_canBlink)
        {
            blinkerLeft.enabled = isOn;
            blinkerRight.enabled = isOn;
        }
    }

    /// <summary>
    /// Shifts the car back along Z by moveSize without changing speed or lane.
    /// </summary>
    public void MoveToPosition(float moveSize)
    {

        aiTransform.position = new Vector3(aiTransform.position.x, aiTransform.position.y, aiTransform.position.z - moveSize);

    }

    /// <summary>
    /// Parks the car far behind the road at Z -2000 and clears driving, gear and light state.
    /// Because isActive is false, Update does nothing until the car is set up again.
    /// </summary>
    public void ResetAI()
    {
        totalDistance = 0;
        aiTransform.position = new Vector3(0, 0, -2000);
        speed = 0;
        currentGear = 1;
        engineRPM = 0.1f;
        SwitchStops(false);
        SwitchSignals(false);
        isActive = false;
        actionMode = false;
        isSwitchingLane = false;
    }

    /// <summary>
    /// Subscription and unsubscription are paired so a disabled car gets no volume callbacks.
    /// </summary>
    void OnEnable()
    {
        DataController.sfxVolumeChanged += volumeChanged;
    }

    void OnDisable()
    {
        DataController.sfxVolumeChanged -= volumeChanged;
    }

    /// <summary>
    /// Returns kilometres: totalDistance plus current Z, divided by 1000. For example, 1500 + 500
    /// gives 2.
    /// </summary>
    public float getDistance()
    {
        return (totalDistance + aiTransform.position.z) / 1000;
    }

    private bool isCollidingFrontCar(AIController otherCar)
    {
        // Checks only whether this car's front bumper has reached the other car's rear bumper
        // along Z; lane and X are not compared.
        if (aiTransform.position.z + halfLength >= otherCar.transform.position.z - otherCar.halfLength)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the lanes directly beside the current one: edge lanes 0 and 3 get their single
    /// neighbour, and lane 2 on Twoway roads is offered only lane 3.
    /// </summary>
    private int[] FindLaneToSwitch()
    {
        if (currentLaneIndex == 0)
        {
            return new int[] { 1 };
        }
        else if (currentLaneIndex == 3)
        {
            return new int[] { 2 };
        }
        else
        {
            if (currentLaneIndex == 2 && ApplicationController.currentLaneType == LaneType.Twoway)
            {
                return new int[] { 3 };
            }

            return new int[] { currentLaneIndex - 1, currentLaneIndex + 1 };
        }
    }

    /// <summary>
    /// Reuses one CollisionData, refreshed on every read with the centre raised 0.5, the half-size
    /// and the current yaw in radians, so callers shouldn't keep it expecting old values.
    /// </summary>
    public CollisionData collisionData
    {
        get
        {
            if (_collisionData != null)
            {
                _collisionData.SetData(aiTransform.position + Vector3.up * 0.5f, halfWidth, halfLength, Mathf.Deg2Rad * aiTransform.eulerAngles.y);
            }
            else
            {
                _collisionData = new CollisionData(aiTransform.position + Vector3.up * 0.5f, halfWidth, halfLength, Mathf.Deg2Rad * aiTransform.eulerAngles.y);
            }
            return _collisionData;
        }
    }

    /// <summary>
    /// Quadratic ease-in-out over duration. With duration 2, start 0 and change 4: time 0.5 gives
    /// 0.5, time 1 gives 2 and time 2 gives 4, and past the duration the value curves back from the
    /// end.
    /// </summary>
    private float EaseInOutQuad(float time, float startValue, float changeInValue, float duration)
    {
        time = time / (duration / 2);
        if (time < 1)
        {
            return changeInValue / 2 * time * time + startValue;
        }
        time--;
        return -changeInValue / 2 * (time * (time - 2) - 1) + startValue;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        // The 1.5-high box is raised 0.75 so it sits on the ground and shows the
        // halfWidth/halfLength footprint used for collisions.
        Gizmos.DrawWireCube(transform.position + new Vector3(0, .75f, 0), new Vector3(halfWidth * 2, 1.5f, halfLength * 2));
    }
}

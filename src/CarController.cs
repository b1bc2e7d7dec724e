/*
 * Simulates one car on a lane-based road as a Unity component, in one of the roles the static
 * factories assign: a player, an AI racer or a replayed multiplayer opponent. Each factory loads
 * the car prefab, sets its data, paint and tires, and then calls PrepareForGame, which detaches
 * the axles and builds the gear table, sound and effects. Update sends player cars to
 * UpdatePlayer, racers to UpdateRacer and any other type to UpdateOpponent. The player and racer
 * paths integrate speed from gas, brake and nitro, move the front axle, drag the rear axle behind
 * it at a fixed wheelbase and place the body midway between them, then run road, traffic and car
 * collision checks. When the player passes the level's end, all positions shift back by the level
 * length and totalDistance keeps the cumulative run.
 */
using UnityEngine;
using System.Collections;
using MeltaRa.Effects.Trails;
using RootMotion.FinalIK;

/// <summary>
/// The car controller.
/// </summary>
public class CarController : MonoBehaviour
{
    public string model;
    public Transform carTransform;
    public Transform bodyTransform;
    public Transform steeringTransform;
    public Transform interiorContainer;
    public Transform exteriorContainer;
    public Transform shadowTransform;
    public GameObject headlight;
    public GameObject stoplight;
    public GameObject glows;
    public GameObject mirrors;
    public Transform camPivot;
    public Transform headPivot;
    public Transform frontAxle;
    public Transform rearAxle;
    public Transform[] wheelContainers;
    public Transform[] muzzleContainers;
    public Shader bodyGlossShader;
    public Shader bodyChromeShader;
    public Shader bodyMetallicShader;
    public Shader bodyWithDecalShader;
    /// <summary>
    /// Scales how far the body pitches with acceleration and rolls with steering changes, in both
    /// UpdatePlayer and UpdateRacer.
    /// </summary>
    public float wobbleFactor;
    /// <summary>
    /// Highest gear that upshifting reaches. accelerationAtGears is indexed by currentGear and only
    /// has entries up to gear 8.
    /// </summary>
    public int maxEngineGear;
    public int engineSoundId;
    /// <summary>
    /// x is the full body width and y the full length; SetCarProperties halves them into halfWidth
    /// and halfLength, which the collision boxes, road limits and stopping distances use.
    /// </summary>
    public Vector2 bodySize;

    private ParticleSystem[] muzzleParticleSystems;
    private ExhaustController[] exhaustControllers;
    /// <summary>
    /// SetTires overwrites this with the world height of each tire it places, so the value left is
    /// that of the last wheel container.
    /// </summary>
    private float originalTireHeight = 0.287f;

    [System.NonSerialized]
    public string uniqueId;
    [System.NonSerialized]
    public float halfWidth;
    [System.NonSerialized]
    public float halfLength;
    [System.NonSerialized]
    public CarType carType = CarType.OPPONENT;
    [System.NonSerialized]
    public CarStatus carStatus = CarStatus.NORMAL;
    [System.NonSerialized]
    public float currentSpeed;
    [System.NonSerialized]
    public float acceleration;
    [System.NonSerialized]
    public float currentRPM;
    [System.NonSerialized]
    public float totalDistance;
    [System.NonSerialized]
    public float totalGasDuration;
    [System.NonSerialized]
    public float totalGasPressedDuration;
    [System.NonSerialized]
    public float totalNitroPressedDuration;
    [System.NonSerialized]
    public float maxGasDuration;
    /// <summary>
    /// Multiplies the sideways part of the front axle's movement. The collider-stay handlers set it
    /// to 0 to stop steering into a scraped vehicle and back to 1 when steering away or on exit.
    /// </summary>
    [System.NonSerialized]
    public float currentStrafeSpeed;
    [System.NonSerialized]
    public float steeringAngle;
    /// <summary>
    /// For player and racer cars this is refreshed in SetDrivingDynamics to the first lane whose
    /// center lies within 1.875 units of the front axle; between lanes it keeps its last value.
    /// </summary>
    [System.NonSerialized]
    public int currentLaneIndex;
    [System.NonSerialized]
    public int currentGear = 1;
    [System.NonSerialized]
    public int startLaneIndex = 2;
    [System.NonSerialized]
    public bool inGame;
    [System.NonSerialized]
    public bool isChangingGear;
    /// <summary>
    /// ROADSIDE while pressed against a road edge and AISIDE while scraping the side of another
    /// vehicle. ROADSIDE doubles braking and drags speed back toward baseSpeed; any non-NONE value
    /// makes coasting slow the car by scratchingRate instead of 10 per second.
    /// </summary>
    [System.NonSerialized]
    public ScratchingType scratchingType;
    /// <summary>
    /// Set to the current speed at a road edge, or to the speed difference while scraping another
    /// vehicle. It drives the spark count, the scratch volume and the coasting slowdown.
    /// </summary>
    [System.NonSerialized]
    public float scratchingRate;
    [System.NonSerialized]
    public bool isSkidding;
    /// <summary>
    /// Contact type of the ongoing traffic collision, or NONE. While it is not NONE, further
    /// intersections count as stay rather than enter, so enter effects fire once per contact.
    /// </summary>
    [System.NonSerialized]
    public CollisionType lastAiCollision;
    /// <summary>
    /// Same enter/stay/exit bookkeeping as lastAiCollision, kept apart for collisions with other
    /// race cars.
    /// </summary>
    [System.NonSerialized]
    public CollisionType lastCarCollision;

    /// <summary>
    /// Set only by InstantiateRacer. CheckFrontCar uses it to choose the cruising speed and whether
    /// to fire nitro.
    /// </summary>
    private float raceDifficulty;

    private MeltaRa.Effects.Trails.Trail skidRightTrail;
    private Transform tireRightTransform;
    private Transform skidRightTrailTransform;
    private MeltaRa.Effects.Trails.Trail skidLeftTrail;
    private Transform tireLeftTransform;
    private Transform skidLeftTrailTransform;
    /// <summary>
    /// Hysteresis flag for skid trails and brake sound; HandleSkid turns it on under stricter speed
    /// limits than it needs to stay on.
    /// </summary>
    private bool skidBrakeEnabled;

    private MeshRenderer[] renderers;
    private Transform[] wheels;
    private Transform[] wheelRims;
    private Transform[] wheelBlurs;

    private float singleBlinkDuration = 0.1f;
    /// <summary>
    /// BLINKING lasts until totalBlinkDuration reaches this many seconds, counted in
    /// SetDrivingDynamics.
    /// </summary>
    private float invulnerableDuration = 1f;
    private float currentBlinkDuration;
    private float totalBlinkDuration;

    private MenuSoundController soundController;
    private EngineSoundController engineSoundController;
    private RiderController riderController;
    private TrafficController trafficController;

    private GameObject sparkParticleGO;
    private ParticleSystem sparkParticle;

    /// <summary>
    /// Largest distance the front axle may sit from the road center line; the half width is
    /// subtracted so the body edge, not its center, meets the road side.
    /// </summary>
    private float availableRoadWidth;
    /// <summary>
    /// Fixed wheelbase measured once from the prefab; every frame the rear axle is placed exactly
    /// this far behind the front axle.
    /// </summary>
    private float axleDistance;
    /// <summary>
    /// Distance from the front axle to the front end of the body, used to hold the axle behind a
    /// vehicle ahead after a front hit.
    /// </summary>
    private float axleFrontDistance;
    /// <summary>
    /// Speed a car gets on reset and on player realign; roadside drag only applies above it.
    /// </summary>
    private float baseSpeed = 20f;
    /// <summary>
    /// Converts currentSpeed into world units per second of forward movement; at speed 100 the
    /// front axle advances 43 units per second.
    /// </summary>
    private const float speedFactor = 0.43f;

    /// <summary>
    /// Half of the drivable road width on each side of the center returned by the traffic
    /// controller.
    /// </summary>
    private const float roadWidth = 8.1f;

    [System.NonSerialized]
    public float nitroTimeLeft;
    [System.NonSerialized]
    public float nitroTotalTime;
    /// <summary>
    /// Factor on gear acceleration: it eases toward 3 while nitro is active and toward 1 without
    /// nitro, and it equals nitroCharge during the delay before nitro activates.
    /// </summary>
    private float nitroMultiplier;
    /// <summary>
    /// Reset to 1 on activation and end. During the activation delay it drains at up to 10 per
    /// second, so it can turn negative and briefly slow the car before the boost.
    /// </summary>
    private float nitroCharge;

    [System.NonSerialized]
    public bool isGasPressed;
    [System.NonSerialized]
    public bool isBrakePressed;
    [System.NonSerialized]
    public bool isNitroDown;
    [System.NonSerialized]
    public bool isNitroActive;
    /// <summary>
    /// Speed at which each gear ends, built in PrepareForGame; gear g spans speedAtGears[g - 1] to
    /// speedAtGears[g].
    /// </summary>
    private float[] speedAtGears;
    /// <summary>
    /// Indexed by currentGear, so entry 0 is not reached while the gear stays at least 1. Lower
    /// gears pull harder; for example, gear 1 adds twice upgradedAcceleration per second before
    /// nitro.
    /// </summary>
    private float[] accelerationAtGears = new float[] { 0, 2f, 1.2f, 0.7f, 0.54f, 0.3f, 0.24f, 0.2f, 0.16f };

    /// <summary>
    /// zRotationAngle eases toward targetZRotationAngle to give the body its roll; oldSteeringAngle
    /// holds last frame's steering, so the roll target comes from the change per frame.
    /// </summary>
    private float zRotationAngle;
    private float targetZRotationAngle;
    private float yRotationAngle;
    private Quaternion targetRotation;
    private float oldSteeringAngle;

    /// <summary>
    /// Copied from the level and evaluated by road progress to give the body its vertical shake.
    /// </summary>
    private AnimationCurve shakingCurve;
    private float totalRoadLength;

    [System.NonSerialized]
    public float maxRPM = 6000;
    /// <summary>
    /// Last speed band applied to the wheels: 0 up to 15, 1 above 15 up to 30, 2 above 30. SetRims
    /// runs only when the band changes.
    /// </summary>
    private int runningState;

    [System.NonSerialized]
    public CarData carData;
    /// <summary>
    /// Cleared after a near-miss reward and set again only on a frame with no near miss, so one
    /// pass past a vehicle pays once.
    /// </summary>
    private bool canGiveScore = true;

    /// <summary>
    /// Time.time of the last multiplayer sample, used to space samples at least 0.1 seconds apart.
    /// </summary>
    private float lastPositionSend;
    private float opponentPositionTimestamp;
    private Vector3 opponentVelocity;
    private Vector3 opponentPosition;
    private Vector3 opponentRotation;
    /// <summary>
    /// Filled in SetOpponentShaders; SetOpacity needs it, so opponent shaders must be set up first.
    /// </summary>
    private int opponentOpacityShaderID;
    
    /// <summary>
    /// Single instance reused by the collisionData property to avoid allocating a new box on every
    /// read.
    /// </summary>
    private CollisionData _collisionData;
    
    /// <summary>
    /// Built from carData the first time it is read. InstantiateRacer assigns _cachedCarData
    /// directly, so racers use their difficulty-scaled data instead.
    /// </summary>
    public CachedCarData cachedCarData
    {
        get
        {
            if (_cachedCarData == null)
            {
                _cachedCarData = new CachedCarData(carData);
            }
            return _cachedCarData;
        }
    }

    private CachedCarData _cachedCarData;
    /// <summary>
    /// Two recorded opponent samples that bracket the race clock; UpdateOpponent interpolates
    /// between them.
    /// </summary>
    private CarPositionData nextCarPositionData;
    private CarPositionData previousCarPositionData;
    /// <summary>
    /// The next recorded opponent event, held until the race clock reaches its time.
    /// </summary>
    private IngameData nextIngameData;
    /// <summary>
    /// The player's transform, used by racers to drop to half speed once they are more than 200
    /// units ahead.
    /// </summary>
    private Transform playerTransform;

    /// <summary>
    /// Lane chosen by HandleLaneChange; UpdateRacer steers toward its center.
    /// </summary>
    private int targetLaneIndex;
    /// <summary>
    /// Speed the racer AI drives toward, recomputed each frame in CheckFrontCar.
    /// </summary>
    private float targetSpeed;
    /// <summary>
    /// Set when the racer starts changing lanes and cleared once it is within 1 unit of the target
    /// lane center; while set, CheckFrontCar does not slow down for the car ahead.
    /// </summary>
    private bool isSwitchingLane;

    /// <summary>
    /// Builds a replayed multiplayer car from catalogue indices, each of which must be in range of
    /// its AllCarsController array. The order matters: SetTires fills the wheel arrays that
    /// PrepareForGame's SetRims and PrepareSkids use.
    /// </summary>
    public static CarController InstantiateOpponent(string model, int bodyColorID, int tireColorID, int windowColorID, int bodyDecalID, int tireDecalID, int windowDecalID, int tireID)
    {
        GameObject carObject = Instantiate(Resources.Load("Cars/" + model) as GameObject);
        CarController carController = carObject.GetComponent<CarController>();
        carController.carType = CarType.OPPONENT;
        carController.carData = AllCarsController.GetCarWithModel(model);
        // Must run before PrepareForGame, which reads wheelRims and wheelContainers.
        carController.SetTires(AllCarsController.instance.tires[tireID]);
        carController.PrepareForGame();
        // Runs after PrepareForGame so that the materials swapped here include those of the
        // spawned effects and engine sound children that use MeshRenderers.
        carController.SetOpponentShaders(
            AllCarsController.instance.allBodyColors[bodyColorID],
            AllCarsController.instance.allTireColors[tireColorID],
            AllCarsController.instance.allColors[windowColorID],
            AllCarsController.instance.allBodyDecals[bodyDecalID],
            AllCarsController.instance.allTireDecals[tireDecalID],
            AllCarsController.instance.allWindowDecals[windowDecalID],
            AllCarsController.instance.tires[tireID]);
        carController.enabled = true;
        return carController;
    }

    /// <summary>
    /// Shader.SetGlobalFloat sets the value globally rather than per material, so all
    /// opponent-shaded materials get the same opacity.
    /// </summary>
    public void SetOpacity(float opacity)
    {
        Shader.SetGlobalFloat(opponentOpacityShaderID, opacity);
    }

    /// <summary>
    /// Swaps each mesh material to the shader whose name has "Car" replaced by "Opponent", then
    /// paints the body and tire materials. It works on renderer.materials, so each renderer gets
    /// its own material copies.
    /// </summary>
    public void SetOpponentShaders(CarBodyColor bodyColor, CarTireColor tireColor, CarColor windowColor, CarDecal decal, CarDecal tireDecal, CarDecal windowDecal, CarTire tire)
    {
        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0, il = renderers.Length; i < il; i++)
        {
            foreach (Material material in renderers[i].materials)
            {
                // Shader.Find looks shaders up by name, so every car shader used here needs an
                // Opponent-named counterpart with the same naming.
                material.shader = Shader.Find(material.shader.name.Replace("Car", "Opponent"));

                // Unity appends " (Instance)" to materials cloned through renderer.materials, so
                // this matches the body material copy.
                if (material.name == "color (Instance)")
                {
                    material.color = bodyColor.baseColor;
                    material.SetColor("_SpecColor", bodyColor.rimColor);
                    material.SetFloat("_Reflection", bodyColor.reflection);
                    material.SetFloat("_Gloss", 0.5f + bodyColor.reflection * 0.5f);

                    // A decal folder of "0" means no decal, so the plain gloss shader is used. The
                    // renaming is repeated after each assignment because the inspector shaders
                    // carry the Car name.
                    if (decal.folder == "0")
                    {
                        material.shader = bodyGlossShader;
                        material.shader = Shader.Find(material.shader.name.Replace("Car", "Opponent"));
                    }
                    else
                    {
                        // The decal texture is loaded from Decals/<folder>/decal, and its color
                        // tints it.
                        material.shader = bodyWithDecalShader;
                        material.SetTexture("_DecalTex", Resources.Load("Decals/" + decal.folder + "/decal") as Texture2D);
                        material.SetColor("_DecalColor", decal.color);

                        material.shader = Shader.Find(material.shader.name.Replace("Car", "Opponent"));
                    }
                }
                if (material.name == "tire (Instance)")
                {
                    material.color = tireColor.baseColor;
                    material.SetColor("_SpecColor", tireColor.specColor);
                    material.SetFloat("_Reflection", tireColor.reflection);
                    material.SetFloat("_Gloss", tireColor.gloss);
                }
            }
        }

        // Skinned meshes get only the shader swap, with no color changes.
        SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0, il = skinnedRenderers.Length; i < il; i++)
        {
            foreach (Material material in skinnedRenderers[i].materials)
            {
                material.shader = Shader.Find(material.shader.name.Replace("Car", "Opponent"));
            }
        }

        // The property ID must be resolved before the SetOpacity call below.
        opponentOpacityShaderID = Shader.PropertyToID("_OpponentOpacity");
        SetOpacity(1);

    }


    /// <summary>
    /// Loads the prefab from Cars/&lt;model&gt; and hands over to the overload that takes a loaded
    /// resource.
    /// </summary>
    public static CarController InstantiatePlayer(CarData carData)
    {
        return InstantiatePlayer(Resources.Load("Cars/" + carData.model) as GameObject, carData);
    }
    /// <summary>
    /// Builds the human-controlled car from an already loaded prefab, applying the saved paint,
    /// decal and tires before PrepareForGame.
    /// </summary>
    public static CarController InstantiatePlayer(GameObject carResource, CarData carData)
    {
        GameObject carObject = Instantiate(carResource);
        CarController carController = carObject.GetComponent<CarController>();
        carController.carType = CarType.PLAYER;
        carController.carData = carData;
        carController.enabled = true;

        // Must precede PrepareForGame, which reads halfWidth and halfLength for the road limit and
        // axle offsets, and the wheel arrays that SetTires fills.
        SetCarProperties(carController, carController.cachedCarData.currentBodyColor, carController.cachedCarData.currentBodyDecal, carController.cachedCarData.currentTire);

        carController.PrepareForGame();
        return carController;
    }

    /// <summary>
    /// Loads the prefab from Cars/&lt;model&gt; and hands over to the overload below.
    /// </summary>
    public static CarController InstantiateRacer(RacerData racerData, CarData racerCarData, float difficulty)
    {
        return InstantiateRacer(Resources.Load("Cars/" + racerCarData.model) as GameObject, racerData, racerCarData, difficulty);
    }
    /// <summary>
    /// Builds an AI racer. It reads GameController.carController, so the player car must already
    /// exist.
    /// </summary>
    public static CarController InstantiateRacer(GameObject carResource, RacerData racerData, CarData racerCarData, float difficulty)
    {
        GameObject carObject = Instantiate(carResource);
        CarController carController = carObject.GetComponent<CarController>();
        carController.carType = CarType.RACER;
        carController.raceDifficulty = difficulty;
        carController.carData = racerCarData;
        carController.enabled = true;
        carController.playerTransform = GameController.carController.carTransform;

        // The racer's performance comes from cached data for the model at difficulty times the
        // racer's own factor; for example, difficulty 0.8 with factor 0.9 requests the data for
        // 0.72.
        carController._cachedCarData = AllCarsController.GetCachedCarDataForDifficulty(racerCarData.model, difficulty * racerData.diffFactor);
        carController.cachedCarData.currentBodyColor = AllCarsController.instance.allBodyColors[racerData.bodyColorId];
        carController.cachedCarData.currentBodyDecal = AllCarsController.instance.allBodyDecals[racerData.bodyDecalId];
        carController.cachedCarData.currentTire = AllCarsController.instance.tires[racerData.tireId];

        SetCarProperties(carController, carController.cachedCarData.currentBodyColor, carController.cachedCarData.currentBodyDecal, carController.cachedCarData.currentTire);

        carController.PrepareForGame();
        return carController;
    }
    /// <summary>
    /// Sets the half extents and applies color, decal and tires; color comes before decal so
    /// SetBodyDecal can replace the shader SetBodyColor chose.
    /// </summary>
    public static void SetCarProperties(CarController carController, CarBodyColor carBodyColor, CarDecal carDecal, CarTire carTire)
    {
        carController.halfWidth = carController.bodySize.x / 2f;
        carController.halfLength = carController.bodySize.y / 2f;

        carController.SetBodyColor(carBodyColor);
        carController.SetBodyDecal(carDecal);
        carController.SetTires(carTire);
    }

    /// <summary>
    /// Edits sharedMaterials, so the change goes to the shared material asset rather than a
    /// per-renderer copy. The shader choice follows carData.currentBodyDecal, not the decal that is
    /// about to be applied.
    /// </summary>
    public void SetBodyColor(CarBodyColor color)
    {

        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0, il = renderers.Length; i < il; i++)
        {
            foreach (Material material in renderers[i].sharedMaterials)
            {
                if (material.name.Contains("body"))
                {
                    // Without a decal: Glossy and Mate get the gloss shader, Metallic and
                    // Iridescent the metallic one, Chrome the chrome one, and any other type keeps
                    // its current shader.
                    if (carData.currentBodyDecal.index == 0)
                    {
                        if (color.colorType == ColorType.Glossy || color.colorType == ColorType.Mate)
                        {
                            material.shader = bodyGlossShader;
                        }
                        else if (color.colorType == ColorType.Metallic || color.colorType == ColorType.Iridescent)
                        {
                            material.shader = bodyMetallicShader;
                        }
                        else if (color.colorType == ColorType.Chrome)
                        {
                            material.shader = bodyChromeShader;
                        }
                    }
                    else
                    {
                        material.shader = bodyWithDecalShader;
                    }

                    // Color properties go to every body material, whichever branch picked the
                    // shader.
                    material.SetColor("_Color", color.baseColor);
                    material.SetColor("_SpecColor", color.rimColor);
                    material.SetFloat("_Reflection", color.reflection);
                    material.SetFloat("_Gloss", color.gloss);
                }
            }
        }
    }

    /// <summary>
    /// Works on instanced materials of every material whose name contains "body", as
    /// SetOpponentShaders does.
    /// </summary>
    public void SetBodyDecal(CarDecal decal)
    {

        MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
        for (int i = 0, il = renderers.Length; i < il; i++)
        {
            foreach (Material material in renderers[i].materials)
            {
                if (material.name.Contains("body"))
                {
                    if (decal.folder == "0")
                    {
                        // With no decal, only a material still on the decal shader goes back to
                        // gloss, so metallic or chrome shaders chosen by SetBodyColor stay in
                        // place.
                        material.shader = material.shader == bodyWithDecalShader ? bodyGlossShader : material.shader;
                    }
                    else
                    {
                        material.shader = bodyWithDecalShader;
                        material.SetTexture("_DecalTex", Resources.Load("Decals/" + decal.folder + "/decal") as Texture2D);
                        // tile sets both texture scale axes, so a tile of 2 repeats the decal
                        // twice each way.
                        material.SetTextureScale("_DecalTex", new Vector2(decal.tile, decal.tile));
                        material.SetColor("_DecalColor", decal.color);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Replaces the wheel model in every wheel container and rebuilds the wheel, rim and blur
    /// arrays in container order.
    /// </summary>
    public void SetTires(CarTire tire)
    {
        string tireResourcePath = "Tires/" + tire.folder + "/model";
        GameObject tireResource = Resources.Load(tireResourcePath) as GameObject;
        // Sets the layer on the loaded prefab itself, so each instance made below inherits it.
        tireResource.layer = LayerMask.NameToLayer("Car");
        // The arrays are rebuilt on every call, so indices follow wheelContainers.
        wheels = new Transform[wheelContainers.Length];
        wheelRims = new Transform[wheelContainers.Length];
        wheelBlurs = new Transform[wheelContainers.Length];

        for (int i = 0; i < wheelContainers.Length; i++)
        {
            Transform wheelContainer = wheelContainers[i];
            // Removes the previous tire models; the loop runs backwards so the child indices still
            // to be visited stay valid.
            for (int ci = wheelContainer.childCount - 1; ci >= 0; ci--)
            {
                Destroy(wheelContainer.GetChild(ci).gameObject);
            }

            GameObject gObj = Instantiate(tireResource);
            gObj.transform.parent = wheelContainer;
            // Scale follows the container's height above the car origin; a container at 0.323
            // gives scale 1, and one at 0.4 gives about 1.24.
            gObj.transform.localScale = wheelContainer.localPosition.y / 0.646f * 2f * Vector3.one;
            gObj.transform.localPosition = Vector3.zero;
            gObj.transform.localEulerAngles = Vector3.zero;
            originalTireHeight = gObj.transform.position.y;

            // These child paths must exist in each tire model: "orbit" is spun by
            // SetDrivingDynamics, and "orbit/rim" and "orbit/blur" are toggled by SetRims.
            wheels[i] = gObj.transform.Find("orbit");
            wheelRims[i] = gObj.transform.Find("orbit/rim");
            wheelBlurs[i] = gObj.transform.Find("orbit/blur");
        }
    }

    /// <summary>
    /// Spawns the driver figure under the body and binds its BipedIK solvers to named target
    /// transforms in the car. The hands follow IK points under steeringTransform, so they turn with
    /// the wheel that SetDrivingDynamics rotates.
    /// </summary>
    public RiderController SetRider()
    {
        GameObject rider = Instantiate(Resources.Load("Driver/Rider")) as GameObject;
        rider.transform.SetParent(bodyTransform);
        rider.transform.localScale = Vector3.one;
        rider.transform.localPosition = Vector3.zero;
        rider.transform.localRotation = Quaternion.identity;

        // The spine is only partly pulled (weight 0.3) toward its target, while hands, feet and
        // gaze use full position weight.
        BipedIK bipedIK = rider.GetComponent<BipedIK>();
        bipedIK.solvers.spine.target = bodyTransform.Find("spineIK");
        bipedIK.solvers.spine.SetIKPositionWeight(0.3f);
        bipedIK.solvers.spine.tolerance = 0.5f;
        bipedIK.solvers.spine.useRotationLimits = true;

        bipedIK.solvers.rightHand.target = steeringTransform.Find("rightHandIK");
        bipedIK.solvers.rightHand.SetIKPositionWeight(1f);
        bipedIK.solvers.rightHand.SetIKRotationWeight(1f);
        bipedIK.solvers.rightHand.bendModifierWeight = 0.5f;

        bipedIK.solvers.leftHand.target = steeringTransform.Find("leftHandIK");
        bipedIK.solvers.leftHand.SetIKPositionWeight(1f);
        bipedIK.solvers.leftHand.SetIKRotationWeight(1f);
        bipedIK.solvers.leftHand.bendModifierWeight = 0.5f;

        // The look-at solver turns the head fully but the body only slightly toward the lookIK
        // point.
        bipedIK.solvers.lookAt.target = bodyTransform.Find("lookIK");
        bipedIK.solvers.lookAt.SetIKPositionWeight(1f);
        bipedIK.solvers.lookAt.bodyWeight = 0.1f;
        bipedIK.solvers.lookAt.headWeight = 1f;
        bipedIK.solvers.lookAt.eyesWeight = 0.5f;

        // Feet bend toward their targets using the Target bend modifier, at half weight.
        bipedIK.solvers.rightFoot.target = bodyTransform.Find("rightFootIK");
        bipedIK.solvers.rightFoot.SetIKPositionWeight(1f);
        bipedIK.solvers.rightFoot.SetIKRotationWeight(1f);
        bipedIK.solvers.rightFoot.bendModifierWeight = 0.5f;
        bipedIK.solvers.rightFoot.bendModifier = IKSolverLimb.BendModifier.Target;

        bipedIK.solvers.leftFoot.target = bodyTransform.Find("leftFootIK");
        bipedIK.solvers.leftFoot.SetIKPositionWeight(1f);
        bipedIK.solvers.leftFoot.SetIKRotationWeight(1f);
        bipedIK.solvers.leftFoot.bendModifierWeight = 0.5f;
        bipedIK.solvers.leftFoot.bendModifier = IKSolverLimb.BendModifier.Target;

        // The rider controller gets the same pivots the IK targets use, plus the camera pivot.
        riderController = rider.GetComponent<RiderController>();
        riderController.carController = this;
        riderController.pelvisPivot = bodyTransform.Find("pelvisPos");
        riderController.spinePivot = bodyTransform.Find("spineIK");
        riderController.leftFootPivot = bodyTransform.Find("leftFootIK");
        riderController.rightFootPivot = bodyTransform.Find("rightFootIK");
        riderController.lookatPivot = bodyTransform.Find("lookIK");
        riderController.camPivot = camPivot;
        return riderController;
    }

    /// <summary>
    /// Subscribes to quality changes while enabled; OnDisable removes the handler again so a
    /// disabled or destroyed car is not called.
    /// </summary>
    private void OnEnable()
    {
        DataController.qualityChanged += QualityChanged;
    }

    private void OnDisable()
    {
        DataController.qualityChanged -= QualityChanged;
    }

    /// <summary>
    /// Only sets the flag; the speed change happens in UpdatePlayer or UpdateRacer.
    /// </summary>
    public void GasPressed()
    {
        if (!isGasPressed)
        {
            isGasPressed = true;
        }
    }

    public void GasReleased()
    {
        if (isGasPressed)
        {
            isGasPressed = false;
        }
    }

    /// <summary>
    /// Acts only on the press transition: it lights the brake lamps and ends nitro, though NitroEnd
    /// does nothing unless nitro is already active.
    /// </summary>
    public void BrakePressed()
    {
        if (!isBrakePressed)
        {
            isBrakePressed = true;
            SetStopLights(true);
            NitroEnd();
        }
    }

    public void BrakeReleased()
    {
        if (isBrakePressed)
        {
            isBrakePressed = false;
            SetStopLights(false);
        }
    }

    /// <summary>
    /// Acts only during INGAME. A press while nitro is held with time left ends it, so the button
    /// works as a toggle; a press with no time left is ignored.
    /// </summary>
    public void NitroPressed()
    {
        if (GameController.gameStatus == GameStatus.INGAME)
        {
            if (isNitroDown || nitroTimeLeft <= 0)
            {
                if (isNitroDown && nitroTimeLeft > 0)
                {
                    NitroEnd();
                }
                return;
            }
            // isNitroDown starts the charge drain in the update loops even before nitro becomes
            // active.
            isNitroDown = true;

            if (carType == CarType.PLAYER)
            {
                InputController.instance.setNitroButtonColor(false);
                GameController.instance.recordNitroChanged(true);
                engineSoundController.startNitroSound();
            }

            if (isBrakePressed)
            {
                // Marking nitro active right before NitroEnd lets NitroEnd, which returns early
                // when inactive, run its reset of flags, exhaust and UI.
                isNitroActive = true;
                NitroEnd();
            }
            else
            {
                // Called by name, so renaming NitroActivate breaks this delay; ResetCar's
                // CancelInvoke drops a pending call.
                Invoke("NitroActivate", 0.3f);
            }

        }
    }

    /// <summary>
    /// Runs 0.3 seconds after a successful press. It restores nitroCharge to 1, so any drop during
    /// the delay does not carry into the boost.
    /// </summary>
    private void NitroActivate()
    {
        isNitroActive = true;
        nitroCharge = 1;
        TurnExhaustOn();

        if (carType == CarType.PLAYER)
        {
            engineSoundController.loopNitroSound();
        }
    }

    /// <summary>
    /// Ends both the held and active nitro states. Because of the early return, it has no effect
    /// while nitro is only pending.
    /// </summary>
    public void NitroEnd()
    {
        if (!isNitroActive)
        {
            return;
        }

        isNitroActive = false;
        isNitroDown = false;
        nitroCharge = 1;
        TurnExhaustOff();

        if (carType == CarType.PLAYER)
        {
            // The button stays visible only if some nitro time remains.
            InputController.instance.showNitroButton(nitroTimeLeft > 0);
            InputController.instance.setNitroButtonColor(true);
            GameController.instance.recordNitroChanged(false);
            engineSoundController.stopNitroSound();
        }
    }

    /// <summary>
    /// Mirrors are shown only on the player's car and only above quality level 1; nothing changes
    /// when no GameController instance exists.
    /// </summary>
    private void QualityChanged(int level)
    {
        if (GameController.instance != null)
        {
            if (carType == CarType.PLAYER)
            {
                SetMirrors(level > 1);
            }
            else
            {
                SetMirrors(false);
            }
        }
    }

    /// <summary>
    /// One-time setup shared by all factories. It needs halfWidth, halfLength and the wheel arrays
    /// set, plus LevelController, TrafficController and DataController instances.
    /// </summary>
    private void PrepareForGame()
    {
        inGame = true;

        carTransform = transform;

        // Measured while the axles are still children of the car, so the prefab's wheelbase is
        // used.
        axleDistance = Vector3.Distance(frontAxle.position, rearAxle.position);
        axleFrontDistance = halfLength - frontAxle.localPosition.z;
        // Unparenting lets the axles move freely in world space; the update loops then derive the
        // car's own position and rotation from them.
        frontAxle.parent = null;
        rearAxle.parent = null;

        currentStrafeSpeed = 1;

        // For example, with halfWidth 1 the front axle may go up to 7.1 units either side of the
        // road center.
        availableRoadWidth = roadWidth - halfWidth;
        shakingCurve = LevelController.instance.shakingCurve;

        totalRoadLength = LevelController.instance.levelLength;

        renderers = GetComponentsInChildren<MeshRenderer>();


        trafficController = TrafficController.instance;
        soundController = MenuSoundController.instance;
        GameObject engineSound = Instantiate(Resources.Load("General/EngineSoundController") as GameObject);
        engineSoundController = engineSound.GetComponent<EngineSoundController>();
        engineSoundController.transform.SetParent(carTransform);
        engineSoundController.transform.localPosition = Vector3.zero;
        engineSoundController.setCarEngineClips(engineSoundId);
        engineSoundController.startCarEngineSound();
        engineSoundController.fadeInCarSounds();

        // For example, with upgradedTopSpeed 200 and maxEngineGear 5, each step is 200 / 5 * 0.9 =
        // 36, giving 0, 36, 72, 108, 144, 200 and a last entry of 240.
        speedAtGears = new float[maxEngineGear + 2];
        for (int i = 0; i < speedAtGears.Length; i++)
        {
            float baseTopSpeed = cachedCarData.upgradedTopSpeed / maxEngineGear * 0.9f;
            if (i < maxEngineGear)
            {
                speedAtGears[i] = i * baseTopSpeed;
            }
            else if (i == maxEngineGear)
            {
                speedAtGears[i] = cachedCarData.upgradedTopSpeed;
            }
            else
            {
                speedAtGears[i] = cachedCarData.upgradedTopSpeed * 1.2f;
            }
        }

        // Cars start moving at baseSpeed rather than from rest.
        currentSpeed = baseSpeed;

        // Needs wheelContainers to hold the skid source wheels.
        PrepareSkids();

        // Each muzzle container gets both a muzzle flash, played on gear shifts, and an exhaust
        // effect, switched on during nitro.
        muzzleParticleSystems = new ParticleSystem[muzzleContainers.Length];
        exhaustControllers = new ExhaustController[muzzleContainers.Length];
        for (int i = 0; i < muzzleContainers.Length; i++)
        {
            GameObject muzzleEffect = Instantiate(Resources.Load("Effects/muzzle") as GameObject);
            muzzleEffect.transform.SetParent(muzzleContainers[i]);
            muzzleEffect.transform.localPosition = Vector3.zero;
            muzzleEffect.transform.localRotation = Quaternion.identity;
            muzzleParticleSystems[i] = muzzleEffect.GetComponent<ParticleSystem>();

            GameObject exhaustEffect = Instantiate(Resources.Load("Effects/exhaust") as GameObject);
            exhaustEffect.transform.SetParent(muzzleContainers[i]);
            exhaustEffect.transform.localPosition = Vector3.zero;
            exhaustEffect.transform.localRotation = Quaternion.identity;
            exhaustControllers[i] = exhaustEffect.GetComponent<ExhaustController>();
        }

        // Sparks sit under the car so playSparkParticleAtPos can place them in car-local
        // coordinates.
        sparkParticleGO = Instantiate(Resources.Load("Effects/Sparkles") as GameObject);
        sparkParticle = sparkParticleGO.GetComponent<ParticleSystem>();
        sparkParticleGO.transform.SetParent(transform);
        sparkParticleGO.transform.localPosition = Vector3.zero;
        sparkParticleGO.transform.localRotation = Quaternion.identity;

        // Headlights are on only in night weather; brake lights start off.
        SetLights(ApplicationController.currentWeatherType == WeatherType.Night);
        SetStopLights(false);
        // Starts with plain rims, matching runningState 0.
        SetRims(0);

        // Applies the current quality once, since the event only fires on later changes.
        QualityChanged(DataController.instance.qualityLevel);
    }

    /// <summary>
    /// State 0 shows rims only, 1 shows rims and blur, and 2 shows blur only.
    /// </summary>
    public void SetRims(int state)
    {
        for (int i = 0; i < wheelRims.Length; i++)
        {
            wheelRims[i].gameObject.SetActive(state < 2);
            wheelBlurs[i].gameObject.SetActive(state > 0);
        }
    }

    /// <summary>
    /// headlight may be unassigned; SetStopLights below has no such check, so stoplight and glows
    /// must be set.
    /// </summary>
    public void SetLights(bool state)
    {
        if (headlight != null)
        {
            headlight.SetActive(state);
        }
    }

    public void SetStopLights(bool state)
    {
        stoplight.SetActive(state);
        glows.SetActive(state);
    }

    public void SetMirrors(bool state)
    {
        if (mirrors != null)
        {
            mirrors.SetActive(state);
        }
    }

    /// <summary>
    /// Exhaust effects are switched on for nitro and, for opponents, by replayed nitro events.
    /// </summary>
    public void TurnExhaustOn()
    {
        foreach (ExhaustController e in exhaustControllers)
        {
            e.TurnOn();
        }
    }

    public void TurnExhaustOff()
    {
        foreach (ExhaustController e in exhaustControllers)
        {
            e.TurnOff();
        }
    }

    /// <summary>
    /// Takes a car-local position, as used for the road-side sparks.
    /// </summary>
    public void playSparkParticleAtPos(Vector3 position)
    {
        sparkParticleGO.transform.localPosition = position;
    }

    /// <summary>
    /// Emits one particle per 10 units of rate, truncated; a rate of 45 gives 4 particles, and
    /// anything below 10 gives none.
    /// </summary>
    public void rateSparkParticle(float sparkRate)
    {
        int particleCount = (int)(sparkRate * 0.1f);
        sparkParticle.Emit(particleCount);
    }

    /// <summary>
    /// Same count as above, but it first moves the emitter to a world position such as a contact
    /// point.
    /// </summary>
    public void rateSparkParticle(float sparkRate, Vector3 position)
    {
        sparkParticleGO.transform.position = position;
        int particleCount = (int)(sparkRate * 0.1f);
        sparkParticle.Emit(particleCount);
    }

    /// <summary>
    /// Picks the wheel containers named wheel_fl and wheel_fr as the left and right skid sources
    /// and creates one unparented trail for each; Update keeps the trails under those wheels.
    /// </summary>
    private void PrepareSkids()
    {
        foreach (Transform t in wheelContainers)
        {
            if (t.name.Contains("wheel_fl"))
            {
                tireLeftTransform = t;
                GameObject skidTrail = Instantiate(Resources.Load("Effects/skidTrail") as GameObject);
                skidLeftTrailTransform = skidTrail.transform;
                skidLeftTrail = skidTrail.GetComponent<Trail>();
            }

            if (t.name.Contains("wheel_fr"))
            {
                tireRightTransform = t;
                GameObject skidTrail = Instantiate(Resources.Load("Effects/skidTrail") as GameObject);
                skidRightTrailTransform = skidTrail.transform;
                skidRightTrail = skidTrail.GetComponent<Trail>();
            }
        }
    }

    /// <summary>
    /// Puts the car back on the start lane. With resetZ it goes to z = 0; otherwise it keeps the
    /// front axle's z. Both axles get the lane x at their own z and lose their rotation.
    /// </summary>
    public void RealignPosition(bool resetZ = false)
    {
        float newZ = resetZ ? 0 : frontAxle.position.z;
        float newFrontZ = resetZ ? 0 : frontAxle.position.z;
        // The rear axle goes axleDistance behind the front one along z.
        float newRearZ = (resetZ ? 0 : frontAxle.position.z) - axleDistance;

        float newX = trafficController.getPosXForLane(startLaneIndex, newFrontZ);

        frontAxle.position = new Vector3(newX, 0, newZ);
        frontAxle.rotation = Quaternion.identity;
        rearAxle.position = new Vector3(trafficController.getPosXForLane(startLaneIndex, newRearZ), 0, newRearZ);
        rearAxle.rotation = Quaternion.identity;
        // The body takes the front axle's x, and its z is kept unless resetZ is set.
        carTransform.position = new Vector3(newX, 0, resetZ ? 0 : carTransform.position.z);
    }

    /// <summary>
    /// Slows the game in 0.1 steps, realigns the car, then speeds time back up. Because
    /// WaitForSeconds counts scaled time, each wait lasts longer in real time as the scale drops.
    /// </summary>
    public IEnumerator RealignCarCoroutine()
    {
        while (Time.timeScale > 0.1f)
        {
            Time.timeScale -= 0.1f;
            yield return new WaitForSeconds(0.001f);
        }
        yield return new WaitForSeconds(0.2f);
        RealignCar();
        while (Time.timeScale < 1.0f)
        {
            Time.timeScale += 0.1f;
            yield return new WaitForSeconds(0.01f);

        }
        // Forces exactly 1 after the ramp, since repeated 0.1 steps do not land on it exactly.
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Crash recovery that keeps the car where it is: it clears the status, brake lights, strafe
    /// lock and gear.
    /// </summary>
    public void RealignCar()
    {
        carStatus = CarStatus.NORMAL;
        SetStopLights(false);
        currentStrafeSpeed = 1;
        currentGear = 1;

        // Only the player is put back to baseSpeed and resets police AI and camera; other cars
        // keep whatever speed the caller sets next.
        if (carType == CarType.PLAYER)
        {
            currentSpeed = baseSpeed;
            trafficController.resetAllPoliceAIs();
            CameraController.instance.ResetCamera();
        }
    }

    /// <summary>
    /// Full restart of a run. Stopping coroutines ends any gear shift or time-scale ramp still in
    /// progress, and CancelInvoke drops a pending NitroActivate.
    /// </summary>
    public void ResetCar()
    {
        StopAllCoroutines();
        CancelInvoke();

        SetStopLights(false);
        // Position resets before the nitro and speed state.
        RealignPosition(true);
        NitroEnd();

        currentSpeed = baseSpeed;
        currentStrafeSpeed = 1;
        currentLaneIndex = startLaneIndex;
        targetLaneIndex = startLaneIndex;
        currentGear = 1;
        isChangingGear = false;
        steeringAngle = 0.0f;
        oldSteeringAngle = 0.0f;
        currentBlinkDuration = 0.0f;
        totalBlinkDuration = 0.0f;
        totalDistance = 0;

        isGasPressed = false;
        isBrakePressed = false;

        // Nitro capacity is a tenth of the upgraded nitro value; for example, 50 gives 5 seconds.
        nitroTotalTime = cachedCarData.upgradedNitro / 10f;
        nitroTimeLeft = nitroTotalTime;

        inGame = true;
        carStatus = CarStatus.NORMAL;

        engineSoundController.fadeInCarSounds();

        // Time scale and gas statistics are player-only, because only the player path changes
        // them.
        if (carType == CarType.PLAYER)
        {
            Time.timeScale = 1.0f;
            totalGasDuration = 0.0f;
            totalGasPressedDuration = 0.0f;
            totalNitroPressedDuration = 0.0f;
        }
    }

    /// <summary>
    /// Zeroes both speeds, so the car neither advances nor strafes, and fades out its engine sound.
    /// </summary>
    public void StopCar()
    {
        currentSpeed = 0;
        currentStrafeSpeed = 0;
        engineSoundController.fadeOutCarSounds();
    }

    /// <summary>
    /// inGame false stops Update for this car; the axles and body are parked at z = -1000.
    /// </summary>
    public void HideCar()
    {
        inGame = false;
        Vector3 farOut = new Vector3(0, 0, -1000);
        frontAxle.position = farOut;
        rearAxle.position = farOut;
        carTransform.position = farOut;
    }

    /// <summary>
    /// Starts the blinking period; SetDrivingDynamics ends it through MakeVulnerable.
    /// </summary>
    private void MakeInvulnerable()
    {
        carStatus = CarStatus.BLINKING;
        SetStopLights(false);
    }

    /// <summary>
    /// Clears the blink counters and, for the player, resets the camera.
    /// </summary>
    private void MakeVulnerable()
    {
        carStatus = CarStatus.NORMAL;
        SetStopLights(false);
        currentBlinkDuration = 0;
        totalBlinkDuration = 0;

        if (carType == CarType.PLAYER)
        {
            CameraController.instance.ResetCamera();
        }
    }

    /// <summary>
    /// Per-frame driver that picks the movement routine by carType, then updates the shared wheel
    /// look, nitro timer and skid trails.
    /// </summary>
    private void Update()
    {
        // Nothing moves while hidden, before setup or while paused.
        if (!inGame || GameController.gameStatus == GameStatus.PAUSED)
        {
            return;
        }

        if (carType == CarType.PLAYER)
        {
            UpdatePlayer();
        }
        else if (carType == CarType.RACER)
        {
            UpdateRacer();
        }
        else
        {
            UpdateOpponent();
        }

        // Each condition also checks the current band, so SetRims runs only when the speed crosses
        // 15 or 30.
        if (currentSpeed > 30 && runningState != 2)
        {
            runningState = 2;
            SetRims(runningState);
        }
        else if (currentSpeed > 15 && currentSpeed <= 30 && runningState != 1)
        {
            runningState = 1;
            SetRims(runningState);
        }
        else if (currentSpeed <= 15 && runningState != 0)
        {
            runningState = 0;
            SetRims(runningState);
        }

        // Time drains only while the boost is active; reaching zero ends it automatically.
        if (isNitroActive)
        {
            nitroTimeLeft -= Time.deltaTime;
            if (nitroTimeLeft <= 0)
            {
                NitroEnd();
            }
        }

        // Trails follow the skid wheels at road height plus 0.02, which keeps the marks just above
        // the surface.
        skidLeftTrailTransform.position = new Vector3(tireLeftTransform.position.x, LevelController.instance.getPosY(tireLeftTransform.position.z) + 0.02f, tireLeftTransform.position.z);
        skidRightTrailTransform.position = new Vector3(tireRightTransform.position.x, LevelController.instance.getPosY(tireRightTransform.position.z) + 0.02f, tireRightTransform.position.z);
    }

    // Replays the opponent's recorded run at the race clock: positions between two records, then its events.
    private void UpdateOpponent()
    {
        MultiplayerData data = MultiplayerConnection.GameData.MultiplayerData;
        // Advances through samples until the next one lies after the race clock, keeping the one
        // passed as previous.
        while (data.HasPositionDataLeft && (nextCarPositionData == null || nextCarPositionData.Time < GameController.gameTime))
        {
            previousCarPositionData = nextCarPositionData;
            nextCarPositionData = data.GetNextOpponentPosition();
        }
        if (nextCarPositionData != null)
        {
            // With only one sample available, both ends are that sample and t becomes 1.
            CarPositionData from = previousCarPositionData ?? nextCarPositionData;
            // For example, samples at 2.0 and 2.1 seconds with a race clock of 2.05 give t = 0.5;
            // t is clamped, so a stalled stream holds the last sample.
            float t = nextCarPositionData.Time > from.Time ? Mathf.Clamp01((GameController.gameTime - from.Time) / (nextCarPositionData.Time - from.Time)) : 1;
            // Recorded z is cumulative, so this car's totalDistance is subtracted to bring it into
            // the current lap; the player copies its totalDistance here each time it wraps.
            float z = Mathf.Lerp(from.PosZ, nextCarPositionData.PosZ, t) - totalDistance;
            steeringAngle = Mathf.Lerp(from.RotationX, nextCarPositionData.RotationX, t);
            frontAxle.position = new Vector3(Mathf.Lerp(from.PosX, nextCarPositionData.PosX, t), LevelController.instance.getPosY(z), z);
            // The rear axle is placed the same way as in the driven modes: it faces the front axle
            // and sits one wheelbase behind it.
            rearAxle.LookAt(frontAxle);
            rearAxle.position = rearAxle.rotation * (Vector3.forward * -axleDistance) + frontAxle.position;
            carTransform.position = (frontAxle.position + rearAxle.position) / 2;
            carTransform.rotation = Quaternion.LookRotation(frontAxle.position - carTransform.position);
        }
        // Handles every recorded event whose time has come, one at a time; an event still in the
        // future stays in nextIngameData for a later frame.
        while (nextIngameData != null || data.HasIngameDataLeft)
        {
            if (nextIngameData == null)
            {
                nextIngameData = data.GetNextIngameData();
                continue;
            }
            if (nextIngameData.Time > GameController.gameTime)
            {
                break;
            }
            // A nitro event only switches the exhaust effect; it does not change speed.
            if (nextIngameData is IngameDataNitroChanged)
            {
                if (((IngameDataNitroChanged)nextIngameData).isOn) TurnExhaustOn(); else TurnExhaustOff();
            }
            else if (nextIngameData is IngameDataFinished)
            {
                // The opponent finishing ends the race through FinishRace(false).
                GameController.instance.FinishRace(false);
            }
            nextIngameData = null;
        }
    }

    private void UpdatePlayer()
    {
        // 50 / speed clamped to 0.01..1: speed 100 gives 0.5, and any speed up to 50 gives 1. At
        // speed 0 the division yields infinity, which the clamp turns into 1.
        float inverseSpeedRate = Mathf.Clamp(50f / currentSpeed, 0.01f, 1);
        // 0 to 1 over speeds 0 to 100.
        float speedRate = Mathf.Clamp(currentSpeed / 100, 0, 1);
        // Braking rate per frame: at speed 40 it is 0.5 * 100 = 50 per second, and from speed 100
        // upward it is 100 per second.
        float speedUpMultiplier = Mathf.Clamp(speedRate, 0.5f, 1) * Time.deltaTime * 100;
        if (GameController.gameStatus == GameStatus.INGAME || GameController.gameStatus == GameStatus.SCENARIO)
        {
            // Input is clamped to -1..1 and scaled to at most 15.
            steeringAngle = Mathf.Clamp(InputController.steeringAngle, -1, 1) * 15;

            if (InputController.autoGas)
            {
                GasPressed();
            }

            // Braking takes priority over gas and nitro and resets the continuous gas timer.
            if (isBrakePressed)
            {
                totalGasDuration = 0;
                // Braking doubles while pressed against the road side.
                if (scratchingType == ScratchingType.ROADSIDE)
                {
                    currentSpeed -= speedUpMultiplier * 2f;
                }
                else
                {
                    currentSpeed -= speedUpMultiplier;
                }

            }
            else if (isGasPressed || isNitroDown)
            {
                // Against the road side, gas loses ground above baseSpeed at the braking rate.
                if (scratchingType == ScratchingType.ROADSIDE && currentSpeed > baseSpeed)
                {
                    currentSpeed -= speedUpMultiplier;
                }
                if (isNitroDown)
                {
                    if (isNitroActive)
                    {
                        // Once active, nitro pushes the multiplier quickly toward 3.
                        nitroMultiplier = Mathf.Lerp(nitroMultiplier, 3, Time.deltaTime * 30);
                    }
                    else
                    {
                        // During the 0.3 second wait the charge drains at speed * 0.2 per second,
                        // up to 10; at speed 60 it falls from 1 to about -2, so the car briefly
                        // slows before the boost.
                        nitroCharge -= Time.deltaTime * System.Math.Min(currentSpeed * 0.2f, 10);
                        nitroMultiplier = nitroCharge;
                    }
                }
                else
                {
                    nitroMultiplier = Mathf.Lerp(nitroMultiplier, 1, Time.deltaTime * 5);
                }
                if (!isChangingGear)
                {
                    // Gain per second is the gear factor times upgradedAcceleration times
                    // nitroMultiplier; gear 1 with acceleration 10 and multiplier 1 adds 20 per
                    // second. There is no gain during a shift.
                    currentSpeed += Time.deltaTime * accelerationAtGears[currentGear] * cachedCarData.upgradedAcceleration * nitroMultiplier;
                    if (isNitroActive)
                    {
                        // With nitro the speed is capped at 1.1 times top speed; without it, speed
                        // above top speed bleeds off at 20 per second.
                        currentSpeed = Mathf.Min(currentSpeed, cachedCarData.upgradedTopSpeed * 1.1f);
                    }
                    else if (currentSpeed > cachedCarData.upgradedTopSpeed)
                    {
                        currentSpeed -= Time.deltaTime * 20;
                    }
                }

                // maxGasDuration keeps the longest unbroken gas stretch of the run.
                totalGasDuration += Time.deltaTime;
                maxGasDuration = Mathf.Max(maxGasDuration, totalGasDuration);

                if (isNitroActive)
                {
                    totalNitroPressedDuration += Time.deltaTime;
                }
                else
                {
                    totalGasPressedDuration += Time.deltaTime;
                }
            }
            else
            {
                // Coasting slows the car by 10 per second, or by the scratch rate while scraping;
                // during a shift speed holds.
                if (!isChangingGear && currentSpeed > 0)
                {
                    if (scratchingType == ScratchingType.NONE)
                    {
                        currentSpeed -= Time.deltaTime * 10;
                    }
                    else
                    {
                        currentSpeed -= Time.deltaTime * scratchingRate;
                    }
                }
                totalGasDuration = 0;
            }

            // This also lifts a negative speed, such as one set by a head-on crash, back to zero.
            currentSpeed = Mathf.Max(currentSpeed, 0);

            // Upshift when speed passes the top of the current gear; downshift only when speed
            // drops 20 below the bottom of the gear. With the example table, gear 3 (72 to 108)
            // shifts down below 52.
            if (!isChangingGear)
            {
                if (currentSpeed > speedAtGears[currentGear] && currentGear < maxEngineGear)
                {
                    currentGear++;
                    StartCoroutine(GearUp(RpmForSpeed()));
                }
                // The 20-unit gap keeps the gear from toggling back and forth around a boundary.
                if (currentSpeed < (speedAtGears[currentGear - 1] - 20) && currentGear > 1)
                {
                    currentGear--;
                    StartCoroutine(GearDown(RpmForSpeed()));
                }

                // Only reached outside a shift; during a shift the GearUp or GearDown coroutine
                // moves currentRPM.
                currentRPM = RpmForSpeed();

                if (currentSpeed > 0)
                {
                    // Scales the tilt target, saturating at speed 3 so only near-stationary cars
                    // tilt less.
                    float accelerationStepValue = Mathf.Clamp01(currentSpeed * 0.333f);
                    if (isNitroDown)
                    {
                        acceleration = Mathf.Lerp(acceleration, (isNitroActive ? 1 : -0.30f) * accelerationStepValue, Time.deltaTime * 30);
                    }
                    else if (isGasPressed)
                    {
                        acceleration = Mathf.Lerp(acceleration, 0.50f * accelerationStepValue, Time.deltaTime * 25);
                    }
                    else if (isBrakePressed)
                    {
                        acceleration = Mathf.Lerp(acceleration, -0.75f * accelerationStepValue, Time.deltaTime * 50);
                    }
                    else
                    {
                        acceleration = Mathf.Lerp(acceleration, 0, Time.deltaTime * 5);
                    }
                }
                else
                {
                    acceleration = Mathf.Lerp(acceleration, 0, Time.deltaTime * 5);
                }
            }
            else
            {
                // The body does not pitch while a gear change is in progress.
                acceleration = 0;
            }
        }

        // Pitch is RPM relative to maxRPM, so RPMs above 6000 give values above 1.
        engineSoundController.setCarEngineSoundPitch(currentRPM / maxRPM, currentGear, isGasPressed && !isChangingGear, nitroMultiplier);
        // Sideways movement scales with speed up to 100, so a slow car barely changes lanes.
        float rotationMultiplier = Mathf.Min(currentSpeed / 100, 1);

        // Moves in the axle's own frame; at speed 100 with full steering of 15, the axle slides 15
        // units per second sideways while advancing 43.
        frontAxle.Translate(currentStrafeSpeed * rotationMultiplier * steeringAngle * Time.deltaTime, 0, currentSpeed * speedFactor * Time.deltaTime, Space.Self);
        frontAxle.position = new Vector3(frontAxle.position.x, LevelController.instance.getPosY(frontAxle.position.z), frontAxle.position.z);
        // The rear axle faces the front one and sits exactly one wheelbase behind it, so the car
        // yaws to follow the front axle's path; both axles are snapped to the road height.
        rearAxle.LookAt(frontAxle);
        Vector3 rearAxlePosition = rearAxle.rotation * (Vector3.forward * -axleDistance) + frontAxle.position;
        rearAxlePosition.y = LevelController.instance.getPosY(rearAxlePosition.z);
        rearAxle.position = rearAxlePosition;
        zRotationAngle = Mathf.Lerp(zRotationAngle, targetZRotationAngle, Time.deltaTime * 10);
        // Pitch comes from acceleration, with the sign flipped by wobbleFactor, and roll from the
        // eased steering change.
        targetRotation = Quaternion.Euler(acceleration * -wobbleFactor, 0, zRotationAngle);
        bodyTransform.localRotation = Quaternion.Lerp(bodyTransform.localRotation, targetRotation, Time.deltaTime * 20);
        carTransform.position = (frontAxle.position + rearAxlePosition) / 2;

        // From outside the car turns quickly toward its heading; from the interior it turns half
        // as fast, and slower again at speed (times inverseSpeedRate, so 5 per second at speed
        // 100).
        if (exteriorContainer.gameObject.activeSelf)
        {
            carTransform.rotation = Quaternion.Lerp(carTransform.rotation, Quaternion.LookRotation(frontAxle.position - carTransform.position), Time.deltaTime * 20);
        }
        else
        {
            carTransform.rotation = Quaternion.Lerp(carTransform.rotation, Quaternion.LookRotation(frontAxle.position - carTransform.position), Time.deltaTime * 10 * inverseSpeedRate);
        }

        // Roll targets the change in steering since last frame, clamped to ±2 degrees; small
        // changes of 0.1 or less let the body settle level.
        if (Mathf.Abs(steeringAngle - oldSteeringAngle) > 0.1f)
        {
            targetZRotationAngle = Mathf.Clamp((steeringAngle - oldSteeringAngle) * speedRate * wobbleFactor * 2, -2, 2);
        }
        else
        {
            targetZRotationAngle = 0;
        }
        oldSteeringAngle = steeringAngle;

        // SetDrivingDynamics runs first, because it may shift the car back by a level length
        // before collisions are tested.
        SetDrivingDynamics(inverseSpeedRate);
        CheckRoadCollision();
        CheckAICollisions();
        CheckCarCollisions();
        CheckAINearMiss();
        HandleSkid();
        SetDrivingValues();

        // Only records in multiplayer while recording is on.
        RecordData();
    }

    

    /// <summary>
    /// Adds the player's run statistics: time at 100 or more, time on the oncoming side, and speed
    /// score.
    /// </summary>
    private void SetDrivingValues()
    {
        if (currentSpeed >= 100)
        {
            GameController.finalHighspeedDuration += Time.deltaTime;
        }

        // Oncoming-side time is counted only in customizable two-way games.
        if (ApplicationController.currentGameType == GameType.Customizable && ApplicationController.currentLaneType == LaneType.Twoway)
        {
            bool isOpposite = false;

            // The oncoming side is negative x when traffic drives on the right and positive x
            // otherwise, with a 0.5 unit dead zone at the center.
            if (DataController.instance.trafficDirRight)
            {
                if (carTransform.position.x < -0.5f)
                {
                    isOpposite = true;
                }
            }

            if (!DataController.instance.trafficDirRight)
            {
                if (carTransform.position.x > 0.5f)
                {
                    isOpposite = true;
                }
            }

            // The current stretch resets on returning, while the final total keeps accumulating.
            if (isOpposite)
            {
                GameController.currentOppositeLaneDuration += Time.deltaTime;
                GameController.finalWrongLaneDuration += Time.deltaTime;
            }
            else
            {
                GameController.currentOppositeLaneDuration = 0;
            }
        }

        // Above 60 the score grows by the second, by what 30 frames of the speed's cube add.
        if (currentSpeed > 60)
        {
            // At speed 100 this adds 30 points per second; at 200 it adds 240.
            GameController.selfScore += currentSpeed * currentSpeed * currentSpeed * 0.000001f * Time.deltaTime * 30;
        }
    }

    /// <summary>
    /// Visual and positional upkeep shared by player and racer: steering wheel, wheel spin, body
    /// shake, blink timer, lane index and, for the player, the level wrap.
    /// </summary>
    private void SetDrivingDynamics(float inverseSpeedRate)
    {

        // The shown steering is damped by speed, so at speed 100 the wheels turn half of
        // steeringAngle.
        float steeringAngle = this.steeringAngle * inverseSpeedRate;
        // The steering wheel turns 5 degrees per degree of steering, clamped to ±30; full steering
        // of 15 at low speed hits the clamp.
        Quaternion targetSteeringRotation = Quaternion.Euler(steeringTransform.localEulerAngles.x, steeringTransform.localEulerAngles.y, Mathf.Clamp(steeringAngle * -5, -30, 30));
        steeringTransform.localRotation = Quaternion.Lerp(steeringTransform.localRotation, targetSteeringRotation, Time.deltaTime * 10);

        // Only containers 0 and 1 steer; container 1 is turned 180 degrees on top of that.
        wheelContainers[0].localEulerAngles = new Vector3(0, steeringAngle, 0);
        wheelContainers[1].localEulerAngles = new Vector3(0, steeringAngle + 180, 0);

        // Wheel spin per frame grows with speed; even indices spin one way and odd indices the
        // other.
        Vector3 wheelsRotation = Vector3.right * (currentSpeed * Time.deltaTime * Mathf.Rad2Deg);
        Vector3 rWheelsRotation = Vector3.left * (currentSpeed * Time.deltaTime * Mathf.Rad2Deg);
        for (int i = 0; i < wheels.Length; i++)
        {
            if (i == 0 || i == 2)
            {
                wheels[i].Rotate(wheelsRotation);
            }
            else
            {
                wheels[i].Rotate(rWheelsRotation);
            }
        }

        // The shake curve is sampled by the fraction of the level travelled, so the bump pattern
        // repeats each lap.
        float shakingValue = shakingCurve.Evaluate(carTransform.position.z / totalRoadLength);
        bodyTransform.localPosition = new Vector3(bodyTransform.localPosition.x, shakingValue, bodyTransform.localPosition.z);

        // Opponent cars skip blink, lane and wrap handling because their position comes from
        // recorded data.
        if(carType != CarType.OPPONENT)
        {
            if (carStatus == CarStatus.BLINKING)
            {
                if (currentBlinkDuration > singleBlinkDuration)
                {
                    currentBlinkDuration = 0;
                }
                currentBlinkDuration += Time.deltaTime;
                totalBlinkDuration += Time.deltaTime;
                if (totalBlinkDuration >= invulnerableDuration)
                {
                    MakeVulnerable();
                }
            }

            // The first lane whose center is within 1.875 units wins; if none is, currentLaneIndex
            // keeps its last value.
            for (int i = 0; i < TrafficController.lanePositions.Length; i++)
            {
                if (frontAxle.position.x > trafficController.getPosXForLane(i, frontAxle.position.z) - 1.875f && frontAxle.position.x < trafficController.getPosXForLane(i, frontAxle.position.z) + 1.875f)
                {
                    currentLaneIndex = i;
                    break;
                }
            }

            if(carType == CarType.PLAYER)
            {
                // The player wraps once its front axle is 20 units past the level's end.
                float levelLength = LevelController.instance.levelLength;
                // For example, with a level length of 1000 and the front axle at 1020.5,
                // everything moves back to 20.5 and totalDistance grows by 1000; camera, racers
                // and traffic get the same shift.
                if (frontAxle.position.z >= levelLength + 20)
                {
                    totalDistance += levelLength;
                    frontAxle.position = new Vector3(frontAxle.position.x, frontAxle.position.y, frontAxle.position.z - levelLength);
                    rearAxle.position = new Vector3(rearAxle.position.x, rearAxle.position.y, rearAxle.position.z - levelLength);
                    carTransform.position = new Vector3(carTransform.position.x, carTransform.position.y, carTransform.position.z - levelLength);
                    CameraController.instance.MoveToStart(levelLength);
                    GameController.instance.MoveRacersToStart();
                    trafficController.MoveToStart();

                    // Racing modes other than Elimination place a finish line once the remaining
                    // distance is less than a level.
                    if (ApplicationController.currentGameType == GameType.Racing)
                    {
                        if (RacingController.instance.currentRace.raceMode != RaceMode.Elimination)
                        {
                            // For example, a 5000 race with totalDistance 4000 and level length
                            // 1200 leaves 1000, so the line goes at z = 1000 in the new lap.
                            if (RacingController.instance.currentRace.distance - totalDistance < levelLength)
                            {
                                float finishPosZ = RacingController.instance.currentRace.distance - totalDistance;
                                GameController.instance.showFinishLine(new Vector3(TrafficController.instance.getPosX(finishPosZ), TrafficController.instance.getPosY(finishPosZ), finishPosZ));
                            }
                        }
                    }
                    else if (ApplicationController.currentGameType == GameType.Multiplayer)
                    {
                        // Copying the distance keeps UpdateOpponent's subtraction in step with the
                        // player's lap.
                        GameController.opponentController.totalDistance = totalDistance;

                        // The room's target distance is multiplied by 1000 to compare with
                        // totalDistance, matching the division in getDistance.
                        if (MultiplayerConnection.SelectedRoomType.TargetDistance * 1000 - totalDistance < levelLength)
                        {
                            float finishPosZ = MultiplayerConnection.SelectedRoomType.TargetDistance * 1000 - totalDistance;
                            GameController.instance.showFinishLine(new Vector3(TrafficController.instance.getPosX(finishPosZ), TrafficController.instance.getPosY(finishPosZ), finishPosZ));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends five floats per sample in a fixed order: race clock, x, cumulative z, steering and
    /// score. Anything reading the list must use the same order.
    /// </summary>
    public void RecordData()
    {
        // Samples are spaced at least 0.1 seconds of Time.time apart.
        if (ApplicationController.currentGameType == GameType.Multiplayer && GameController.isRecording && lastPositionSend < Time.time - 0.1f)
        {
            lastPositionSend = Time.time;
            // z has totalDistance added so samples stay comparable across level wraps.
            GameController.multiplayerDataCar.Add(GameController.gameTime);
            GameController.multiplayerDataCar.Add(frontAxle.position.x);
            GameController.multiplayerDataCar.Add(frontAxle.position.z + totalDistance);
            GameController.multiplayerDataCar.Add(steeringAngle);
            GameController.multiplayerDataCar.Add(GameController.selfScore);
        }
    }

    public Vector3 getPosition()
    {
        return carTransform.position;
    }

    public Transform getHeadPivot()
    {
        return headPivot;
    }

    public Transform getCamPivot()
    {
        return camPivot;
    }

    /// <summary>
    /// Cumulative distance in thousands of units; totalDistance 3000 with z 250 gives 3.25.
    /// </summary>
    public float getDistance()
    {
        return (totalDistance + carTransform.position.z) / 1000;
    }

    /// <summary>
    /// A full refill sets nitro to its total; otherwise it adds 10% of the total, capped, so 4.8 of
    /// 5 becomes 5.
    /// </summary>
    public void addNitro(bool full = false)
    {
        if (full)
        {
            nitroTimeLeft = nitroTotalTime;
        }
        else
        {
            // Clamped so repeated rewards never go above nitroTotalTime.
            nitroTimeLeft = Mathf.Min(nitroTimeLeft + nitroTotalTime * 0.1f, nitroTotalTime);
        }
        if (carType == CarType.PLAYER)
        {
            InputController.instance.showNitroButton(true);
        }
    }

    /// <summary>
    /// Turns the skid trails and brake sound on and off with hysteresis.
    /// </summary>
    private void HandleSkid()
    {
        // A skid starts on gas below 40 or on braking at 50 or more.
        if(currentSpeed < 40 && isGasPressed)
        {
            skidBrakeEnabled = true;
        }

        if (currentSpeed >= 50 && isBrakePressed)
        {
            skidBrakeEnabled = true;
        }

        // A running skid continues while gas is held up to 50 or braking continues down to 5.
        // Braking from 80 marks the road until the car drops below 5, and a launch from 20 marks
        // it until speed passes 50.
        if (!((isGasPressed && currentSpeed <= 50) || (isBrakePressed && currentSpeed >= 5)))
        {
            skidBrakeEnabled = false;
        }

        if (skidBrakeEnabled)
        {
            // Trails and sound change only on transitions, so the sound starts once per skid.
            if (!isSkidding)
            {
                isSkidding = true;
                skidLeftTrail.Emit = true;
                skidRightTrail.Emit = true;

                engineSoundController.startBrakeSound();
            }
        }
        else
        {
            if (isSkidding)
            {
                isSkidding = false;
                skidLeftTrail.Emit = false;
                skidRightTrail.Emit = false;

                engineSoundController.endBrakeSound();
            }
        }
    }

    /// <summary>
    /// Switches between interior and exterior views. The exterior's active state also chooses how
    /// fast the car turns in the update loops.
    /// </summary>
    public void CarInterior(bool show = true)
    {
        if (interiorContainer != null)
        {
            interiorContainer.gameObject.SetActive(show);
        }

        if (exteriorContainer != null)
        {
            exteriorContainer.gameObject.SetActive(!show);
        }

        foreach (Transform container in wheelContainers)
        {
            container.gameObject.SetActive(!show);
        }

        // shadowTransform has no null check, so it must be assigned.
        shadowTransform.gameObject.SetActive(!show);
    }

    /// <summary>
    /// Returns the shared box, refreshed on every read with the center raised 0.5, the half extents
    /// and the yaw in radians. A reference kept by a caller changes on the next read.
    /// </summary>
    public CollisionData collisionData
    {
        get
        {
            if (_collisionData != null)
            {
                _collisionData.SetData(carTransform.position + Vector3.up * 0.5f, halfWidth, halfLength, Mathf.Deg2Rad * carTransform.eulerAngles.y);
            }
            else
            {
                _collisionData = new CollisionData(carTransform.position + Vector3.up * 0.5f, halfWidth, halfLength, Mathf.Deg2Rad * carTransform.eulerAngles.y);
            }
            return _collisionData;
        }
    }

    /// <summary>
    /// Keeps the front axle within availableRoadWidth of the road center and handles scraping
    /// against the edge.
    /// </summary>
    private void CheckRoadCollision()
    {
        float roadPositionX = trafficController.getPosX(frontAxle.position.z);
        // frontAxle has no parent after PrepareForGame, so its localPosition in the other branch
        // equals its world position.
        if (frontAxle.position.x > roadPositionX + availableRoadWidth)
        {
            frontAxle.position = new Vector3(roadPositionX + availableRoadWidth, frontAxle.position.y, frontAxle.position.z);

            // While scraping, the rate tracks speed; sparks are emitted at speed / 10 and the
            // volume is speed * 0.005 clamped to 1, so speed 100 gives half volume.
            if (scratchingType == ScratchingType.ROADSIDE)
            {
                scratchingRate = currentSpeed;
                rateSparkParticle(scratchingRate);
                engineSoundController.volumeScratchingSound(Mathf.Clamp01(scratchingRate * 0.005f));
            }
            else
            {
                // HitRoadSide is called before scratchingType changes, so its own guard lets the
                // first contact through.
                HitRoadSide(false);

                scratchingType = ScratchingType.ROADSIDE;
                playSparkParticleAtPos(new Vector3(halfWidth, 0.8f, 1));
                engineSoundController.startScratchingSound();
                scratchingRate = 0;
            }
        }
        else if (frontAxle.localPosition.x < roadPositionX - availableRoadWidth)
        {
            // Mirror of the right-edge case, with sparks on the car's other side.
            frontAxle.position = new Vector3(roadPositionX - availableRoadWidth, frontAxle.position.y, frontAxle.position.z);

            if (scratchingType == ScratchingType.ROADSIDE)
            {
                scratchingRate = currentSpeed;
                rateSparkParticle(scratchingRate);
                engineSoundController.volumeScratchingSound(Mathf.Clamp01(scratchingRate * 0.005f));
            }
            else
            {
                HitRoadSide(true);

                scratchingType = ScratchingType.ROADSIDE;
                playSparkParticleAtPos(new Vector3(-halfWidth, 0.8f, 1));
                engineSoundController.startScratchingSound();
                scratchingRate = 0;
            }
        }
        else
        {
            // Leaving the edge stops the scratch sound and clears the rate.
            if (scratchingType == ScratchingType.ROADSIDE)
            {
                scratchingType = ScratchingType.NONE;
                engineSoundController.endScratchingSound();
                scratchingRate = 0;
            }
        }
    }

    /// <summary>
    /// One-off impact for the first frame of a road-side contact: for the player it shakes the
    /// camera, plays a hit sound and breaks the gas streak.
    /// </summary>
    private void HitRoadSide(bool isLeft)
    {
        if (scratchingType == ScratchingType.ROADSIDE)
        {
            return;
        }

        if (carType == CarType.PLAYER)
        {
            CameraController.instance.ShakeCamera(currentSpeed);
            engineSoundController.playSmallHitSound();
            totalGasDuration = 0;
        }
    }

    /// <summary>
    /// Runs an enter, stay and exit sequence against all active traffic with one shared state. The
    /// first intersecting vehicle in a frame with no ongoing contact gets the enter call; any
    /// others get stay.
    /// </summary>
    private void CheckAICollisions()
    {
        Vector2 colPos;
        CollisionType type;
        bool isColliding = false;
        // Each traffic vehicle is tested against this car's box through collisionData.
        foreach (var aiController in trafficController.activeAI)
        {
            var isIntersection = IntersectionTest.GetCollisionPoint(collisionData, aiController.collisionData, out colPos, out type);
            if (isIntersection)
            {
                isColliding = true;
                if (lastAiCollision == CollisionType.NONE)
                {
                    AIColliderEnter(colPos, type, aiController);
                    lastAiCollision = type;
                }
                else
                {
                    AIColliderStay(new Vector3(colPos.x, 0.5f, colPos.y), type, aiController);
                }
            }
        }

        // Exit fires once, when a frame has no intersection after a contact.
        if (!isColliding && lastAiCollision != CollisionType.NONE)
        {
            lastAiCollision = CollisionType.NONE;
            AIColliderExit();
        }
    }

    /// <summary>
    /// Rewards passing close to traffic at speed, once per pass.
    /// </summary>
    private void CheckAINearMiss()
    {
        bool isNearMissing = false;
        foreach (var aiController in trafficController.activeAI)
        {
            // z offset of the traffic vehicle relative to this car's center, and the gap between
            // their x positions.
            float aiCarPositionZ = aiController.positionZ - carTransform.position.z;
            float aiCarSpeedDifference = currentSpeed - aiController.speed;
            float relativePos = Mathf.Abs(aiController.aiTransform.position.x - carTransform.position.x);

            // A near miss needs this car to be at least 30 faster, in NORMAL state, alongside
            // (within the other vehicle's half length in z) and closer than both half widths plus
            // 1; with half widths of 1 each, centers must be under 3 apart.
            if (aiCarSpeedDifference >= 30
                && carStatus == CarStatus.NORMAL
                && (aiCarPositionZ > -aiController.halfLength && aiCarPositionZ < aiController.halfLength)
                && (relativePos < (halfWidth + aiController.halfWidth + 1.0f)))
            {
                if (canGiveScore)
                {
                    // The refill is full only in Racing Nitro mode; otherwise it is 10% of the
                    // total.
                    addNitro((ApplicationController.currentGameType == GameType.Racing && RacingController.instance.currentRace.raceMode == RaceMode.Nitro));
                    if (carType == CarType.PLAYER)
                    {
                        // The sign passed to the player's near-pass reward is +1 when the traffic
                        // vehicle has the larger x and -1 otherwise.
                        if (aiController.aiTransform.position.x > carTransform.position.x)
                        {
                            GameController.playerMadeNearPass(1f);
                        }
                        else
                        {
                            GameController.playerMadeNearPass(-1f);
                        }
                        MenuSoundController.instance.playFromPool(AudioType.NEAR_PASS);
                    }
                    canGiveScore = false;
                }
                isNearMissing = true;
            }
        }
        // The reward unlocks again only after a frame with no near miss.
        canGiveScore = !isNearMissing;
    }

    /// <summary>
    /// First contact with a traffic vehicle. It acts only in NORMAL state, so hits during a small
    /// hit, crash or blink are ignored.
    /// </summary>
    public void AIColliderEnter(Vector2 collisionPoint, CollisionType collisionType, AIController aiController)
    {
        float speedDiff = currentSpeed - aiController.speed;
        // Front and back hits crash at a speed difference of 50; side hits need 100.
        float speedThreshold = 50;

        if (collisionType == CollisionType.LEFT || collisionType == CollisionType.RIGHT)
        {
            speedThreshold = 100;
        }

        if (carStatus == CarStatus.NORMAL)
        {
            // Any contact with oncoming traffic crashes; same-direction traffic crashes only above
            // the threshold. A side hit 40 faster is a small hit, and a front hit 60 faster is a
            // crash.
            if (!aiController.isSameDirection || speedDiff >= speedThreshold)
            {

                // Crashing ends nitro at once.
                carStatus = CarStatus.CRASHED;
                NitroEnd();

                if (carType == CarType.PLAYER)
                {
                    GameController.instance.playerMadeCrash();
                    CameraController.instance.ShakeCamera(currentSpeed);
                    // In play the player gets a slow-motion realign and a recorded crash; in other
                    // states the car realigns at once.
                    if (GameController.gameStatus == GameStatus.INGAME)
                    {

                        GameController.instance.recordCrash(collisionType, aiController, true);
                        CameraController.instance.SetCrashPosition(collisionType);
                        StartCoroutine(RealignCarCoroutine());
                    }
                    else
                    {
                        RealignCar();
                    }

                }
                else
                {
                    RealignCar();
                }

                // The crash effect is placed at the contact point raised to 0.5.
                GameController.instance.playCrashParticleAtPos(new Vector3(collisionPoint.x, 0.5f, collisionPoint.y), true);
                engineSoundController.playCrashSound();

                // The speed is set after RealignCar, so racers keep it; for oncoming traffic it
                // goes negative until the update loop clamps it at zero. The player's delayed
                // realign later resets it to baseSpeed.
                if (aiController.isSameDirection)
                {
                    currentSpeed = aiController.speed;
                }
                else
                {
                    currentSpeed = -aiController.speed;
                }
            }
            else
            {
                // Side small hits only start the scratch sound; the positional push happens in
                // AIColliderStay.
                if (collisionType == CollisionType.RIGHT)
                {
                    carStatus = CarStatus.SMALL_HIT;
                    if (scratchingType == ScratchingType.NONE)
                    {
                        engineSoundController.startScratchingSound();
                        if (carType == CarType.PLAYER)
                        {
                            CameraController.instance.ShakeCamera(currentSpeed);
                        }
                    }
                }
                else if (collisionType == CollisionType.LEFT)
                {
                    carStatus = CarStatus.SMALL_HIT;
                    if (scratchingType == ScratchingType.NONE)
                    {
                        engineSoundController.startScratchingSound();
                        if (carType == CarType.PLAYER)
                        {
                            CameraController.instance.ShakeCamera(currentSpeed);
                        }
                    }
                }
                else if (collisionType == CollisionType.FRONT)
                {
                    carStatus = CarStatus.SMALL_HIT;
                    Vector3 newPos = frontAxle.position;
                    // The front axle is held back so the body ends behind the vehicle ahead.
                    newPos.z = Mathf.Min(newPos.z, aiController.aiTransform.position.z - aiController.halfLength - axleFrontDistance);
                    frontAxle.position = newPos;
                    // After a front hit, speed drops below the other vehicle's by half the
                    // difference: 80 into 60 gives 50, never below 0.
                    currentSpeed = Mathf.Max(0, Mathf.Min(currentSpeed, aiController.speed - (currentSpeed - aiController.speed) * 0.5f));
                    if (carType == CarType.PLAYER)
                    {
                        CameraController.instance.ShakeCamera(currentSpeed);
                    }
                }
                else if (collisionType == CollisionType.BACK)
                {
                    carStatus = CarStatus.SMALL_HIT;

                    // Hitting the rear of traffic pushes it: it takes this car's speed minus 2,
                    // counts as crashed and shows stop lights.
                    aiController.speed = Mathf.Max(0, currentSpeed - 2);
                    aiController.isCrashed = true;
                    aiController.SwitchStops(true);
                    if (carType == CarType.PLAYER)
                    {
                        CameraController.instance.ShakeCamera(currentSpeed);
                    }

                    // The struck vehicle turns by sign when its x differs by more than 1, and goes
                    // straight otherwise.
                    float distance = carTransform.position.x - aiController.aiTransform.position.x;
                    if (distance > 1)
                    {
                        aiController.yRotation = 1;
                    }
                    else if (distance < -1)
                    {
                        aiController.yRotation = -1;
                    }
                    else
                    {
                        aiController.yRotation = 0;
                    }


                }

                engineSoundController.playSmallHitSound();

                if (carType == CarType.PLAYER)
                {
                    // The player hears the struck vehicle's horn.
                    soundController.playFromPool(aiController.hornType);
                }
            }
        }
    }

    /// <summary>
    /// Ongoing contact with traffic: side contacts keep the car's edge outside the other vehicle
    /// and scrape; front contact holds the car behind.
    /// </summary>
    public void AIColliderStay(Vector3 collisionPos, CollisionType collisionType, AIController aiController)
    {
        if (collisionType == CollisionType.RIGHT)
        {
            // For a RIGHT contact the car's edge is kept at or left of the other vehicle's near
            // edge.
            float newX = aiController.aiTransform.position.x - aiController.halfWidth;
            if (frontAxle.position.x + halfWidth > newX)
            {
                frontAxle.position = new Vector3(newX - halfWidth, frontAxle.position.y, frontAxle.position.z);
            }

            // Strafing is allowed only when steering away from the contact, toward smaller x here
            // and larger x in the LEFT case.
            if (steeringAngle < 0)
            {
                currentStrafeSpeed = 1;
            }
            else
            {
                currentStrafeSpeed = 0;
            }

            scratchingType = ScratchingType.AISIDE;
            // The scrape rate is the speed difference, so matching speeds makes no sparks.
            scratchingRate = Mathf.Abs(currentSpeed - aiController.speed);
            rateSparkParticle(scratchingRate, collisionPos);
            engineSoundController.volumeScratchingSound(Mathf.Clamp01(scratchingRate * 0.005f));

        }
        else if (collisionType == CollisionType.LEFT)
        {
            float newX = aiController.aiTransform.position.x + aiController.halfWidth;
            if (frontAxle.position.x - halfWidth < newX)
            {
                frontAxle.position = new Vector3(newX + halfWidth, frontAxle.position.y, frontAxle.position.z);
            }

            if (steeringAngle > 0)
            {
                currentStrafeSpeed = 1;
            }
            else
            {
                currentStrafeSpeed = 0;
            }

            scratchingType = ScratchingType.AISIDE;
            scratchingRate = Mathf.Abs(currentSpeed - aiController.speed);
            rateSparkParticle(scratchingRate, collisionPos);
            engineSoundController.volumeScratchingSound(Mathf.Clamp01(scratchingRate * 0.005f));
        }
        else if (collisionType == CollisionType.FRONT)
        {
            // Speed is held 1 below the vehicle ahead, and the axle stays behind it.
            currentSpeed = Mathf.Max(0, Mathf.Min(currentSpeed, aiController.speed - 1));
            Vector3 newPos = frontAxle.position;
            newPos.z = Mathf.Min(newPos.z, aiController.aiTransform.position.z - aiController.halfLength - axleFrontDistance);
            frontAxle.position = newPos;
        }
    }

    /// <summary>
    /// Restores strafing and clears the scrape state. Only a SMALL_HIT status goes back to NORMAL;
    /// CRASHED and BLINKING stay.
    /// </summary>
    public void AIColliderExit()
    {
        currentStrafeSpeed = 1;
        if (carStatus == CarStatus.SMALL_HIT)
        {
            carStatus = CarStatus.NORMAL;
        }
        engineSoundController.endScratchingSound();
        scratchingType = ScratchingType.NONE;
        scratchingRate = 0;
    }

    /// <summary>
    /// Same enter, stay and exit handling as CheckAICollisions, but against the racers and the
    /// player car, skipping this car itself.
    /// </summary>
    private void CheckCarCollisions()
    {
        Vector2 colPos;
        CollisionType type;
        bool isColliding = false;
        // The extra last index stands for the player car, so racers also test against the player.
        for (int i = 0; i < GameController.racerControllers.Length + 1; i++)
        {
            CarController carController = null;
            if (i < GameController.racerControllers.Length)
            {
                carController = GameController.racerControllers[i];
            }
            else
            {
                carController = GameController.carController;
            }

            // Skips itself, since every racer and the player appear in the list.
            if (carController != this)
            {
                var isIntersection = IntersectionTest.GetCollisionPoint(collisionData, carController.collisionData, out colPos, out type);
                if (isIntersection)
                {
                    isColliding = true;
                    if (lastCarCollision == CollisionType.NONE)
                    {
                        CarColliderEnter(colPos, type, carController);
                        lastCarCollision = type;
                    }
                    else
                    {
                        CarColliderStay(new Vector3(colPos.x, 0.5f, colPos.y), type, carController);
                    }
                }
            }
        }

        if (!isColliding && lastCarCollision != CollisionType.NONE)
        {
            lastCarCollision = CollisionType.NONE;
            CarColliderExit();
        }
    }

    /// <summary>
    /// Like AIColliderEnter, but direction is not checked: only the speed difference decides a
    /// crash, no crash is recorded, and a back hit only sets SMALL_HIT.
    /// </summary>
    public void CarColliderEnter(Vector2 collisionPoint, CollisionType collisionType, CarController carController)
    {
        float speedDiff = currentSpeed - carController.currentSpeed;
        float speedThreshold = 50;

        if (collisionType == CollisionType.LEFT || collisionType == CollisionType.RIGHT)
        {
            speedThreshold = 100;
        }

        if (carStatus == CarStatus.NORMAL)
        {
            // Front and back hits crash at a difference of 50 and side hits at 100, as with
            // traffic.
            if (speedDiff >= speedThreshold)
            {
                carStatus = CarStatus.CRASHED;
                // Speed matches the other car before the realign; RealignCar then resets only the
                // player's speed.
                currentSpeed = carController.currentSpeed;
                NitroEnd();

                if (carType == CarType.PLAYER)
                {
                    GameController.instance.playerMadeCrash();
                    CameraController.instance.ShakeCamera(currentSpeed);
                    if (GameController.gameStatus == GameStatus.INGAME)
                    {

                        CameraController.instance.SetCrashPosition(collisionType);
                        StartCoroutine(RealignCarCoroutine());
                    }
                    else
                    {
                        RealignCar();
                    }
                }
                else
                {
                    RealignCar();
                }

                GameController.instance.playCrashParticleAtPos(new Vector3(collisionPoint.x, 0.5f, collisionPoint.y), true);
                engineSoundController.playCrashSound();
            }
            else
            {
                // Side small hits start the scratch sound; the push happens in CarColliderStay.
                if (collisionType == CollisionType.RIGHT)
                {
                    carStatus = CarStatus.SMALL_HIT;
                    if (scratchingType == ScratchingType.NONE)
                    {
                        engineSoundController.startScratchingSound();
                        if (carType == CarType.PLAYER)
                        {
                            CameraController.instance.ShakeCamera(currentSpeed);
                        }
                    }
                }
                else if (collisionType == CollisionType.LEFT)
                {
                    carStatus = CarStatus.SMALL_HIT;
                    if (scratchingType == ScratchingType.NONE)
                    {
                        engineSoundController.startScratchingSound();
                        if (carType == CarType.PLAYER)
                        {
                            CameraController.instance.ShakeCamera(currentSpeed);
                        }
                    }
                }
                else if (collisionType == CollisionType.FRONT)
                {
                    carStatus = CarStatus.SMALL_HIT;
                    Vector3 newPos = frontAxle.position;
                    newPos.z = Mathf.Min(newPos.z, carController.carTransform.position.z - carController.halfLength - axleFrontDistance);
                    frontAxle.position = newPos;
                    currentSpeed = Mathf.Max(0, Mathf.Min(currentSpeed, carController.currentSpeed - (currentSpeed - carController.currentSpeed) * 0.5f));
                    if (carType == CarType.PLAYER)
                    {
                        CameraController.instance.ShakeCamera(currentSpeed);
                    }
                }
                else if (collisionType == CollisionType.BACK)
                {
                    // Hitting a car from behind changes only this car's status; the other car is
                    // not slowed.
                    carStatus = CarStatus.SMALL_HIT;
                }

            }
        }
    }

    /// <summary>
    /// Ongoing contact with another race car, handled like AIColliderStay but using that car's
    /// transform, half width and speed.
    /// </summary>
    public void CarColliderStay(Vector3 collisionPos, CollisionType collisionType, CarController carController)
    {
        if (collisionType == CollisionType.RIGHT)
        {
            float newX = carController.carTransform.position.x - carController.halfWidth;
            if (frontAxle.position.x + halfWidth > newX)
            {
                frontAxle.position = new Vector3(newX - halfWidth, frontAxle.position.y, frontAxle.position.z);
            }

            if (steeringAngle < 0)
            {
                currentStrafeSpeed = 1;
            }
            else
            {
                currentStrafeSpeed = 0;
            }

            scratchingType = ScratchingType.AISIDE;
            scratchingRate = Mathf.Abs(currentSpeed - carController.currentSpeed);
            rateSparkParticle(scratchingRate, collisionPos);
            engineSoundController.volumeScratchingSound(Mathf.Clamp01(scratchingRate * 0.005f));
        }
        else if (collisionType == CollisionType.LEFT)
        {
            float newX = carController.carTransform.position.x + carController.halfWidth;
            if (frontAxle.position.x - halfWidth < newX)
            {
                frontAxle.position = new Vector3(newX + halfWidth, frontAxle.position.y, frontAxle.position.z);
            }

            if (steeringAngle > 0)
            {
                currentStrafeSpeed = 1;
            }
            else
            {
                currentStrafeSpeed = 0;
            }

            scratchingType = ScratchingType.AISIDE;
            scratchingRate = Mathf.Abs(currentSpeed - carController.currentSpeed);
            rateSparkParticle(scratchingRate, collisionPos);
            engineSoundController.volumeScratchingSound(Mathf.Clamp01(scratchingRate * 0.005f));
        }
        else if (collisionType == CollisionType.FRONT)
        {
            // Held 1 below the car ahead and kept behind its rear.
            currentSpeed = Mathf.Max(0, Mathf.Min(currentSpeed, carController.currentSpeed - 1));
            Vector3 newPos = frontAxle.position;
            newPos.z = Mathf.Min(newPos.z, carController.carTransform.position.z - carController.halfLength - axleFrontDistance);
            frontAxle.position = newPos;
        }
    }

    /// <summary>
    /// Same reset as AIColliderExit, for car contacts.
    /// </summary>
    public void CarColliderExit()
    {
        currentStrafeSpeed = 1;
        if (carStatus == CarStatus.SMALL_HIT)
        {
            carStatus = CarStatus.NORMAL;
        }
        engineSoundController.endScratchingSound();
        scratchingType = ScratchingType.NONE;
        scratchingRate = 0;
    }

    /// <summary>
    /// Blocks acceleration and further shifts while currentRPM falls to the new gear's value. Just
    /// after an upshift the speed sits at the bottom of the new band, so the target is about 4000
    /// while currentRPM is near 6000.
    /// </summary>
    private IEnumerator GearUp(float newRPM)
    {
        isChangingGear = true;

        PlayMuzzle();
        // Steps once per physics step until the target is reached; ResetCar's StopAllCoroutines
        // also ends it.
        while (currentRPM > newRPM)
        {
            currentRPM = currentRPM - cachedCarData.upgradedAcceleration * Time.deltaTime * 0.01f;
            yield return new WaitForFixedUpdate();
        }
        isChangingGear = false;
    }

    /// <summary>
    /// Same as GearUp, but currentRPM rises to the lower gear's value, at 200 times the per-step
    /// rate GearUp uses.
    /// </summary>
    private IEnumerator GearDown(float newRPM)
    {
        isChangingGear = true;
        PlayMuzzle();

        // The shift ends only when currentRPM reaches the target.
        while (currentRPM < newRPM)
        {
            currentRPM = currentRPM + cachedCarData.upgradedAcceleration * Time.deltaTime * 2;
            yield return new WaitForFixedUpdate();
        }
        isChangingGear = false;
    }

    /// <summary>
    /// Muzzle flash and sound are skipped at quality level 0.
    /// </summary>
    private void PlayMuzzle()
    {
        if (DataController.instance.qualityLevel > 0)
        {
            engineSoundController.playMuzzleSound();
            for (int i = 0; i < muzzleParticleSystems.Length; i++)
            {
                muzzleParticleSystems[i].Play();
            }
        }
    }

    /// <summary>
    /// Maps speed within the current gear's band to engine RPM.
    /// </summary>
    private float RpmForSpeed()
    {
        float ret = 1000;
        if (currentGear == 1)
        {
            // Gear 1 spans 1000 to 6000 RPM across its band.
            ret = 1000 + (currentSpeed - speedAtGears[currentGear - 1]) / (speedAtGears[currentGear] - speedAtGears[currentGear - 1]) * 5000;
        }
        else if (currentGear > 1)
        {
            // Higher gears span 4000 to 6000 RPM; with the example table, gear 3 at speed 90 gives
            // 4000 + 18 / 36 * 2000 = 5000.
            ret = 4000 + (currentSpeed - speedAtGears[currentGear - 1]) / (speedAtGears[currentGear] - speedAtGears[currentGear - 1]) * 2000;
        }
        // Speeds past the band give more than 6000, up to the 10000 clamp; top gear at 220 on the
        // example table gives about 6714.
        ret = Mathf.Clamp(ret, 1000, 10000);

        return ret;
    }

    /// <summary>
    /// AI driving: pedals and steering come from targetSpeed and targetLaneIndex, and the speed and
    /// axle physics match UpdatePlayer apart from the differences noted here.
    /// </summary>
    private void UpdateRacer()
    {
        float inverseSpeedRate = Mathf.Clamp(50f / currentSpeed, 0.01f, 1);
        float speedRate = Mathf.Clamp(currentSpeed / 100, 0, 1);
        float speedUpMultiplier = Mathf.Clamp(speedRate, 0.5f, 1) * Time.deltaTime * 100;

        if (GameController.gameStatus == GameStatus.INGAME)
        {
            // Gas below the target and brake when more than 20 above it; in between the racer
            // coasts, which gives a dead band.
            if (targetSpeed > currentSpeed)
            {
                GasPressed();
                BrakeReleased();
            }
            else if (targetSpeed < currentSpeed - 20)
            {
                // Braking also ends nitro through BrakePressed.
                BrakePressed();
            }
            else
            {
                GasReleased();
            }


            // Steers toward the target lane's center at the front axle's z, moving the angle
            // toward ±10 at 20 per second while more than 1 unit off.
            float targetPosX = trafficController.getPosXForLane(targetLaneIndex, frontAxle.position.z);
            if (targetPosX - 1 > frontAxle.position.x)
            {
                steeringAngle = Mathf.MoveTowards(steeringAngle, 10, Time.deltaTime * 20);
            }
            else if (targetPosX + 1 < frontAxle.position.x)
            {
                steeringAngle = Mathf.MoveTowards(steeringAngle, -10, Time.deltaTime * 20);
            }
            else
            {
                // Within 1 unit the wheel re-centers faster and the lane change counts as done.
                steeringAngle = Mathf.MoveTowards(steeringAngle, 0, Time.deltaTime * 30);
                isSwitchingLane = false;
            }

            if (isBrakePressed)
            {
                if (scratchingType == ScratchingType.ROADSIDE)
                {
                    currentSpeed -= speedUpMultiplier * 2f;
                }
                else
                {
                    currentSpeed -= speedUpMultiplier;
                }

            }
            else if (isGasPressed || isNitroDown)
            {
                if (scratchingType == ScratchingType.ROADSIDE && currentSpeed > baseSpeed)
                {
                    currentSpeed -= speedUpMultiplier;
                }

                if (isNitroDown)
                {
                    if (isNitroActive)
                    {
                        nitroMultiplier = Mathf.Lerp(nitroMultiplier, 3, Time.deltaTime * 30);
                    }
                    else
                    {
                        nitroCharge -= Time.deltaTime * System.Math.Min(currentSpeed * 0.2f, 10);
                        nitroMultiplier = nitroCharge;
                    }
                }
                else
                {
                    nitroMultiplier = Mathf.Lerp(nitroMultiplier, 1, Time.deltaTime * 5);
                }
                if (!isChangingGear)
                {
                    currentSpeed += Time.deltaTime * accelerationAtGears[currentGear] * cachedCarData.upgradedAcceleration * nitroMultiplier;
                    if (isNitroActive)
                    {
                        currentSpeed = Mathf.Min(currentSpeed, cachedCarData.upgradedTopSpeed * 1.1f);
                    }
                    else if (currentSpeed > cachedCarData.upgradedTopSpeed)
                    {
                        // Above top speed without nitro, racers shed 10 per second, half the
                        // player's rate.
                        currentSpeed -= Time.deltaTime * 10;
                    }
                }
            }
            else
            {
                if (!isChangingGear && currentSpeed > 0)
                {
                    if (scratchingType == ScratchingType.NONE)
                    {
                        currentSpeed -= Time.deltaTime * 10;
                    }
                    else
                    {
                        currentSpeed -= Time.deltaTime * scratchingRate;
                    }
                }
            }
        }
        // Unlike the player, the zero floor applies outside INGAME too.
        currentSpeed = Mathf.Max(currentSpeed, 0);

        if (!isChangingGear)
        {
            if (currentSpeed > speedAtGears[currentGear] && currentGear < maxEngineGear)
            {
                currentGear++;
                StartCoroutine(GearUp(RpmForSpeed()));
            }
            if (currentSpeed < (speedAtGears[currentGear - 1] - 20) && currentGear > 1)
            {
                currentGear--;
                StartCoroutine(GearDown(RpmForSpeed()));
            }

            currentRPM = RpmForSpeed();

            if (currentSpeed > 0)
            {
                float accelerationStepValue = Mathf.Clamp01(currentSpeed * 0.333f);
                if (isNitroDown)
                {
                    acceleration = Mathf.Lerp(acceleration, (isNitroActive ? 1 : -0.30f) * accelerationStepValue, Time.deltaTime * 30);
                }
                else if (isGasPressed)
                {
                    acceleration = Mathf.Lerp(acceleration, 0.50f * accelerationStepValue, Time.deltaTime * 25);
                }
                else if (isBrakePressed)
                {
                    acceleration = Mathf.Lerp(acceleration, -0.75f * accelerationStepValue, Time.deltaTime * 50);
                }
                else
                {
                    acceleration = Mathf.Lerp(acceleration, 0, Time.deltaTime * 5);
                }
            }
            else
            {
                acceleration = Mathf.Lerp(acceleration, 0, Time.deltaTime * 5);
            }
        }
        else
        {
            acceleration = 0;
        }

        engineSoundController.setCarEngineSoundPitch(currentRPM / maxRPM, currentGear, isGasPressed && !isChangingGear, nitroMultiplier);
        float rotationMultiplier = Mathf.Min(currentSpeed / 100, 1);

        frontAxle.Translate(currentStrafeSpeed * rotationMultiplier * steeringAngle * Time.deltaTime, 0, currentSpeed * speedFactor * Time.deltaTime, Space.Self);
        frontAxle.position = new Vector3(frontAxle.position.x, LevelController.instance.getPosY(frontAxle.position.z), frontAxle.position.z);
        rearAxle.LookAt(frontAxle);
        Vector3 rearAxlePosition = rearAxle.rotation * new Vector3(0, 0, -axleDistance) + frontAxle.position;
        rearAxlePosition.y = LevelController.instance.getPosY(rearAxlePosition.z);
        rearAxle.position = rearAxlePosition;
        zRotationAngle = Mathf.Lerp(zRotationAngle, targetZRotationAngle, Time.deltaTime * 10);
        targetRotation = Quaternion.Euler(acceleration * -wobbleFactor, 0, zRotationAngle);
        bodyTransform.localRotation = Quaternion.Lerp(bodyTransform.localRotation, targetRotation, Time.deltaTime * 10);
        carTransform.position = (frontAxle.position + rearAxlePosition) / 2;

        if (exteriorContainer.gameObject.activeSelf)
        {
            carTransform.rotation = Quaternion.Lerp(carTransform.rotation, Quaternion.LookRotation(frontAxle.position - carTransform.position), Time.deltaTime * 20);
        }
        else
        {
            carTransform.rotation = Quaternion.Lerp(carTransform.rotation, Quaternion.LookRotation(frontAxle.position - carTransform.position), Time.deltaTime * 10 * inverseSpeedRate);
        }

        if (Mathf.Abs(steeringAngle - oldSteeringAngle) > 0.1f)
        {
            // Racers roll five times as much as the player, up to ±5 degrees.
            targetZRotationAngle = Mathf.Clamp((steeringAngle - oldSteeringAngle) * speedRate * wobbleFactor * 10, -5, 5);
        }
        else
        {
            targetZRotationAngle = 0;
        }
        oldSteeringAngle = steeringAngle;

        // Target speed is set before the lane choice, so the isSwitchingLane value it sees is from
        // the previous frame.
        CheckFrontCar();
        HandleLaneChange();

        // In Racing mode a racer more than 200 units ahead of the player drops its target to half
        // top speed; this runs after CheckFrontCar and takes effect next frame.
        if (ApplicationController.currentGameType == GameType.Racing)
        {
            if (carTransform.position.z > playerTransform.position.z + 200)
            {
                targetSpeed = cachedCarData.upgradedTopSpeed * 0.5f;
            }
        }

        Vector3 carPos = carTransform.position;
        float dynamicSpeed = currentSpeed * Time.deltaTime * speedFactor;
        carPos.z += dynamicSpeed;

        carPos.y = trafficController.getPosY(carPos.z);

        // Racers share the player's post-move checks but skip score, statistics and recording.
        SetDrivingDynamics(inverseSpeedRate);
        CheckRoadCollision();
        CheckAICollisions();
        CheckCarCollisions();
        CheckAINearMiss();
        HandleSkid();
    }

    private void DrawDebugLines(Transform trans, float distanceToFrontCar, Color color)
    {
        Vector3 carPos = trans.position;
        Vector3 frontCarPos = trans.position + trans.forward * distanceToFrontCar;
        float yPos = 0.3f;
        yPos = color.r * 0.1f;
        yPos = color.g * 0.1f;
        yPos = color.b * 0.1f;
        carPos.y = yPos;
        frontCarPos.y = yPos;
        Debug.DrawLine(carPos, frontCarPos, color);
    }

    /// <summary>
    /// Picks the racer's target speed from difficulty and the vehicle ahead, and may fire nitro.
    /// </summary>
    private void CheckFrontCar()
    {
        float distanceToFrontCar = 0;
        // Difficulty 0.5 or more cruises at top speed; below that at top speed times (difficulty +
        // 0.4), so 0.3 gives 70%.
        if (raceDifficulty >= 0.5f)
        {
            targetSpeed = cachedCarData.upgradedTopSpeed;
        }
        else
        {
            targetSpeed = cachedCarData.upgradedTopSpeed * (raceDifficulty + 0.4f);
        }

        float frontCarSpeed;
        float frontCarPosZ;
        bool isTherePoliceCar;
        // The traffic controller reports the next vehicle ahead, if any, with its z and speed.
        if (trafficController.getNextCar(this, out frontCarPosZ, out frontCarSpeed, out isTherePoliceCar))
        {

            // The gap is measured from this car's front end.
            distanceToFrontCar = frontCarPosZ - carTransform.position.z - halfLength;
            // The closing speed, clamped to 2..50, also serves as the gap at which the racer
            // matches speed.
            float speedDifference = Mathf.Clamp(currentSpeed - frontCarSpeed, 2, 50);

            if (distanceToFrontCar < 100)
            {
                // Nearly touching, the racer targets half the front vehicle's speed unless it is
                // changing lanes.
                if (distanceToFrontCar < 1)
                {
                    if (frontCarSpeed <= currentSpeed && !isSwitchingLane)
                    {
                        float newTargetSpeed = frontCarSpeed * 0.5f;
                        if (newTargetSpeed <= currentSpeed)
                        {
                            targetSpeed = newTargetSpeed;
                        }
                    }
                }
                else if (distanceToFrontCar < speedDifference)
                {
                    // Within the closing-speed gap (for example 30 faster and 20 away), the racer
                    // matches the vehicle ahead.
                    if (frontCarSpeed <= currentSpeed && !isSwitchingLane)
                    {
                        targetSpeed = frontCarSpeed;
                    }
                }
            }
            else
            {
                // With more than 100 units clear, racers above difficulty 0.7 fire nitro.
                if (raceDifficulty > 0.7f && !isNitroDown)
                {
                    NitroPressed();
                }
            }
        }
        else
        {
            // With nothing ahead, nitro waits for a random moment in the first second of the race
            // clock; after that the test always passes.
            if (GameController.gameTime > UnityEngine.Random.Range(0f, 1f))
            {
                if (raceDifficulty > 0.7f && !isNitroDown)
                {
                    NitroPressed();
                }
            }
        }

        // Keeps the target within 0 to top speed whatever branch set it.
        targetSpeed = Mathf.Clamp(targetSpeed, 0, cachedCarData.upgradedTopSpeed);
    }

    /// <summary>
    /// Takes the lane the traffic controller picks for this car and marks a change when it differs
    /// from the current lane.
    /// </summary>
    private void HandleLaneChange()
    {
        targetLaneIndex = trafficController.findBestLaneForSpeed(this);

        // The flag is cleared in UpdateRacer once the car is within 1 unit of the target lane.
        if (currentLaneIndex != targetLaneIndex)
        {
            isSwitchingLane = true;
        }
    }

    /// <summary>
    /// Applies the same shift back by one level length that the player's wrap applies to itself,
    /// adding it to totalDistance so cumulative progress is kept.
    /// </summary>
    public void MoveToStart()
    {
        float levelLength = LevelController.instance.levelLength;
        totalDistance += levelLength;
        frontAxle.position = new Vector3(frontAxle.position.x, frontAxle.position.y, frontAxle.position.z - levelLength);
        rearAxle.position = new Vector3(rearAxle.position.x, rearAxle.position.y, rearAxle.position.z - levelLength);
        carTransform.position = new Vector3(carTransform.position.x, carTransform.position.y, carTransform.position.z - levelLength);
    }

    
}

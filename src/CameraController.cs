/*
 * Drives the gameplay camera for a car moving along the z axis, switching between hood, interior,
 * back and top views. Start binds the car, the post-effects and the level data, then ChangeCamera
 * picks the settings entry that matches the stored camera mode and either parents the camera to
 * the car or frees it. Each Update derives shake, field of view, color grading and tilt-shift blur
 * from the car's nitro, skid, scratch and speed state. It then either follows the car or, after a
 * crash, holds the crash pose set by SetCrashPosition. ShakeCamera runs a short coroutine on the
 * shared shakePosition, and GameRestarted stops that coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Returns the cached instance, searching the scene only when nothing has been cached yet;
    /// Start overwrites the cache with itself.
    /// </summary>
    public static CameraController instance
    {
        get
        {
            if (CameraController._instance == null)
            {
                CameraController._instance = UnityEngine.Object.FindObjectOfType<CameraController>();
            }
            return CameraController._instance;
        }
    }

    private void Start()
    {
        CameraController._instance = this;
        // The car comes from GameController when one exists and otherwise from ScenarioController;
        // its front axle is the point the camera follows and looks at.
        if (GameController.instance != null)
        {
            this.carController = GameController.carController;
        }
        else
        {
            this.carController = ScenarioController.carController;
        }
        this.carTransform = this.carController.frontAxle;
        this.mobileColorGrading = base.GetComponent<MobileColorGrading>();
        this.tiltShiftHdr = base.GetComponent<TiltShiftHdr>();
        // The inspector's vertical shake curve is replaced by the level's own curve, and the level
        // length turns the car's z into the 0..1 curve time that Update uses.
        this.cameraShakeCurveY = LevelController.instance.shakingCurve;
        this.totalRoadLength = LevelController.instance.levelLength;
        this.ChangeCamera(true);
        this.camTransform = base.transform;
        // These defaults are read from the component after the first ChangeCamera and replace the
        // field initializers, so the non-nitro target each frame is the grading the scene was set
        // up with.
        this.defaultColorGradingB = this.mobileColorGrading.B;
        this.defaultColorGradingContrast = this.mobileColorGrading.Contrast;
        this.defaultColorGradingVignette = this.mobileColorGrading.vignetteIntensity;
        // At night the nitro look uses a softer contrast and vignette (1.3 and 0.35 instead of 2
        // and 0.5).
        if (ApplicationController.currentWeatherType == WeatherType.Night)
        {
            this.nitroColorGradingB = 100f;
            this.nitroColorGradingContrast = 1.3f;
            this.nitroColorGradingVignette = 0.35f;
        }
        // ResetCamera reapplies the mode without moving the camera or touching the field of view.
        this.ResetCamera();
    }

    private void GameRestarted()
    {
        // Stops a running ShakeCameraAnim started by ShakeCamera; the field is cleared so the next
        // restart skips the stop unless a new shake has begun.
        if (this.cameraEnumerator != null)
        {
            base.StopCoroutine(this.cameraEnumerator);
            this.cameraEnumerator = null;
        }
    }

    public void ShowLightning(bool state)
    {
        this.lightning.SetActive(state);
    }

    public void ShowWaterDrops(bool state)
    {
        this.waterDrops.SetActive(state);
    }

    public void ShowSnowDrops(bool state)
    {
        this.snowDrops.SetActive(state);
    }

    /// <summary>
    /// In interior view crashPosition is a local offset from the cam pivot that Update eases
    /// toward, and its x also sets the crash yaw (x * 50, so a left hit at -0.15 turns -7.5
    /// degrees). Every other view uses world x and y with z relative to the car, so the camera
    /// jumps beside the car at once.
    /// </summary>
    public void SetCrashPosition(CollisionType collType)
    {
        if (this.currentCameraSettings.mode == CameraMode.INTERIOR)
        {
            if (collType == CollisionType.LEFT)
            {
                this.crashPosition = new Vector3(-0.15f, 0f, 0.4f);
            }
            else if (collType == CollisionType.RIGHT)
            {
                this.crashPosition = new Vector3(0.15f, 0f, 0.4f);
            }
            else
            {
                this.crashPosition = new Vector3(0f, 0f, 0.3f);
            }
        }
        else
        {
            if (collType == CollisionType.LEFT)
            {
                this.crashPosition = new Vector3(5f, 6f, 0f);
            }
            else if (collType == CollisionType.RIGHT)
            {
                this.crashPosition = new Vector3(-5f, 6f, 0f);
            }
            else
            {
                this.crashPosition = new Vector3(6f, 7f, -2f);
            }
            // The hood view leaves the camera parented to the head pivot, so it is detached and
            // the car is switched out of interior display before the camera is placed in world
            // space.
            if (this.camTransform.parent != null)
            {
                this.camTransform.SetParent(null);
                this.carController.CarInterior(false);
            }
            // Example: a right-side hit with the axle at z 200 puts the camera at (-5, 6, 200),
            // looking at the axle.
            this.camTransform.position = new Vector3(this.crashPosition.x, this.crashPosition.y, this.crashPosition.z + this.carTransform.position.z);
            this.camTransform.LookAt(this.carTransform);
        }
    }

    public void CameraSettingsChanged()
    {
        this.ChangeCamera(true);
    }

    /// <summary>
    /// With resetPos true it also snaps the field of view to the settings value and, for the chase
    /// views, places the camera behind the car; with false it only reselects the mode and the
    /// parent.
    /// </summary>
    private void ChangeCamera(bool resetPos)
    {
        this.camTransform = base.transform;
		
		// Each call reapplies the current weather: the fog color fills the camera background, and
		// the weather's sky light is moved under the skybox and shown only when that weather has
		// lights on. The skybox is kept unparented so Update can move it freely.
		WeatherData weatherForType = LevelController.instance.getWeatherForType(ApplicationController.currentWeatherType);
		cam.backgroundColor = weatherForType.fogColor;
		weatherForType.skyLight.parent = skyboxGO.transform;
        weatherForType.skyLight.gameObject.SetActive(weatherForType.isLightsOpen);
        skyboxGO.transform.parent = null;

        if (this.tiltShiftHdr.enabled)
        {
            this.tiltShiftHdr.blurSize = 0f;
        }
        // The last entry whose mode matches the stored camera mode wins; if none matches, the
        // previous selection stays.
        foreach (CameraSettings cameraSettings in this.cameraSettings)
        {
            if (cameraSettings.mode == DataController.instance.cameraMode)
            {
                this.currentCameraSettings = cameraSettings;
            }
        }
        // Hood and interior parent the camera to a pivot on the car and zero its local pose on
        // reset, so the offsets in Update are relative to that pivot.
        if (this.currentCameraSettings.mode == CameraMode.HOOD)
        {
            this.camTransform.SetParent(this.carController.getHeadPivot());
            this.carController.CarInterior(true);
            if (resetPos)
            {
                this.camTransform.localPosition = Vector3.zero;
                this.camTransform.localRotation = Quaternion.identity;
            }
        }
        else if (this.currentCameraSettings.mode == CameraMode.INTERIOR)
        {
            this.camTransform.SetParent(this.carController.getCamPivot());
            this.carController.CarInterior(true);
            if (resetPos)
            {
                this.camTransform.localPosition = Vector3.zero;
                this.camTransform.localRotation = Quaternion.identity;
            }
        }
        else if (this.currentCameraSettings.mode == CameraMode.BACK)
        {
            // The back view sits at height 1.9 and distance 7; every other mode, top included,
            // uses 2.3 and 9.
            this.camTransform.SetParent(null);
            this.carController.CarInterior(false);
            this.cameraHeight = 1.9f;
            this.cameraDistance = 7f;
        }
        else
        {
            this.camTransform.SetParent(null);
            this.carController.CarInterior(false);
            this.cameraHeight = 2.3f;
            this.cameraDistance = 9f;
        }
        if (resetPos)
        {
            this.cam.fieldOfView = (this.camFieldofView = this.currentCameraSettings.fov);
            if (this.currentCameraSettings.mode == CameraMode.TOP || this.currentCameraSettings.mode == CameraMode.BACK)
            {
                // Example: with the axle at (0, 0.5, 100), back view and no steering, the camera
                // goes to (0, 2.4, 93), aimed one unit above the axle.
                Vector3 startPosition = this.carTransform.position + Vector3.forward * -this.cameraDistance;
                this.camTransform.position = new Vector3(startPosition.x + this.carController.steeringAngle * 0.01f, this.carTransform.position.y + this.cameraHeight, startPosition.z);
                this.camTransform.LookAt(this.carTransform.position + Vector3.up);
            }
        }
    }

    private void Update()
    {
        // Advances the horizontal shake curve time by 0.1 per second and wraps it at 1, so
        // cameraShakeCurveX repeats every ten seconds.
        this.shakeAnimationTime += Time.deltaTime * 0.1f;
        if (this.shakeAnimationTime > 1f)
        {
            this.shakeAnimationTime = 0f;
        }
        // Smooths the negated car acceleration; it pitches the camera and, in chase views, pulls
        // the camera back along z while the car speeds up.
        this.acceleration = Mathf.Lerp(this.acceleration, -this.carController.acceleration, Time.deltaTime * 5f);
        // The grading and blur targets reset to their defaults every frame and only the branches
        // below override them, so they ease back once nitro ends.
        this.colorGradingB = this.defaultColorGradingB;
        this.colorGradingContrast = this.defaultColorGradingContrast;
        this.colorGradingVignette = this.defaultColorGradingVignette;
        this.nitroBlur = 0f;
        float shakeFactor = 0f;
        float fovFactor = 1f;
        // Nitro takes priority over skidding. Active nitro gives the nitro grading, full nitro
        // blur, a 5% wider view and a light shake; nitro held but not active narrows the view by
        // 5% and gives no shake. Skidding while braking narrows the view by 10% with a light
        // shake, skidding without braking shakes hardest, and normal driving gets a faint shake.
        if (this.carController.isNitroDown)
        {
            if (this.carController.isNitroActive)
            {
                this.colorGradingB = this.nitroColorGradingB;
                this.colorGradingContrast = this.nitroColorGradingContrast;
                this.colorGradingVignette = this.nitroColorGradingVignette;
                shakeFactor = 4E-05f;
                fovFactor = 1.05f;
                this.nitroBlur = 1f;
            }
            else
            {
                fovFactor = 0.95f;
            }
        }
        else if (this.carController.isSkidding)
        {
            if (this.carController.isBrakePressed)
            {
                shakeFactor = 4E-05f;
                fovFactor = 0.9f;
            }
            else
            {
                shakeFactor = 0.00015f;
            }
        }
        else
        {
            shakeFactor = 5E-06f;
        }
        if (this.carController.scratchingType != ScratchingType.NONE)
        {
            // Scratching adds up to 0.0001 more, reached at a scratching rate of 0.01.
            shakeFactor += Mathf.Clamp(this.carController.scratchingRate * 0.01f, 0f, 0.0001f);
        }
        this.camFieldofView = this.currentCameraSettings.fov * fovFactor;
        // Speed above 100 adds no more shake; for example, a skid without braking at speed 120
        // gives 100 * 0.00015 = 0.015 units.
        this.shakeIntensity = Mathf.Clamp(this.carController.currentSpeed, 0f, 100f) * shakeFactor;
        if (this.tiltShiftHdr.enabled)
        {
            if (this.currentCameraSettings.mode != CameraMode.INTERIOR)
            {
                // Blur grows with speed and saturates at 150, so speed 75 gives 0.5; in interior
                // view the blur is left unchanged.
                this.tiltShiftHdr.blurSize = Mathf.Clamp01(this.carController.currentSpeed / 150f);
            }
            this.tiltShiftHdr.nitro = Mathf.Lerp(this.tiltShiftHdr.nitro, this.nitroBlur, Time.deltaTime * 10f);
        }
        if (this.mobileColorGrading.enabled)
        {
            this.mobileColorGrading.Contrast = Mathf.Lerp(this.mobileColorGrading.Contrast, this.colorGradingContrast, Time.deltaTime * 10f);
            this.mobileColorGrading.B = Mathf.Lerp(this.mobileColorGrading.B, this.colorGradingB, Time.deltaTime * 10f);
            this.mobileColorGrading.vignetteIntensity = Mathf.Lerp(this.mobileColorGrading.vignetteIntensity, this.colorGradingVignette, Time.deltaTime * 10f);
        }
        if (this.carController.carStatus != CarStatus.CRASHED)
        {
            // The position shake eases quickly toward a fresh random offset each frame, with three
            // times the range vertically; the rotation shake is a new random tilt of up to five
            // times the intensity, in degrees.
            this.shakePosition = Vector3.Lerp(this.shakePosition, new Vector3(UnityEngine.Random.Range(-this.shakeIntensity, this.shakeIntensity), UnityEngine.Random.Range(-this.shakeIntensity * 3f, this.shakeIntensity * 3f), 0f), Time.deltaTime * 75f);
            this.shakeRotation = new Vector3(UnityEngine.Random.Range(-this.shakeIntensity, this.shakeIntensity), UnityEngine.Random.Range(-this.shakeIntensity, this.shakeIntensity), 0f) * 5f;
            // The x offset loops on the ten-second cycle; the y offset follows the level curve
            // sampled at the car's fraction of the road length, halved.
            Vector3 curveOffset = new Vector3(this.cameraShakeCurveX.Evaluate(this.shakeAnimationTime), this.cameraShakeCurveY.Evaluate(this.carController.getPosition().z / this.totalRoadLength) * 0.5f, 0f);
            if (this.currentCameraSettings.mode == CameraMode.HOOD)
            {
                // The hood view also moves along local z with acceleration, which the interior
                // view leaves out; both shift sideways and tilt with steering and acceleration.
                this.targetPosition = new Vector3(this.carController.steeringAngle * -0.003f, 0f, this.acceleration * 0.4f) + this.shakePosition + curveOffset;
                this.targetRotation = Quaternion.Euler(this.acceleration * 4f, this.carController.steeringAngle * -0.1f, this.carController.steeringAngle * -0.05f);
                this.camTransform.localPosition = Vector3.Lerp(this.camTransform.localPosition, this.targetPosition, Time.deltaTime * 10f);
                this.camTransform.localRotation = Quaternion.Lerp(this.camTransform.localRotation, this.targetRotation, Time.deltaTime * 10f);
            }
            else if (this.currentCameraSettings.mode == CameraMode.INTERIOR)
            {
                this.targetPosition = new Vector3(this.carController.steeringAngle * -0.003f, 0f, 0f) + this.shakePosition + curveOffset;
                this.targetRotation = Quaternion.Euler(this.acceleration * 4f, this.carController.steeringAngle * -0.1f, this.carController.steeringAngle * -0.05f);
                this.camTransform.localPosition = Vector3.Lerp(this.camTransform.localPosition, this.targetPosition, Time.deltaTime * 10f);
                this.camTransform.localRotation = Quaternion.Lerp(this.camTransform.localRotation, this.targetRotation, Time.deltaTime * 10f);
            }
            else
            {
                // Chase views are set in world space: a fixed distance behind the axle, shifted
                // sideways by steering, raised by cameraHeight and moved along z by the smoothed
                // acceleration; the curve offset is not applied here.
                this.targetRotation = Quaternion.Euler(7f + this.acceleration * 3f, 0f, this.carController.steeringAngle * -0.05f);
                this.targetPosition = this.carTransform.position - Vector3.forward * this.cameraDistance + this.shakePosition;
                this.camTransform.localRotation = Quaternion.Lerp(this.camTransform.localRotation, this.targetRotation, Time.deltaTime * 10f);
                this.camTransform.position = new Vector3(this.targetPosition.x + this.carController.steeringAngle * 0.01f, this.carTransform.position.y + this.cameraHeight, this.targetPosition.z + this.acceleration);
            }
            // Added after the smoothing, so the rotation shake is not damped.
            this.camTransform.localEulerAngles += this.shakeRotation;
            // The field of view eases toward its target only while the two differ by more than
            // 0.01, with two Lerp steps per frame.
            if (Mathf.Abs(this.cam.fieldOfView - this.camFieldofView) > 0.01f)
            {
                this.cam.fieldOfView = Mathf.Lerp(this.cam.fieldOfView, this.camFieldofView, Time.deltaTime * 2f);
                this.cam.fieldOfView = Mathf.Lerp(this.cam.fieldOfView, this.camFieldofView, Time.deltaTime * 2f);
            }
        }
        else
        {
            // After a crash the grading snaps to a dark, high-contrast look and all tilt-shift
            // blur is cleared at once instead of easing.
            if (this.mobileColorGrading.enabled)
            {
                this.colorGradingB = -50f;
                this.colorGradingContrast = 2f;
                this.colorGradingVignette = 0.5f;
                this.mobileColorGrading.Contrast = this.colorGradingContrast;
                this.mobileColorGrading.B = this.colorGradingB;
                this.mobileColorGrading.vignetteIntensity = this.colorGradingVignette;
            }
            if (this.tiltShiftHdr.enabled)
            {
                this.nitroBlur = 0f;
                this.tiltShiftHdr.blurSize = 0f;
                this.tiltShiftHdr.nitro = 0f;
            }
            if (this.currentCameraSettings.mode == CameraMode.INTERIOR)
            {
                this.camTransform.localRotation = Quaternion.Lerp(this.camTransform.localRotation, Quaternion.Euler(20f, this.crashPosition.x * 50f, 0f), Time.deltaTime * 40f);
                this.camTransform.localPosition = Vector3.Lerp(this.camTransform.localPosition, this.crashPosition, Time.deltaTime * 30f);
            }
            else
            {
                // The non-interior crash camera keeps its offset from the car's z and drifts
                // outward, up and forward at 0.5, 0.3 and 2 units per second.
                this.camTransform.position = new Vector3(this.crashPosition.x, this.crashPosition.y, this.crashPosition.z + this.carTransform.position.z);
                this.crashPosition.x = this.crashPosition.x + Time.deltaTime * 0.5f;
                this.crashPosition.y = this.crashPosition.y + Time.deltaTime * 0.3f;
                this.crashPosition.z = this.crashPosition.z + Time.deltaTime * 2f;
            }
        }
        // Every frame, in both branches, the skybox is kept 145 units ahead of the camera along z.
        this.skyboxGO.transform.position = new Vector3(0f, 0f, this.camTransform.position.z + 145f);
    }

    public void ShakeCamera(float carSpeed)
    {
        // Example: speed 80 gives intensity 0.5 and duration 0.4 (0.5 clamped), and speed 40 gives
        // 0.25 for both; intensity stops growing above speed 160 and duration above speed 64.
        float intensity = Mathf.Clamp(carSpeed / 160f, 0.1f, 1f);
        float duration = Mathf.Clamp(carSpeed / 160f, 0.2f, 0.4f);
        // The enumerator is kept so GameRestarted can stop it; a second call replaces the
        // reference to the earlier one.
        base.StartCoroutine(this.cameraEnumerator = this.ShakeCameraAnim(intensity, duration));
    }

    /// <summary>
    /// Repeatedly picks a random offset within ±0.05 scaled by intensity and slides shakePosition
    /// to it over 0.04 seconds, then zeroes shakePosition once the duration has passed.
    /// </summary>
    public IEnumerator ShakeCameraAnim(float intensity, float duration)
    {
        float endTime = Time.time + duration;
        while (Time.time < endTime)
        {
            Vector3 start = this.shakePosition;
            Vector3 endPos = new Vector3(UnityEngine.Random.Range(-0.05f, 0.05f) * intensity, UnityEngine.Random.Range(-0.05f, 0.05f) * intensity, 0f);
            float innerEndTime = Time.time + 0.04f;
            while (Time.time < innerEndTime)
            {
                // The fraction runs from 0 at the start of the segment to 1 at innerEndTime.
                this.shakePosition = Vector3.Lerp(start, endPos, 1f - (innerEndTime - Time.time) / 0.04f);
                yield return new WaitForEndOfFrame();
            }
        }
        this.shakePosition = Vector3.zero;
    }

    public void ResetCamera()
    {
        this.ChangeCamera(false);
    }

    /// <summary>
    /// Moves only the chase views back along z; the views parented to the car move with it.
    /// </summary>
    public void MoveToStart(float distance)
    {
        if (this.currentCameraSettings.mode == CameraMode.TOP || this.currentCameraSettings.mode == CameraMode.BACK)
        {
            this.camTransform.position = new Vector3(this.camTransform.position.x, this.camTransform.position.y, this.camTransform.position.z - distance);
        }
    }

    private void OnEnable()
    {
        // The static events hold a reference to these handlers, so OnDisable removes both to keep
        // a disabled or destroyed camera from being called.
        GameController.gameRestarted += this.GameRestarted;
        DataController.cameraChanged += this.CameraSettingsChanged;
    }

    private void OnDisable()
    {
        GameController.gameRestarted -= this.GameRestarted;
        DataController.cameraChanged -= this.CameraSettingsChanged;
    }

    public AnimationCurve starterAnimationCurve;

    public Camera cam;

    /// <summary>
    /// The inspector list that ChangeCamera searches for the entry matching the stored camera mode.
    /// </summary>
    public CameraSettings[] cameraSettings;

    public GameObject skyboxGO;

    public GameObject waterDrops;

    public GameObject snowDrops;

    public GameObject lightning;

    public AnimationCurve cameraShakeCurveX;

    public AnimationCurve cameraShakeCurveY;

    /// <summary>
    /// Chosen at runtime by ChangeCamera, so it is not serialized.
    /// </summary>
    [NonSerialized]
    public CameraSettings currentCameraSettings;

    private Transform camTransform;

    private Vector3 shakePosition;

    private Vector3 shakeRotation;

    private float shakeAnimationTime;

    private CarController carController;

    private Vector3 oldCarPosition;

    private Vector3 carPosition;

    private Vector3 oldCameraPosition;

    /// <summary>
    /// A local offset in interior view, and otherwise a world offset with z relative to the car;
    /// set by SetCrashPosition and drifted by Update.
    /// </summary>
    private Vector3 crashPosition;

    private Vector3 targetPosition;

    private Quaternion targetRotation;

    private float shakeIntensity;

    private float camFieldofView;

    private float acceleration;

    private static CameraController _instance;

    private IEnumerator cameraEnumerator;

    /// <summary>
    /// ChangeCamera overwrites this and cameraDistance for the back view and the other chase modes.
    /// </summary>
    public float cameraHeight = 2f;

    public float cameraDistance = 5f;

    private float totalRoadLength;

    private Transform carTransform;

    private float colorGradingB;

    private float colorGradingContrast;

    private float colorGradingVignette;

    private float nitroBlur;

    /// <summary>
    /// Start replaces these with the values on the grading component.
    /// </summary>
    private float defaultColorGradingB = 25f;

    private float defaultColorGradingContrast = 1.5f;

    private float defaultColorGradingVignette = 0.2f;

    /// <summary>
    /// Nitro grading targets; at night Start lowers the contrast and vignette.
    /// </summary>
    private float nitroColorGradingB = 100f;

    private float nitroColorGradingContrast = 2f;

    private float nitroColorGradingVignette = 0.5f;

    private MobileColorGrading mobileColorGrading;

    private TiltShiftHdr tiltShiftHdr;
}

/// <summary>
/// One inspector entry: a label, the mode it applies to and its base field of view, which Update
/// scales by 0.9 to 1.05.
/// </summary>
[Serializable]
public class CameraSettings
{
    public string name;

    public CameraMode mode;

    public float fov;
}

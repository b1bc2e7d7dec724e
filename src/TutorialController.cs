/*
 * Runs the game's first-run coaching. A step chain teaches the driving controls: gas, steering,
 * nitro, brake and camera. A spotlight overlay dims the screen, cuts a shrinking round hole over
 * one menu button and places a proxy button over it, so a tap both triggers that button and closes
 * the overlay. Everything goes through one lazily loaded instance, reached from static entry
 * points. Per-group completion flags are kept in ObscuredPrefs, where true means the group is
 * still to be shown.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Signature for listeners that receive the tutorial type whose visibility changed.
    /// </summary>
    public delegate void tutorialVisibilityChangedDelegate(TutorialTypes step);

    public static event tutorialVisibilityChangedDelegate tutorialVisibilityChanged;

    /// <summary>
    /// Set by Start, or by LoadIfNeeded from the spawned prefab; every static entry point works
    /// through it.
    /// </summary>
    public static TutorialController instance;

    /// <summary>
    /// The scene object spawned from the "UI/Tutorial" resource, created once and reused by later
    /// calls.
    /// </summary>
    public static GameObject containerGO;

    public GameObject dialogueBox;
    public Text dialogueText;

    public GameObject controlsGO;

    public GameObject bgGO;

    public GameObject gasTutorial;
    public GameObject brakeTutorial;
    public GameObject nitroTutorial;
    public GameObject steeringTutorial;
    public GameObject cameraTutorial;

    public GameObject uiButtonContainer;
    public Image uiButtonBg;
    public GameObject uiButtonArrow;
    public Camera uiCamera;
    public Button uiButtonEventButton;

    public Material maskMaterial;

    /// <summary>
    /// Holds the type passed to the most recent display call; set before the overlay appears.
    /// </summary>
    public static TutorialTypes currrentTutorial;

    /// <summary>
    /// Current control step: 1 gas, 2 steering, 3 nitro, 4 brake, 5 camera, 6 finished. Each step's
    /// coroutine advances it, and DisplayControlSteps reads it to choose what runs next.
    /// </summary>
    int tutorialStep = 1;

    /// <summary>
    /// Guards hide against re-entry until hideDelayed has finished.
    /// </summary>
    bool hiding;

    Coroutine arrowCoroutine;
    Coroutine touchCoroutine;

    Vector3 currentTargetPos;
    Graphic currentTarget;

    /// <summary>
    /// Steering angle sampled when the steering step begins; progress is measured against it.
    /// </summary>
    float startSteeringAngle;

    /// <summary>
    /// Keyed by the ToString() name of each TutorialTypes value, giving the coaching line for that
    /// step.
    /// </summary>
    Dictionary<string, string> tutorialTexts = new Dictionary<string, string>()
    {
        {  TutorialTypes.SHOWROOM.ToString() , "Garaj butonuna bas."},
        {  TutorialTypes.CARBUYBUTTON.ToString() , "Araba Satınal."},
        {  TutorialTypes.RACEBUTTON.ToString() , "Yarış butonuna bas."},
        {  TutorialTypes.MODESELECT.ToString() , "Mod seç."},
        {  TutorialTypes.GANGSELECT.ToString() , "Çete seç."},
        {  TutorialTypes.RACESELECT.ToString() , "Yarış seç."},
        {  TutorialTypes.GORACE.ToString() , "Yarışa git."},
        {  TutorialTypes.FUELBUTTON.ToString() , "Yakıt butonuna bas."},
        {  TutorialTypes.FUELBUY.ToString() , "Yakıt satınal."},
        {  TutorialTypes.ENERGYBUTTON.ToString() , "Enerji butonuna bas."},
        {  TutorialTypes.ENERGYBUY.ToString() , "Enerji satınal."},
        {  TutorialTypes.STEERING.ToString() , "Direksiyonu sola çevir."},
        {  TutorialTypes.CONTROLOK.ToString() , "Kontroller."},
        {  TutorialTypes.GAS.ToString() , "Gaza bas."},
        {  TutorialTypes.BRAKE.ToString() , "Frene bas."},
        {  TutorialTypes.NITRO.ToString() , "Nitroya bas."},
        {  TutorialTypes.CAMERA.ToString() , "Kamera değiştir."},
    };

    /// <summary>
    /// True while the spotlight container, the controls panel or the nitro panel is active. It is
    /// false when no instance exists yet, so callers can query it before anything has loaded.
    /// </summary>
    public static bool isOpen
    {
        get
        {
            if (instance == null)
            {
                return false;
            }
            if (instance.uiButtonContainer.activeSelf)
            {
                return true;
            }
            if (instance.controlsGO.activeSelf)
            {
                return true;
            }
            if (instance.nitroTutorial.activeSelf)
            {
                return true;
            }
            return false;
        }
    }

    public void Start()
    {
        instance = this;
    }

    /// <summary>
    /// Spawns the tutorial prefab only on first use. It takes the controller from that prefab when
    /// Start has not yet run and set instance. Every static entry point calls this before touching
    /// instance.
    /// </summary>
    static void LoadIfNeeded()
    {
        if (containerGO == null)
        {
            containerGO = Instantiate(Resources.Load("UI/Tutorial")) as GameObject;
        }
        if (instance == null)
        {
            instance = containerGO.GetComponent<TutorialController>();
        }
    }

    /// <summary>
    /// Hides the in-race nitro button and every step panel, then resumes the chain at the current
    /// tutorialStep. The nitro button comes back only when the nitro step starts.
    /// </summary>
    public static void DisplayControls()
    {
        LoadIfNeeded();
        InputController.instance.showNitroButton(false);
        instance.controlsGO.SetActive(true);
        instance.gasTutorial.SetActive(false);
        instance.brakeTutorial.SetActive(false);
        instance.nitroTutorial.SetActive(false);
        instance.steeringTutorial.SetActive(false);
        instance.cameraTutorial.SetActive(false);

        instance.DisplayControlSteps();
    }

    /// <summary>
    /// Starts the coroutine for the current step. Each coroutine ends by calling back here after a
    /// pause, so the steps run one after another without an outer loop. Step 6 closes the panel,
    /// marks CONTROLS complete and, in a racing game, asks the race UI for its delayed win. Any
    /// other step value starts nothing and logs NONE.
    /// </summary>
    void DisplayControlSteps()
    {
        TutorialTypes shownStep = TutorialTypes.NONE;

        if (tutorialStep == 1)
        {
            StartCoroutine(GasTutorialAnimation());
            shownStep = TutorialTypes.GAS;
        }
        else if (tutorialStep == 2)
        {
            StartCoroutine(SteeringTutorialAnimation());
            shownStep = TutorialTypes.STEERING;
        }
        else if (tutorialStep == 3)
        {
            StartCoroutine(NitroTutorialAnimation());
            shownStep = TutorialTypes.NITRO;
        }
        else if (tutorialStep == 4)
        {
            StartCoroutine(BrakeTutorialAnimation());
            shownStep = TutorialTypes.BRAKE;
        }
        else if (tutorialStep == 5)
        {
            StartCoroutine(CameraTutorialAnimation());
            shownStep = TutorialTypes.CAMERA;
        }
        else if (tutorialStep == 6)
        {
            controlsGO.SetActive(false);
            shownStep = TutorialTypes.CONTROLOK;
            CompletedTutorial(TutorialGroup.CONTROLS);
            if (ApplicationController.currentGameType == GameType.Racing)
            {
                RacingUIController.instance.WinRacingDelayed();
            }
        }

        GGAnalytics.instance.LogEvent("TutorialControls", shownStep.ToString(), string.Empty, 1);
    }

    /// <summary>
    /// Waits on Time.realtimeSinceStartup, so the pause still ends when Time.timeScale is 0 or
    /// slowed.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Polls once per frame until gas is pressed, then hides the hint and waits one real second
    /// before the next step.
    /// </summary>
    IEnumerator GasTutorialAnimation()
    {
        gasTutorial.SetActive(true);
        while (tutorialStep == 1)
        {
            if (InputController.isGasPressed)
            {
                tutorialStep++;
            }
            yield return new WaitForEndOfFrame();
        }
        gasTutorial.SetActive(false);
        yield return StartCoroutine(WaitForRealSeconds(1f));
        DisplayControlSteps();
    }

    IEnumerator SteeringTutorialAnimation()
    {
        // Baseline taken here, so a wheel that is already turned does not count as a move.
        startSteeringAngle = InputController.steeringAngle;
        steeringTutorial.SetActive(true);
        while (tutorialStep == 2)
        {
            // Advances once the angle has moved more than 0.3 from the baseline in either
            // direction; for example, a baseline of 0.1 and a reading of 0.45 differ by 0.35 and
            // pass.
            if (Mathf.Abs(InputController.steeringAngle - startSteeringAngle) > 0.3f || Mathf.Abs(InputController.steeringAngle - startSteeringAngle) < -0.3f)
            {
                tutorialStep++;
            }
            yield return new WaitForEndOfFrame();
        }
        steeringTutorial.SetActive(false);
        yield return StartCoroutine(WaitForRealSeconds(2f));
        DisplayControlSteps();
    }

    /// <summary>
    /// Re-shows the nitro button hidden by DisplayControls, then waits until nitroButtonClicked
    /// moves the step past 3.
    /// </summary>
    IEnumerator NitroTutorialAnimation()
    {
        InputController.instance.showNitroButton(true);
        nitroTutorial.SetActive(true);
        while (tutorialStep == 3)
        {
            yield return new WaitForEndOfFrame();
        }
        nitroTutorial.SetActive(false);
        yield return StartCoroutine(WaitForRealSeconds(3f));
        DisplayControlSteps();
    }

    /// <summary>
    /// Advances only during step 3, so presses at any other time leave the chain untouched.
    /// </summary>
    public void nitroButtonClicked()
    {
        if (tutorialStep == 3)
        {
            tutorialStep++;
        }
    }

    /// <summary>
    /// Same polling pattern as the gas step, but waiting for the brake input.
    /// </summary>
    IEnumerator BrakeTutorialAnimation()
    {
        brakeTutorial.SetActive(true);
        while (tutorialStep == 4)
        {
            if (InputController.isBrakePressed)
            {
                tutorialStep++;
            }
            yield return new WaitForEndOfFrame();
        }
        brakeTutorial.SetActive(false);
        yield return StartCoroutine(WaitForRealSeconds(2f));
        DisplayControlSteps();
    }

    /// <summary>
    /// Runs on a timer rather than on input: the hint shows for 3 real seconds, then after 1 more
    /// second the chain jumps straight to step 6.
    /// </summary>
    IEnumerator CameraTutorialAnimation()
    {
        cameraTutorial.SetActive(true);
        yield return StartCoroutine(WaitForRealSeconds(3f));
        cameraTutorial.SetActive(false);
        yield return StartCoroutine(WaitForRealSeconds(1f));
        tutorialStep = 6;
        DisplayControlSteps();
    }

    /// <summary>
    /// Only hides the camera hint early; the step still ends on CameraTutorialAnimation's timer.
    /// </summary>
    public void cameraChanged()
    {
        if (tutorialStep == 5)
        {
            cameraTutorial.SetActive(false);
        }
    }

    /// <summary>
    /// Public entry for spotlighting a menu button. displayDelayed reads the target's transform and
    /// onClick without a check, so callers pass a real button. The radius is in UI pixels and right
    /// is passed through.
    /// </summary>
    public static void display(TutorialTypes type, Button target = null, float radius = 60, bool right = true)
    {
        LoadIfNeeded();
        instance.StartCoroutine(instance.displayDelayed(type, target, radius,right));
    }

    /// <summary>
    /// Shows a faint 0.1 dim at once, then after 0.2 seconds opens the mask and lays the proxy
    /// button over the target. The dim then fades to 0.5 alpha. This wait and fade use scaled time,
    /// unlike the control steps.
    /// </summary>
    IEnumerator displayDelayed(TutorialTypes type, Button target, float radius, bool right)
    {
        currrentTutorial = type;
        uiButtonContainer.SetActive(true);
        uiButtonBg.color = new Color(0, 0, 0, 0.1f);
        yield return new WaitForSeconds(0.2f);
        if (target.targetGraphic != null)
        {
            show(target.targetGraphic, radius);
        }
        //set button to touch target
        uiButtonEventButton.gameObject.SetActive(true);
        uiButtonEventButton.gameObject.transform.position = target.transform.position;
        uiButtonEventButton.GetComponent<RectTransform>().sizeDelta = target.gameObject.GetComponent<RectTransform>().sizeDelta;
        // Clearing first stops listeners from an earlier target from stacking on the reused proxy
        // button.
        uiButtonEventButton.onClick.RemoveAllListeners();
        // Forwards the tap to the real button first, then closes the overlay.
        uiButtonEventButton.onClick.AddListener(target.onClick.Invoke);
        uiButtonEventButton.onClick.AddListener(hide);

        float maskOpacity = 0;
        while (maskOpacity < 1)
        {
            uiButtonBg.color = new Color(0, 0, 0, maskOpacity * 0.5f);
            // Rising by deltaTime*2, opacity reaches 1 after about 0.5 seconds, so alpha climbs
            // from 0 to 0.5.
            maskOpacity += Time.deltaTime * 2f;
            yield return new WaitForEndOfFrame();
        }

        uiButtonBg.color = new Color(0, 0, 0, 0.5f);
        GGAnalytics.instance.LogEvent("Tutorial", type.ToString(), string.Empty, 1);
    }

    /// <summary>
    /// Puts the mask material on the dim image before animating, so the shader properties set next
    /// take effect.
    /// </summary>
    public void show(Graphic target, float radius)
    {
        uiButtonBg.material = maskMaterial;
        instance.StartCoroutine(instance.animateAndShow(target, radius));
    }

    public IEnumerator animateAndShow(Graphic target, float radius)
    {
        int centerPropertyID = Shader.PropertyToID("_Center");
        int radiusPropertyID = Shader.PropertyToID("_Radius");
        //set Shader
        Vector3 position = uiCamera.WorldToScreenPoint(target.transform.position);
        // Both axes are divided by pixel width, and y is shifted by half the width-height gap,
        // which centres a square space on the screen. For a 1920x1080 screen centre (960, 540): x
        // = 960/1920 = 0.5 and y = (540 + 420)/1920 = 0.5.
        Vector4 center = new Vector4(((position.x) / (uiCamera.pixelWidth)), ((position.y) + ((uiCamera.pixelWidth - uiCamera.pixelHeight)/2f)) / uiCamera.pixelWidth);

        maskMaterial.SetVector(centerPropertyID, center);
        // The hole opens at radius 2 in these width-normalised units and shrinks from there.
        maskMaterial.SetFloat(radiusPropertyID, 2);

        uiButtonContainer.SetActive(true);
        uiButtonArrow.SetActive(false);
        Vector2 pivot;
        Vector2 anchoredPosition;

        //Calculate Pivot and Aspected Distance
        if (position.x > uiCamera.pixelWidth / 2f)
        {
            //right
            pivot.x = 1;
            // A target on the right half gets pivot x 1 and an offset of radius+110 pointing back
            // toward the centre; with radius 60 that is -170.
            anchoredPosition.x = -radius - 110f;
        }
        else
        {
            //Left
            pivot.x = 0;
            anchoredPosition.x = radius + 110f;
        }
        // Vertical counterpart: pivot y and an offset of radius+43 pointing toward the centre, for
        // example -103 when a radius-60 target sits in the top half.
        if (position.y > uiCamera.pixelHeight / 2f)
        {
            //Top
            pivot.y = 1;
            anchoredPosition.y = -radius - 43f;
        }
        else
        {
            //bottom
            pivot.y = 0;
            anchoredPosition.y = radius + 43f;
        }

        currentTargetPos = new Vector3(anchoredPosition.x,anchoredPosition.y,0);
        //Animate Screen showup
        float startTime = Time.time;
        float duration = 0.2f;
        float endTime = startTime + duration;
        float startRadius = 2f;
        // Converts the pixel radius into mask units by dividing by 720; 60 px becomes about 0.083.
        float endRadius = radius / 720f /* uiScale*/;
        float currentRadius = startRadius;

        while (Time.time < endTime)
        {
            // sinLerp eases out: at half of the 0.2 s, the radius has covered about 71% of the way
            // from 2 to endRadius.
            currentRadius = sinLerp(startRadius, endRadius, (Time.time - startTime) / duration);
            maskMaterial.SetFloat(radiusPropertyID, currentRadius);
            yield return new WaitForEndOfFrame();
        }
        // Snaps to the exact final radius, since the loop stops on time and may end short of it.
        maskMaterial.SetFloat(radiusPropertyID, endRadius);
        uiButtonArrow.SetActive(true);
        uiButtonArrow.transform.position = target.transform.position;
        uiButtonArrow.transform.localPosition = new Vector3(uiButtonArrow.transform.localPosition.x, uiButtonArrow.transform.localPosition.y, uiButtonArrow.transform.localPosition.z);
        // Stops any earlier arrow pulse so two pulses never drive the same arrow.
        if (arrowCoroutine != null)
        {
            StopCoroutine(arrowCoroutine);
        }
        arrowCoroutine = StartCoroutine(animateArrow());
    }

    /// <summary>
    /// Loops forever. A 0.1 s shrink from 1 to 0.6 fades the arrow in from clear white to the
    /// accent colour, a 0.2 s hold follows, then a 1 s grow to 1.5 fades it out. It then restarts
    /// itself and stores the new handle in arrowCoroutine, so hide and animateAndShow always stop
    /// the latest run.
    /// </summary>
    public IEnumerator animateArrow()
    {
        float duration = 0.1f;
        float startTime = Time.time;
        float endTime = startTime + duration;
        Image arrowImage = GetChild.Image(uiButtonArrow);
        Vector3 startScale = new Vector3(1, 1, 1);
        Vector3 endScale = new Vector3(0.6f, 0.6f, 0.6f);
        Vector3 currentScale = Vector3.one;
        Color color1 = new Color(1, 1, 1, 0);
        Color color2 = new Color(0.93f, 0.44f, 0.27f, 1f);
        Color currentColor = Color.white;
        while (Time.time < endTime)
        {
            float lerpValue = (Time.time - startTime) / duration;
            currentScale = sinVecLerp(startScale, endScale, lerpValue);
            currentColor = sinColorLerp(color1, color2, lerpValue);
            uiButtonArrow.transform.localScale = currentScale;
            arrowImage.color = currentColor;
            yield return new WaitForEndOfFrame();
        }
        arrowImage.color = color2;
        uiButtonArrow.transform.localScale = endScale;
        yield return new WaitForSeconds(0.2f);

        duration = 1f;
        startTime = Time.time;
        endTime = startTime + duration;
        startScale = new Vector3(0.6f, 0.6f, 0.6f);
        endScale = new Vector3(1.5f, 1.5f, 1.5f);
        while (Time.time < endTime)
        {
            float lerpValue = (Time.time - startTime) / duration;
            currentScale = sinVecLerp(startScale, endScale, lerpValue);
            currentColor = sinColorLerp(color2, color1, lerpValue);
            uiButtonArrow.transform.localScale = currentScale;
            arrowImage.color = currentColor;
            yield return new WaitForEndOfFrame();
        }
        arrowImage.color = color1;
        uiButtonArrow.transform.localScale = endScale;
        arrowCoroutine = StartCoroutine(animateArrow());
    }

    /// <summary>
    /// Hides the arrow and stops its pulse at once; the dim and container are cleared by
    /// hideDelayed afterwards.
    /// </summary>
    public void hide()
    {
        if (hiding == true)
        {
            return;
        }
        hiding = true;
        uiButtonArrow.SetActive(false);
        if (arrowCoroutine != null)
        {
            StopCoroutine(arrowCoroutine);
            arrowCoroutine = null;
        }

        //Animate close and only on finish hide
        StartCoroutine(hideDelayed());
    }

    /// <summary>
    /// Ends by making the dim fully transparent, deactivating the container and clearing hiding so
    /// hide can run again.
    /// </summary>
    IEnumerator hideDelayed()
    {
        float maskOpacity = 0;
        while (maskOpacity > 0)
        {
            uiButtonBg.color = new Color(0, 0, 0, maskOpacity*0.8f);
            maskOpacity -= Time.deltaTime * 2f;
            yield return new WaitForEndOfFrame();
        }
        uiButtonBg.color = new Color(0, 0, 0, 0);
        uiButtonContainer.SetActive(false);
        hiding = false;
    }

    /// <summary>
    /// Nitro presses count only while the nitro hint is shown, so normal nitro use in races never
    /// moves tutorialStep.
    /// </summary>
    void nitroPressed()
    {
        if (nitroTutorial.activeSelf)
        {
            nitroButtonClicked();
        }
    }

    /// <summary>
    /// Subscribes to static events. OnDisable removes the handlers, so an inactive controller is
    /// not left on them.
    /// </summary>
    private void OnEnable()
    {
        DataController.cameraChanged += cameraChanged;
        InputController.nitroPressedEvent += nitroPressed;
    }

    private void OnDisable()
    {
        DataController.cameraChanged -= cameraChanged;
        InputController.nitroPressedEvent -= nitroPressed;
    }

    /// <summary>
    /// Stored true means still to show, and a missing key counts as true. Each chained group
    /// defaults to shown only once its predecessor is complete: CARBUILD, GORACE, CARDOPEN, HOME,
    /// UPGRADE, GORACEUPGRADE, CASECLAIM, CASEOPEN. A group's own saved value overrides that
    /// default. On a fresh install GORACE returns false. After CompletedTutorial(CARBUILD) it
    /// returns true, until GORACE itself is completed. Unchained groups such as CONTROLS show until
    /// they are completed.
    /// </summary>
    public static bool ShouldDisplayTutorial(TutorialGroup tutorial)
    {
        bool toReturn = true;
        if (tutorial == TutorialGroup.GORACE)
        {
            if (ObscuredPrefs.GetBool(TutorialGroup.CARBUILD.ToString(), true) == true)
            {
                toReturn = false; //car tutorial not finished
            }
        }
        else if (tutorial == TutorialGroup.CARDOPEN)
        {
            if (ObscuredPrefs.GetBool(TutorialGroup.GORACE.ToString(), true) == true)
            {
                toReturn = false; //gorace tutorial not finished
            }
        }
        else if (tutorial == TutorialGroup.HOME)
        {
            if (ObscuredPrefs.GetBool(TutorialGroup.CARDOPEN.ToString(), true) == true)
            {
                toReturn = false; //cardopen tutorial not finished
            }
        }
        else if (tutorial == TutorialGroup.UPGRADE)
        {
            if (ObscuredPrefs.GetBool(TutorialGroup.HOME.ToString(), true) == true)
            {
                toReturn = false; //home tutorial not finished
            }
        }
        else if (tutorial == TutorialGroup.GORACEUPGRADE)
        {
            if (ObscuredPrefs.GetBool(TutorialGroup.UPGRADE.ToString(), true) == true)
            {
                toReturn = false; //upgrade tutorial not finished
            }
        }
        else if (tutorial == TutorialGroup.CASECLAIM)
        {
            if (ObscuredPrefs.GetBool(TutorialGroup.GORACEUPGRADE.ToString(), true) == true)
            {
                toReturn = false; //goraceupgrade tutorial not finished
            }
        }
        else if (tutorial == TutorialGroup.CASEOPEN)
        {
            if (ObscuredPrefs.GetBool(TutorialGroup.CASECLAIM.ToString(), true) == true)
            {
                toReturn = false; //caseclaim tutorial not finished
            }
        }
        return ObscuredPrefs.GetBool(tutorial.ToString(), toReturn);
    }

    public static void CompletedTutorial(TutorialGroup tutorial)
    {
        // Writing false is the only completion mark; ShouldDisplayTutorial reads it back under the
        // same enum name.
        ObscuredPrefs.SetBool(tutorial.ToString(), false);
    }

    /// <summary>
    /// Eases out by feeding sin(value·π/2) to Lerp; value 0.5 gives t ≈ 0.707, and value 1 lands
    /// exactly on end.
    /// </summary>
    public static float sinLerp(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }

    public static Vector3 sinVecLerp(Vector3 start, Vector3 end, float value)
    {
        return Vector3.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }

    public static Color sinColorLerp(Color start, Color end, float value)
    {
        return Color.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }
    /// <summary>
    /// Runs backwards with cosine: value 0 gives end, and value 1 gives start.
    /// </summary>
    public static Vector3 cosVecLerp(Vector3 start, Vector3 end, float value)
    {
        return Vector3.Lerp(start, end, Mathf.Cos(value * Mathf.PI * 0.5f));
    }
}

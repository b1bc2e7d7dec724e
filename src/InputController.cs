/*
 * Turns touch, tilt, keyboard and gamepad input into shared static driving state, a steering angle
 * plus gas and brake flags, and relays UI button clicks as static events. DataController settings
 * choose the control mode, which picks the ControlModeMapping whose root is shown and whether gas
 * is held automatically, and the sensitivity that scales every steering rate. Touch handlers set
 * flags or nudge the angle directly, while Update reads devices each frame, smooths or recentres
 * steering for the active mode, handles the back key and refreshes the nitro bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Links one control mode to the UI root shown for it and to the gas and brake images that are
/// dimmed while pressed.
/// </summary>
[Serializable]
public class ControlModeMapping {
    public string id;
    public ControlMode controlMode;
    public GameObject rootGO;
    public AccelerationMode accelerationMode;
    public Image gasSprite;
    public Image brakeSprite;
}

public class InputController : MonoBehaviour {
    public delegate void nitroPressedHandler();
    public delegate void pausePressedHandler();
    public delegate void restartPressedHandler();
    public delegate void resumePressedHandler();
    public delegate void settingsPressedHandler();
    public delegate void highScoresPressedHandler();
    public delegate void homePressedHandler();
    public delegate void nextPressedHandler();
    public delegate void garagePressedHandler();
    public static event nitroPressedHandler nitroPressedEvent;
    public static event pausePressedHandler pausePressed;
    public static event resumePressedHandler resumePressed;
    public static event nextPressedHandler nextPressed;
    public static event settingsPressedHandler settingsPressed;
    public static event restartPressedHandler restartPressed;
    public static event homePressedHandler homePressed;
    public static event highScoresPressedHandler highScoresPressed;
    public static event garagePressedHandler garagePressed;

    public ControlMode controlMode;
    public ControlModeMapping[] controlModeMappings;
    public ControlModeMapping currentMapping;

    /// <summary>
    /// Static input state shared across all instances: steeringAngle runs from -1 to 1, with the
    /// left button driving it toward -1, and steeringTemp is the ramp target used only in button
    /// mode.
    /// </summary>
    public static float steeringAngle = 0f;
    public static float steeringTemp = 0f;
    public static bool isGasPressed = false;
    public static bool isBrakePressed = false;
    public static bool isSteerPressed = false;
    public static bool isSteerLeftPressed = false;
    public static bool isSteerRightPressed = false;
    /// <summary>
    /// When true, Update forces isGasPressed on every frame, so releasing gas has no lasting
    /// effect.
    /// </summary>
    public static bool autoGas = false;

    public GameObject nitroButtonGO;
    public GameObject exitButtonGO;
    public GameObject exitButtonConfirmationGO;
    public Image nitroBar;
    public Image nitroActive;

    [HideInInspector]
    public CarController carController;

    private static InputController _instance;
    /// <summary>
    /// Returns the object set in Awake, or searches the scene for one when accessed before that.
    /// </summary>
    public static InputController instance {
        get {
            if (_instance == null) {
                _instance = GameObject.FindObjectOfType<InputController>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Scales every steering rate in Update and steerDragged; replaced by the stored setting at
    /// Start and on each settings event.
    /// </summary>
    private float sensitivity = 6f;

    private void Awake() {
        _instance = this;
    }

    private void Start() {
        controlOrAccelerationChanged();
        if (ApplicationController.currentGameType == GameType.Multiplayer && GameController.gameStatus != GameStatus.SCENARIO) {
            exitButtonGO.SetActive(true);
        }
    }

    /// <summary>
    /// Each subscription here is removed in OnDisable; the events are static, so a handler left
    /// attached would keep being called on a disabled or destroyed controller.
    /// </summary>
    private void OnEnable() {
        DataController.controlChanged += controlOrAccelerationChanged;
        DataController.accelerationChanged += controlOrAccelerationChanged;
        DataController.sensitivityChanged += sensitivityChanged;

        TutorialController.tutorialVisibilityChanged += tutorialVisibilityChanged;
    }

    private void OnDisable() {
        DataController.controlChanged -= controlOrAccelerationChanged;
        DataController.accelerationChanged -= controlOrAccelerationChanged;
        DataController.sensitivityChanged -= sensitivityChanged;

        TutorialController.tutorialVisibilityChanged -= tutorialVisibilityChanged;
    }

    public void toggleCamera() {
        if (DataController.instance.cameraMode == CameraMode.TOP) {
            DataController.instance.cameraMode = CameraMode.INTERIOR;
        } else if (DataController.instance.cameraMode == CameraMode.INTERIOR) {
            DataController.instance.cameraMode = CameraMode.HOOD;
        } else if (DataController.instance.cameraMode == CameraMode.HOOD) {
            DataController.instance.cameraMode = CameraMode.BACK;
        } else {
            DataController.instance.cameraMode = CameraMode.TOP;
        }

        GGAnalytics.instance.LogEvent("Camera", "Changed", DataController.instance.cameraMode.ToString());
    }

    private void controlOrAccelerationChanged() {
        controlMode = DataController.instance.controlMode;
        // Only GYRO_MANUEL and JOYSTICK leave gas to the player; every other mode holds gas
        // automatically.
        autoGas = !(controlMode == ControlMode.GYRO_MANUEL || controlMode == ControlMode.JOYSTICK);
        sensitivity = DataController.instance.sensitivity;
        enableSelectedControlGameObject();
    }

    private void sensitivityChanged(float newSensitivity) {
        sensitivity = newSensitivity;
    }

    private void enableSelectedControlGameObject() {
        // Pressed flags are cleared so a press made on the old controls cannot stay latched after
        // they are hidden.
        isGasPressed = false;
        isBrakePressed = false;

        // Shows the root of every mapping whose mode matches and hides the rest; if several match,
        // the last becomes currentMapping, and if none match, currentMapping keeps its previous
        // value.
        foreach (ControlModeMapping mapping in controlModeMappings) {
            if (controlMode == mapping.controlMode) {
                currentMapping = mapping;
                if (mapping.rootGO != null) {
                    mapping.rootGO.SetActive(true);
                }
            } else {
                if (mapping.rootGO != null) {
                    mapping.rootGO.SetActive(false);
                }
            }
        }

        // The nitro button is hidden during SCENARIO status; otherwise it is shown with its active
        // highlight on.
        if (GameController.gameStatus == GameStatus.SCENARIO) {
            showNitroButton(false);
        } else {
            showNitroButton(true);
            setNitroButtonColor(true);
        }
    }

    public void gasPressed() {
        isGasPressed = true;
        if (currentMapping.gasSprite != null) {
            // Alpha 0.4 marks the control as held; the matching release handler restores full
            // opacity.
            currentMapping.gasSprite.color = new Color(1f, 1f, 1f, 0.4f);
        }

        if (carController != null) {
            carController.GasPressed();
        }

        GGAnalytics.instance.LogGameEvent("GameControls", "Gas:Pressed", string.Empty);
    }

    public void gasReleased() {
        isGasPressed = false;
        if (currentMapping.gasSprite != null) {
            currentMapping.gasSprite.color = new Color(1f, 1f, 1f, 1f);
        }

        if (carController != null) {
            carController.GasReleased();
        }

        GGAnalytics.instance.LogGameEvent("GameControls", "Gas:Released", string.Empty);
    }

    public void brakePressed() {
        isBrakePressed = true;
        if (currentMapping.brakeSprite != null) {
            currentMapping.brakeSprite.color = new Color(1f, 1f, 1f, 0.4f);
        }

        if (carController != null) {
            carController.BrakePressed();
        }

        GGAnalytics.instance.LogGameEvent("GameControls", "Brake:Pressed", string.Empty);
    }

    public void brakeReleased() {
        isBrakePressed = false;
        if (currentMapping.brakeSprite != null) {
            currentMapping.brakeSprite.color = new Color(1f, 1f, 1f, 1f);
        }

        if (carController != null) {
            carController.BrakeReleased();
        }

        GGAnalytics.instance.LogGameEvent("GameControls", "Brake:Released", string.Empty);
    }

    public void steerPressed(bool isPressed) {
        isSteerPressed = isPressed;
    }

    public void steerLeftPressed(bool isPressed) {
        isSteerLeftPressed = isPressed;
    }

    public void steerRightPressed(bool isPressed) {
        isSteerRightPressed = isPressed;
    }

    public void steerDragged(BaseEventData eventData) {
        // Horizontal drag is measured in screen widths and doubled, so at sensitivity 1 dragging
        // across the full width swings the angle from -1 to 1. At the default 6, a 100-pixel drag
        // on a 1000-pixel screen adds 100 / 1000 * 2 * 6 = 1.2, clamped to 1. eventData must be a
        // PointerEventData, or the cast throws.
        steeringAngle = Mathf.Clamp(steeringAngle + ((PointerEventData)eventData).delta.x / Screen.width * 2 * sensitivity, -1f, 1f);
    }

    /// <summary>
    /// Hides the exit confirmation after 3 seconds, ending the window in which a second pause click
    /// goes home.
    /// </summary>
    IEnumerator disableExitButtonConfirmationGO() {
        yield return new WaitForSeconds(3f);
        exitButtonConfirmationGO.SetActive(false);
    }

    /// <summary>
    /// In multiplayer the first click only shows the exit confirmation; a second click while it is
    /// visible goes home. Otherwise pausing is ignored while the car is crashed or while
    /// StarterController reports isCounting.
    /// </summary>
    public void pauseClicked() {
        if (ApplicationController.currentGameType == GameType.Multiplayer) {
            if (exitButtonConfirmationGO.activeInHierarchy) {
                homeClicked();
            } else {
                exitButtonConfirmationGO.SetActive(true);
                StartCoroutine(disableExitButtonConfirmationGO());
            }
        } else {

            if (GameController.carController.carStatus == CarStatus.CRASHED) {
                return;
            }

            if (StarterController.instance.isCounting) {
                return;
            }

            MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
            if (pausePressed != null)
                pausePressed();
        }
    }

    /// <summary>
    /// Each click handler plays the UI click sound and raises its event only when something is
    /// subscribed.
    /// </summary>
    public void homeClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        if (homePressed != null) {
            homePressed();
        }
    }

    public void nextClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        if (nextPressed != null) {
            nextPressed();
        }
    }

    public void resumeClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        if (resumePressed != null) {
            resumePressed();
        }
    }

    public void settingsClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        if (settingsPressed != null) {
            settingsPressed();
        }
    }

    public void highScoresClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        if (highScoresPressed != null) {
            highScoresPressed();
        }
    }

    public void garageClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        if (garagePressed != null) {
            garagePressed();
        }
    }

    public void restartClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        if (restartPressed != null) {
            restartPressed();
        }
    }

    public void nitroPointerDown() {
        if (carController != null) {
            carController.NitroPressed();
        }
        if (nitroPressedEvent != null) {
            nitroPressedEvent();
        }

        GGAnalytics.instance.LogGameEvent("GameControls", "Nitro:Pressed", string.Empty);
    }

    private void tutorialVisibilityChanged(TutorialTypes step) {
    }

    public void showNitroButton(bool state) {
        if (GameController.gameStatus != GameStatus.SCENARIO) {
            nitroButtonGO.SetActive(state);
        } else {
            nitroButtonGO.SetActive(false);
        }
    }

    public void setNitroButtonColor(bool state) {
        nitroActive.enabled = state;
    }

    private void Update() {

        // Escape or gamepad button 9 closes the topmost open screen in this order: racing UI,
        // control settings, game over (goes home), pause (resumes); with none open it pauses.
        // Nothing happens while the tutorial is open.
        if (!TutorialController.isOpen && (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.JoystickButton9))) {
            if (RacingUIController.isOpen) {
                RacingUIController.instance.ButtonContinueClicked();
            } else if (ControlSettingsController.isOpen) {
                ControlSettingsController.instance.Hide();
            } else if (GameOverController.isOpen) {
                homeClicked();
            } else if (PauseController.isOpen) {
                resumeClicked();
            } else {
                pauseClicked();
            }
        }

        if (controlMode == ControlMode.JOYSTICK) {
            // The Lerp factor sensitivity * deltaTime * 50 is clamped to 1, so at 60 fps and
            // sensitivity 6 it is 5 and the angle snaps straight to the axis; visible smoothing
            // appears only at low sensitivity or high frame rates.
            steeringAngle = Mathf.Lerp(steeringAngle, Input.GetAxis("Horizontal"), sensitivity * Time.deltaTime * 50f);

            if (Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown(KeyCode.JoystickButton8)) {
                toggleCamera();
            }

            if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift) || Input.GetKeyDown(KeyCode.JoystickButton2)) {
                nitroPointerDown();
            }

            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.JoystickButton3)) {
                gasPressed();
            }

            if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.JoystickButton3)) {
                gasReleased();
            }

            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.JoystickButton1)) {
                brakePressed();
            }

            if (Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.JoystickButton1)) {
                brakeReleased();
            }

            if (autoGas) {
                isGasPressed = true;
            }

        } else if (controlMode == ControlMode.GYRO_AUTO || controlMode == ControlMode.GYRO_MANUEL) {

            // Acceleration x is tripled and clamped, so an x of ±1/3 already gives full lock.
            // steeringVelocity is a fresh local, so SmoothDamp carries no velocity between frames;
            // its smooth time is deltaTime * 2 / sensitivity, a third of a frame at sensitivity 6.
            float steeringVelocity = 0f;
            float xInput = Mathf.Clamp(Input.acceleration.x * 3f, -1f, 1f);
            steeringAngle = Mathf.SmoothDamp(steeringAngle, xInput, ref steeringVelocity, Time.deltaTime * (2.0f / sensitivity));

            if (autoGas) {
                isGasPressed = true;
            }
        } else if (controlMode == ControlMode.BUTTONS) {
            // Left wins when both buttons are held. steeringTemp moves at sensitivity units per
            // second, reaching full lock from centre in 1/6 second at 6, and steeringAngle follows
            // through a Lerp factor of sensitivity * deltaTime * 40, which is 4 at 60 fps, so it
            // snaps.
            if (isSteerLeftPressed) {
                steeringTemp = Mathf.MoveTowards(steeringTemp, -1, sensitivity * Time.deltaTime);
            } else if (isSteerRightPressed) {
                steeringTemp = Mathf.MoveTowards(steeringTemp, 1, sensitivity * Time.deltaTime);
            } else {
                steeringTemp = Mathf.MoveTowards(steeringTemp, 0, sensitivity * Time.deltaTime);
            }

            steeringAngle = Mathf.Lerp(steeringAngle, steeringTemp, sensitivity * Time.deltaTime * 40f);

            if (autoGas) {
                isGasPressed = true;
            }
        } else if (controlMode == ControlMode.STEERING_WHEEL) {
            // This mode only recentres here: while steerPressed has not set the flag, the angle
            // returns to 0 at 5 units per second, from full lock in 0.2 seconds.
            if (!isSteerPressed) {
                steeringAngle = Mathf.MoveTowards(steeringAngle, 0, 5f * Time.deltaTime);
            }

            if (autoGas) {
                isGasPressed = true;
            }
        }

        if (nitroBar != null) {
            // Fill is nitro time left over total time, read from GameController's car rather than
            // the carController field; 2.5 of 5 seconds left shows half a bar.
            nitroBar.fillAmount = GameController.carController.nitroTimeLeft / GameController.carController.nitroTotalTime;
        }
    }
}

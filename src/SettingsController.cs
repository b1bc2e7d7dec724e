/*
 * Drives the settings panel by keeping its controls and DataController's stored values in step.
 * Awake builds the string-to-value maps used by the select boxes and their reverse maps, then
 * loads the current values into every control. display waits one frame end before showing the
 * container and syncing the controls again. The change handlers write each new choice back to
 * DataController, and the quality change also applies Unity's quality level and a shader LOD cap.
 * The reset button asks for confirmation in a popup before it wipes all data and reloads the
 * scenario scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using I2.Loc;

public class SettingsController : MonoBehaviour {
  public GameObject container;
  public GameObject resetButton;
  public Checkbox sfxToggle;
  public Checkbox musicToggle;

  public Toggle speedUnitKMHToggle;
  public Toggle speedUnitMPHToggle;
  public Toggle trafficDirRightToggle;
  public Toggle trafficDirLeftToggle;
  public SelectBox controlList;
  public SelectBox accelerationList;
  public SelectBox qualityList;
  public SelectBox languageList;

  public Slider sensitivitySlider;

  /// <summary>
  /// Each language code maps to itself, so the codes are also the option labels.
  /// </summary>
  public Dictionary<string,string> stringToLanguageCodes = new Dictionary<string,string>();
  public Dictionary<string,int> stringToQuality = new Dictionary<string, int>();
  public Dictionary<string,ControlMode> stringToControlModes = new Dictionary<string, ControlMode>();
  public Dictionary<ControlMode,string> controlModesToString = new Dictionary<ControlMode, string>();
  public Dictionary<string,AccelerationMode> stringToAccelerationModes = new Dictionary<string, AccelerationMode>();
  public Dictionary<AccelerationMode,string> accelerationModesToString = new Dictionary<AccelerationMode, string>();
  public Dictionary<string,CameraMode> stringToCameraModes = new Dictionary<string, CameraMode>();
  public Dictionary<CameraMode,string> cameraModesToString = new Dictionary<CameraMode, string>();
  public Dictionary<string,string> languageCodesToString = new Dictionary<string, string>();
  public Dictionary<int,string> qualityToString = new Dictionary<int, string>();

  static SettingsController _instance;
  public static SettingsController instance {
    get {
      // Falls back to a scene search when accessed before Start has assigned the instance, as in
      // Awake-time calls from other objects.
      if(_instance == null) {
        _instance = FindObjectOfType<SettingsController>();
      }
      return _instance;
    }
  }
  public static bool isOpen {
    get
		{
		  if (instance != null) {
			  // The panel counts as open while its container is active; with no instance in the
			  // scene it is reported closed.
			  return instance.container.activeSelf;
			}
			return false;
		}
  }
	void Start() {
		_instance = this;
		updateButtons();
	}
  void updateButtons() {
  }

	public IEnumerator displayDelayed() {
		// Showing and syncing the controls is deferred to the end of the frame after display is
		// called.
		yield return new WaitForEndOfFrame();
		updateButtons();
	  container.SetActive(true);
    sfxToggle.isChecked = DataController.instance.sfxVolume > 0;
    musicToggle.isChecked = DataController.instance.musicVolume > 0;

    sensitivitySlider.value = DataController.instance.sensitivity;
    speedUnitKMHToggle.isOn = DataController.instance.speedUnitKMH;
    speedUnitMPHToggle.isOn = !DataController.instance.speedUnitKMH;
    trafficDirRightToggle.isOn = DataController.instance.trafficDirRight;
    trafficDirLeftToggle.isOn = !DataController.instance.trafficDirRight;
    // The reverse lookups throw if the stored mode or quality has no string in the maps Awake
    // built.
    controlList.setValue(controlModesToString[DataController.instance.controlMode]);
    accelerationList.setValue(accelerationModesToString[DataController.instance.accelerationMode]);
    qualityList.setValue(qualityToString[DataController.instance.qualityLevel]);
	}
  public static void display() {
		// display is static, but the coroutine runs on the instance, so a SettingsController must
		// exist and be enabled.
		instance.StartCoroutine(instance.displayDelayed());
  }

  public void buttonCloseClicked() {
    MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
    hide();
  }
  public void hide() {
    container.SetActive(false);
    // Closing every select box means no dropdown stays open when the panel is shown again.
    controlList.close();
    accelerationList.close();
    qualityList.close();
    languageList.close();
  }
  public void sfxChanged(bool isChecked) {
    // The checkbox only sets full or muted volume, and any stored volume above 0 reads back as
    // checked.
    DataController.instance.sfxVolume = isChecked ? 1.0f:0.0f;
  }
  public void musicChanged(bool isChecked) {
    DataController.instance.musicVolume = isChecked ? 1.0f:0.0f;
  }
  public void sensitivityChanged(float newSensitivity) {
    DataController.instance.sensitivity = newSensitivity;
  }
  public void languageChanged(string newLanguage) {
  }
  public void speedUnitChanged(bool newUnit) {
    // true means km/h; the km/h and mph toggles are always set as opposites.
    DataController.instance.speedUnitKMH = newUnit;
  }
  public void trafficDirChanged(bool newDir) {
    // true means right-hand traffic.
    DataController.instance.trafficDirRight = newDir;
  }
  public void qualityChanged(string newQuality) {
    DataController.instance.qualityLevel = stringToQuality[newQuality];
    QualitySettings.SetQualityLevel(stringToQuality[newQuality]);
    // Quality 0 caps shader LOD at 200, 1 at 250, and both 2 and 3 at 500.
    if(stringToQuality[newQuality] == 0) {
      Shader.globalMaximumLOD = 200;
    } else if(stringToQuality[newQuality] == 1) {
      Shader.globalMaximumLOD = 250;
    } else {
      Shader.globalMaximumLOD = 500;
    }
  }
  public void controlChanged(string newControl) {
    DataController.instance.controlMode = stringToControlModes[newControl];
  }
  public void cameraChanged(string newCamera) {
    DataController.instance.cameraMode = stringToCameraModes[newCamera];
  }
  public void accelerationChanged(string newAcceleration) {
    DataController.instance.accelerationMode = stringToAccelerationModes[newAcceleration];
  }
  public void buttonResetGameClicked() {
    // Menu music stops as soon as the button is pressed, whichever popup button is chosen
    // afterward.
    MenuSoundController.stopMenuMusic();
    MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
    
    PopupController.display(LocalizationManager.GetTranslation("warning"), LocalizationManager.GetTranslation("everythingwillbedeleted"));
    PopupController.addButton(LocalizationManager.GetTranslation("cancel"));
    PopupController.addButton(LocalizationManager.GetTranslation("reset"), delegate {
      // Clears every stored value, then reloads the scenario scene so the game starts from the
      // cleared data.
      DataController.instance.clearAll();
      SceneManager.LoadScene("scenario");
    },true);
  }

  void Awake() {
    // These keys must match the option strings the select boxes send to controlChanged,
    // accelerationChanged and cameraChanged.
    stringToControlModes.Add("gyro",ControlMode.GYRO_AUTO);
    stringToControlModes.Add("buttons",ControlMode.BUTTONS);
    stringToControlModes.Add("wheel",ControlMode.STEERING_WHEEL);
    stringToControlModes.Add("joystick",ControlMode.JOYSTICK);
    
    stringToAccelerationModes.Add("manuel",AccelerationMode.MANUEL);
    stringToAccelerationModes.Add("auto",AccelerationMode.AUTO);
    
    stringToCameraModes.Add("top",CameraMode.TOP);
    stringToCameraModes.Add("helmet",CameraMode.HOOD);
    stringToCameraModes.Add("hood",CameraMode.INTERIOR);
    stringToCameraModes.Add("back",CameraMode.BACK);
    // add languages to toggle
    List<string> allLanguages = LocalizationManager.GetAllLanguages();
    foreach(string key in allLanguages) {
      stringToLanguageCodes.Add(key,key);
    }
    // Sorting happens after the code map is filled, so only the displayed order changes.
    allLanguages.Sort();
    languageList.options = allLanguages;
    // done add languages
    
    stringToQuality.Add("low",0);
    stringToQuality.Add("medium",1);
    stringToQuality.Add("high",2);
    stringToQuality.Add("ultra",3);
    
    //createreverse dictionaries
    foreach(KeyValuePair<string,ControlMode> entry in stringToControlModes) {
      // Dictionary.Add throws on a repeated value, so each mode must map to exactly one string.
      controlModesToString.Add(entry.Value,entry.Key);
    }
    foreach(KeyValuePair<string,AccelerationMode> entry in stringToAccelerationModes) {
      accelerationModesToString.Add(entry.Value,entry.Key);
    }
    foreach(KeyValuePair<string,CameraMode> entry in stringToCameraModes) {
      cameraModesToString.Add(entry.Value,entry.Key);
    }
    foreach(KeyValuePair<string,string> entry in stringToLanguageCodes) {
      languageCodesToString.Add(entry.Value,entry.Key);
    }
    foreach(KeyValuePair<string,int> entry in stringToQuality) {
      qualityToString.Add(entry.Value,entry.Key);
    }

    //initial settings of lists
    sfxToggle.isChecked = DataController.instance.sfxVolume > 0;
    musicToggle.isChecked = DataController.instance.musicVolume > 0;

    sensitivitySlider.value = DataController.instance.sensitivity;
    controlList.setValue(controlModesToString[DataController.instance.controlMode]);
    accelerationList.setValue(accelerationModesToString[DataController.instance.accelerationMode]);
    qualityList.setValue(qualityToString[DataController.instance.qualityLevel]);
    speedUnitKMHToggle.isOn = DataController.instance.speedUnitKMH;
    speedUnitMPHToggle.isOn = !DataController.instance.speedUnitKMH;
    trafficDirRightToggle.isOn = DataController.instance.trafficDirRight;
    trafficDirLeftToggle.isOn = !DataController.instance.trafficDirRight;
  }
}

/*
 * Runs a menu panel for setting up a custom game, either free driving or one of several race
 * modes, with traffic, police, weather, lane and race parameters. Awake copies the stored settings
 * from DataController into private fields and onto the widgets, then calls raceModeChanged to show
 * the rows that mode needs. Each widget callback updates one field and calls calculatePrize, which
 * recomputes the prize or multiplier on screen. saveValues writes the fields back to
 * DataController and builds a RaceData on RacingController. buttonStartClicked runs saveValues
 * before it loads the "game" scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.SceneManagement;

public class CustomizeUIController : MonoBehaviour
{
  public GameObject container;
  public GameObject modeList;
  public GameObject racingSettings;
  public GameObject laneSettings;

  public GameObject raceDifficultyRow;
  public GameObject raceRacerCountRow;
  public GameObject raceDistanceRow;
  public GameObject raceTimeRow;
  public Toggle oneWayRow;
  public Toggle twoWayRow;
  public Toggle weatherOpen;
  public Toggle weatherRain;
  public Toggle weatherSnow;
  public Slider trafficRateSlider;
  public Slider trafficSpeedSlider;
  public Slider trafficMobilitySlider;
  public Numerator policeRateNumerator;
  public Slider raceDifficultySlider;
  public Slider raceDistanceSlider;
  public Numerator racerCountNumerator;
  public Slider raceTimeSlider;

  public Text rightTitle;
  public Text modeLabel;
  public Text modeComment;
  public Image modeIcon;
  public Text prizeTitle;
  public Text prizeText;
  public Text raceDistanceLabel;
  public Text raceTimeLabel;

  public Sprite[] modeIcons;

  private bool isRacing;
  private string weatherMode;
  private float trafficRate;
  private float trafficSpeed;
  private float trafficMobility;
  private float policeRate;
  private RaceMode raceMode;
  private float raceDifficulty;
  private float raceDistance;
  private float racerCount;
  private float raceTime;
  private LaneType laneType;
  private int prizeCoin;
  /// <summary>
  /// Police rate is stored as a fraction but shown on the numerator in tenths: policeRate 0.3
  /// displays as 3, and policeRateChanged divides by this to convert back.
  /// </summary>
  private const float maxPolice = 10f;

  /// <summary>
  /// Reads through instance, so a CustomizeUIController must exist in the loaded scene.
  /// </summary>
  public static bool isOpen
  {
    get
    {
      return instance.container.activeSelf;
    }
  }

  static CustomizeUIController _instance;
	/// <summary>
	/// Looks up the controller lazily on first access; Awake also assigns it, so the last
	/// controller to wake wins.
	/// </summary>
	public static CustomizeUIController instance
	{
		get
		{
      if (_instance == null)
      {
        _instance = FindObjectOfType<CustomizeUIController>();
      }
			return _instance;
		}
	}

	/// <summary>
	/// Fields are loaded before raceModeChanged runs at the end, because it reads policeRate,
	/// racerCount and raceTime to pick defaults and lane locks.
	/// </summary>
	void Awake()
	{
		_instance = this;

    weatherMode = DataController.instance.customizableModeWeatherMode;
    trafficRate = DataController.instance.customizableModeTrafficRate;
    trafficSpeed = DataController.instance.customizableModeTrafficSpeed;
    trafficMobility = DataController.instance.customizableModeTrafficMobility;
    policeRate = DataController.instance.customizableModePoliceRate;
    isRacing = DataController.instance.customizableModeIsRacing;

    raceMode = DataController.instance.customizableModeRaceMode;
    raceDifficulty = DataController.instance.customizableModeRaceDifficulty;
    raceDistance = DataController.instance.customizableModeRaceDistance;
    racerCount = DataController.instance.customizableModeRacerCount;
    raceTime = DataController.instance.customizableModeRaceTime;
    laneType = DataController.instance.selectedLaneType;

    trafficRateSlider.value = trafficRate;
    trafficSpeedSlider.value = trafficSpeed;
    trafficMobilitySlider.value = trafficMobility;

    policeRateNumerator.value = policeRate * maxPolice;

    raceDifficultySlider.value = raceDifficulty;
    raceDistanceSlider.value = raceDistance;
    racerCountNumerator.value = racerCount;
    raceTimeSlider.value = raceTime;

    oneWayRow.isOn = laneType == LaneType.Oneway;
    twoWayRow.isOn = laneType == LaneType.Twoway;

    // Any value other than "rain" or "snow", including null, counts as open weather.
    weatherOpen.isOn = weatherMode != "rain" && weatherMode != "snow";
    weatherRain.isOn = weatherMode == "rain";
    weatherSnow.isOn = weatherMode == "snow";

    // Mode toggles are matched by name against the lowercased enum name; for example,
    // RaceMode.NoCrash matches a toggle named "nocrash".
    Toggle[] modeToggles = modeList.transform.GetComponentsInChildren<Toggle>();
    foreach (Toggle toggle in modeToggles)
    {
      if(isRacing)
        toggle.isOn = toggle.name == raceMode.ToString().ToLower();
      else
        toggle.isOn = toggle.name == "free";
    }

    raceModeChanged (isRacing ? raceMode.ToString().ToLower() : "free");
	}

  public void display()
  {
    container.SetActive(true);

    // The prize is refreshed on each opening because the level's time of day
    // (ApplicationController.currentWeatherType) can differ from the last time.
    calculatePrize();

    // Desert permits only open weather, Village and City forbid snow, and every other level type
    // allows all three; a selected weather that is not allowed is switched back to open.
    if (ApplicationController.currentLevelType == LevelType.Desert) {
      if (weatherRain.isOn || weatherSnow.isOn) {
        weatherOpen.isOn = true;
      }
      weatherSnow.interactable = false;
      weatherRain.interactable = false;
    } else if (ApplicationController.currentLevelType == LevelType.Village || ApplicationController.currentLevelType == LevelType.City) {
      if (weatherSnow.isOn) {
        weatherOpen.isOn = true;
      }
      weatherSnow.interactable = false;
      weatherRain.interactable = true;
    } else {
      weatherSnow.interactable = true;
      weatherRain.interactable = true;
    }
  }

  public void hide()
  {
    container.SetActive(false);
  }

  /// <summary>
  /// Copies the private fields, not the widget values, into DataController, so the fields must
  /// already reflect the user's choices.
  /// </summary>
  public void saveValues()
  {
    ApplicationController.currentGameType = GameType.Customizable;
    DataController.instance.selectedGameType = GameType.Customizable;
    ApplicationController.currentLaneType = laneType;

    DataController.instance.customizableModeIsRacing = isRacing;
    DataController.instance.customizableModeWeatherMode = weatherMode;
    DataController.instance.customizableModeTrafficRate = trafficRate;
    DataController.instance.customizableModeTrafficSpeed = trafficSpeed;
    DataController.instance.customizableModeTrafficMobility = trafficMobility;
    DataController.instance.customizableModePoliceRate = policeRate;

    DataController.instance.customizableModeRaceMode = raceMode;
    DataController.instance.customizableModeRaceDifficulty = raceDifficulty;
    DataController.instance.customizableModeRaceDistance = raceDistance;
    DataController.instance.customizableModeRacerCount = racerCount;
    // Race time is floored when it is saved, so 45.7 seconds is stored as 45.
    DataController.instance.customizableModeRaceTime = Mathf.Floor(raceTime);
    DataController.instance.selectedLaneType = laneType;

    RacingController racingController = RacingController.instance;
    racingController.currentRacingType = RacingType.Customized;
    racingController.customizedRace = new RaceData ();
    racingController.customizedRace.id = 1;
    racingController.customizedRace.racingType = RacingType.Customized;
    racingController.customizedRace.raceMode = raceMode;
    // The race's weather type comes from the selected level, independent of the rain/snow choice
    // made here.
    racingController.customizedRace.weatherType = DataController.instance.getSelectedWeatherForLevel(DataController.instance.selectedLevel);
    racingController.customizedRace.difficulty = raceDifficulty;
    racingController.customizedRace.policeRate = policeRate;
    racingController.customizedRace.time = Mathf.Floor(raceTime);
    racingController.customizedRace.trafficMobility = trafficMobility;
    racingController.customizedRace.trafficRate = trafficRate;

    // The distance slider is read as kilometres or miles depending on the unit setting and
    // converted to metres; a value of 5 becomes 5000 or 8046.72.
    if (DataController.instance.speedUnitKMH) {
      racingController.customizedRace.distance = raceDistance * 1000f;
    } else {
      racingController.customizedRace.distance = raceDistance * 1609.344f; // miles
    }

    // Reads the value stored a few lines above, so it equals weatherMode; open weather sets
    // neither flag here.
    if (DataController.instance.customizableModeWeatherMode == "rain") {
      racingController.customizedRace.rain = true;
    } else if(DataController.instance.customizableModeWeatherMode == "snow") {
      racingController.customizedRace.snow = true;
    }

    int rCount = (int)racerCount;
    racingController.customizedRace.racers = new RacerLabels[rCount];
    // Takes a contiguous run of racers from RacingController's roster that starts further along as
    // difficulty rises. With 12 racers, 4 chosen and difficulty 0.5, the start is 1 + floor(6 ×
    // 0.5) = 4, so indices 4 to 7 are used; difficulty 1 gives 7 to 10. Index 0 is never picked,
    // and a racerCount of 0 (Timed mode) yields an empty array.
    int firstRacerIndex = 1 + Mathf.FloorToInt((racingController.racers.Length - rCount - 2) * racingController.customizedRace.difficulty);
    for (int i = 0; i < racingController.customizedRace.racers.Length; i++) {
      racingController.customizedRace.racers[i] = racingController.racers [firstRacerIndex + i].label;
    }
    racingController.customizedRace.prizeCoin = prizeCoin;
    // Integer division, so a prize of 12345 coins gives 1234 XP.
    racingController.customizedRace.prizeXP = prizeCoin / 10;
  }

  /// <summary>
  /// Racing modes get a coin prize built from a mode base scaled by the settings; free driving gets
  /// a score multiplier, which is shown with two decimals and stored in prizeCoin as hundredths.
  /// </summary>
  private void calculatePrize()
  {
    float multiplier = 0f;

    if(isRacing)
    {
      if(raceMode == RaceMode.Normal)
        multiplier += 3000f;
      if(raceMode == RaceMode.Nitro)
        multiplier += 4000f;
      if(raceMode == RaceMode.NoCrash)
        multiplier += 5000f;

      // For Elimination only the mode base is scaled by time; for example, 60 seconds turns 6000
      // into 3600.
      if(raceMode == RaceMode.Elimination)
      {
        multiplier += 6000f;
        multiplier *= raceTime * 0.01f;
      }

      if(raceMode == RaceMode.NoTraffic)
      {
        multiplier += 5000;
      }

      // Timed folds distance into its base before scaling by time, so longer time lowers the
      // prize: 0 seconds gives 1.5×, 225 gives 1×, and the slider maximum of 600 gives about
      // 0.17×.
      if(raceMode == RaceMode.Timed)
      {
        multiplier += 6000f;
        multiplier += 1000f * (raceDistance / 10f);
        multiplier *= 1.5f - (raceTime / 450f);
      }

      // Worked example for Normal with traffic rate, speed and mobility all at 0.5: 3000 × 1.0 ×
      // 1.0 × 1.25 = 3750. Adding 3 racers and 10 km gives 3750 + 1500 + 1000 = 6250, and
      // difficulty 0.5 then yields 9375.
      if(raceMode != RaceMode.NoTraffic)
      {
        multiplier *= trafficRate + 0.5f;
        multiplier *= 0.95f + trafficMobility * 0.1f;
        multiplier *= 1.5f - trafficSpeed * 0.5f;
      }

      if(raceMode != RaceMode.Timed)
      {
        multiplier += 500f * racerCount;
        multiplier += 1000f * (raceDistance / 10f);
      }

      multiplier *= raceDifficulty + 1;
      // policeRate runs from 0 to 1 here, so police add at most 10 percent.
      multiplier *= 1f + policeRate * 0.1f;


      // Time of day (evening, night) and rain/snow are separate settings, and their bonuses
      // multiply together.
      if(ApplicationController.currentWeatherType == WeatherType.Evening)
        multiplier *= 1.1f;
      if(ApplicationController.currentWeatherType == WeatherType.Night)
        multiplier *= 1.2f;
      if (weatherMode == "rain")
        multiplier *= 1.1f;
      if (weatherMode == "snow")
        multiplier *= 1.2f;

      prizeCoin = (int)multiplier;
      prizeText.text = prizeCoin.ToString("N0") + "C";
      prizeTitle.text = LocalizationManager.GetTranslation("bigprize");
    }
    else
    {
      // Example: traffic rate 1, speed 0, mobility 0, one-way lanes, no police, open weather in
      // daytime gives 1.5 × 1.25 = 1.875, shown as "1.88c" and stored as prizeCoin 187.
      multiplier = trafficRate * 1.5f;
      multiplier *= 1.25f - (trafficSpeed * 0.25f);
      multiplier *= 1f + trafficMobility * 0.25f;
      if(laneType == LaneType.Twoway)
        multiplier *= 1.1f;
      
      // Police and rain/snow add to the multiplier instead of scaling it.
      multiplier += policeRate * 1f;
      if (weatherMode == "rain")
        multiplier += 0.1f;
      if (weatherMode == "snow")
        multiplier += 0.2f;
      
      if(ApplicationController.currentWeatherType == WeatherType.Evening)
        multiplier *= 1.1f;
      else if(ApplicationController.currentWeatherType == WeatherType.Night)
        multiplier *= 1.2f;

      prizeCoin = (int)(multiplier * 100);
      prizeText.text = multiplier.ToString("0.00") + "c";
      prizeTitle.text = LocalizationManager.GetTranslation("gainmultiplier");
    }
  }

  // BUTTONS
  public void buttonStartClicked()
  {
    // Saving comes first, because the game scene reads the RaceData that saveValues just built.
    saveValues();
    hide();

    MapController.instance.hide();
    TopMenuController.instance.Hide ();
    LoadingController.instance.display(isRacing);
    MenuSoundController.stopMenuMusic();
    DataController.instance.customizableModeTried = true;
    TrainerController.shouldDisplayTrainerForCustomizableMode = false;
    SceneManager.LoadScene("game");
  }

  public void buttonCloseClicked()
  {
    MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

    // Closing also saves, so edits persist even when no game is started.
    saveValues();
    hide();
    MenuController.menuState = MenuState.MAP;
  }

  public void openModeSelect()
  {
    modeList.SetActive(!modeList.activeSelf);
  }

  public void laneModeChanged(bool state)
  {
    // The toggle's on state means one-way; off means two-way.
    laneType = state ? LaneType.Oneway : LaneType.Twoway;
    calculatePrize();
  }

  public void weatherChanged(string newValue)
  {
    weatherMode = newValue;
    calculatePrize();
  }

  public void trafficRateChanged(float newValue)
  {
    trafficRate = newValue;

    // With no traffic, the speed and mobility sliders are reset to zero and locked until the rate
    // is raised again.
    if(trafficRate > 0)
    {
      trafficMobilitySlider.interactable = true;
      trafficSpeedSlider.interactable = true;
    }
    else
    {
      trafficMobilitySlider.value = 0;
      trafficSpeedSlider.value = 0;
      trafficMobilitySlider.interactable = false;
      trafficSpeedSlider.interactable = false;
    }
    calculatePrize();
  }

  public void trafficSpeedChanged(float newValue)
  {
    trafficSpeed = newValue;
    calculatePrize();
  }

  public void trafficMobilityChanged(float newValue)
  {
    trafficMobility = newValue;
    calculatePrize();
  }

  public void policeRateChanged(float newValue)
  {
    policeRate = newValue / maxPolice;

    // In free mode any police force one-way lanes and lock the two-way toggle; in racing modes the
    // lane rows are hidden by raceModeChanged.
    if (!isRacing) {
      if (policeRate > 0) {
        oneWayRow.isOn = true;
        twoWayRow.isOn = false;
        laneType = LaneType.Oneway;
        twoWayRow.interactable = false;
      } else {
        twoWayRow.interactable = true;
      }
    }

    calculatePrize();
  }

  public void raceDifficultyChanged(float newValue)
  {
    raceDifficulty = newValue;
    calculatePrize();
  }

  public void raceDistanceChanged(float newValue)
  {
    raceDistance = newValue;
    raceDistanceLabel.text = ((int)raceDistance).ToString() + " KM";
    calculatePrize();
  }

  public void racerCountChanged(float newValue)
  {
    racerCount = newValue;
    calculatePrize();
  }

  public void raceTimeChanged(float newValue)
  {
    raceTime = newValue;
    raceTimeLabel.text = timeToString(raceTime);
    calculatePrize();
  }

  /// <summary>
  /// Takes "free" or a lowercase RaceMode name. resetOptions first restores default rows and
  /// limits, then each branch turns on only the rows its mode uses. The free branch leaves raceMode
  /// unchanged, so the previous race mode is still what gets saved.
  /// </summary>
  public void raceModeChanged(string newValue)
  {  
    modeList.SetActive(false);

    resetOptions();

    if (newValue == "free") {
      isRacing = false;

      // nada para fazer em traffic mobility, já que é livre

      if (policeRate > 0) {
        oneWayRow.isOn = true;
        twoWayRow.isOn = false;
        laneType = LaneType.Oneway;
        twoWayRow.interactable = false;
      } else {
        twoWayRow.interactable = true;
      }
    } else {
      isRacing = true;
      laneSettings.SetActive(false);
      racingSettings.SetActive(true);
      rightTitle.text = LocalizationManager.GetTranslation("racesettings");

      // The parse ignores case, so "nocrash" maps to NoCrash; a string that matches no RaceMode
      // makes Enum.Parse throw.
      raceMode = (RaceMode)Enum.Parse(typeof(RaceMode), newValue, true);
      racerCount = racerCountNumerator.value;

      // Timed has no rivals: racerCount and raceDifficulty are zeroed even though the locked
      // slider shows 0.5.
      if (raceMode == RaceMode.Timed)
      {
        raceDifficultyRow.SetActive(true);
        raceTimeRow.SetActive(true);
        raceDistanceRow.SetActive(true);
        raceDifficultySlider.value = .5f;
        raceDifficultySlider.interactable = false;

        racerCount = 0;
        raceDifficulty = 0;
      }
      else if (raceMode == RaceMode.Elimination)
      {
        raceDifficultyRow.SetActive(true);
        raceRacerCountRow.SetActive(true);
        raceTimeRow.SetActive(true);

        // Elimination caps the time slider at 60 and clamps the stored time to match; resetOptions
        // restores the 600 cap on the next mode change.
        raceTimeSlider.maxValue = 60;
        if (raceTime > 60)
          raceTime = 60;
        if (racerCount == 0)
          racerCount = 1;

      }
      else if (raceMode == RaceMode.NoTraffic)
      {
        // NoTraffic zeroes and locks all three traffic sliders, and calculatePrize also skips
        // their factors for this mode.
        trafficRateSlider.interactable = false;
        trafficMobilitySlider.interactable = false;
        trafficSpeedSlider.interactable = false;
        trafficRateSlider.value = 0f;
        trafficMobilitySlider.value = 0f;
        trafficSpeedSlider.value = 0f;

        raceDifficultyRow.SetActive(true);
        raceRacerCountRow.SetActive(true);
        raceDistanceRow.SetActive(true);
        raceTime = 1;

        if (racerCount == 0)
          racerCount = 1;
      }
      else
      {
        // The remaining modes fix raceTime at 30. Because OnLocalize reruns this method, a
        // language change also restores these defaults.
        raceDifficultyRow.SetActive(true);
        raceRacerCountRow.SetActive(true);
        raceDistanceRow.SetActive(true);
        raceTime = 30;

        if (racerCount == 0)
          racerCount = 1;
      }
    }

    // Translation keys are built from the lowercase mode name, such as "race_opt_timed".
    modeLabel.text = LocalizationManager.GetTranslation("race_opt_" + newValue.ToLower());
    modeComment.text = LocalizationManager.GetTranslation("race_comment_" + newValue.ToLower());

    // Icons are indexed in this fixed order; a name not listed keeps the previous sprite.
    if (newValue == "free")
      modeIcon.sprite = modeIcons[0];
    else if (newValue == "normal")
      modeIcon.sprite = modeIcons[1];
    else if (newValue == "nocrash")
      modeIcon.sprite = modeIcons[2];
    else if (newValue == "nonitro")
      modeIcon.sprite = modeIcons[3];
    else if (newValue == "notraffic")
      modeIcon.sprite = modeIcons[4];
    else if (newValue == "elimination")
      modeIcon.sprite = modeIcons[5];
    else if (newValue == "timed")
      modeIcon.sprite = modeIcons[6];
    
    modeIcon.SetNativeSize();

    calculatePrize();
  }

  /// <summary>
  /// Restores the free-driving layout and unlocks every slider, undoing any locks or caps a
  /// previous mode applied.
  /// </summary>
  private void resetOptions()
  {
    trafficRateSlider.interactable = true;
    trafficMobilitySlider.interactable = true;
    trafficSpeedSlider.interactable = true;
    raceDifficultySlider.interactable = true;
    raceDifficultyRow.SetActive(false);
    raceRacerCountRow.SetActive(false);
    raceDistanceRow.SetActive(false);
    raceTimeRow.SetActive(false);
    laneSettings.SetActive(true);
    racingSettings.SetActive(false);
    rightTitle.text = LocalizationManager.GetTranslation("lanesettings");

    raceTimeSlider.maxValue = 600;
  }

  /// <summary>
  /// Shows whole minutes and seconds: 125.7 becomes "02:05" and 600 becomes "10:00".
  /// TimeSpan.Minutes excludes hours, so values of an hour or more wrap.
  /// </summary>
  public string timeToString(float time)
  {
    TimeSpan t = TimeSpan.FromMilliseconds(time * 1000);
    return string.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
  }

  /// <summary>
  /// Subscribes while the component is enabled, and OnDisable unsubscribes, so a disabled panel
  /// gets no language callbacks.
  /// </summary>
  void OnEnable()
  {
    LocalizationManager.OnLocalizeEvent += OnLocalize;
  }

  void OnDisable()
  {
    LocalizationManager.OnLocalizeEvent -= OnLocalize;
  }

  /// <summary>
  /// Rebuilds the mode rows and labels in the new language by replaying the current mode.
  /// </summary>
  void OnLocalize()
  {
    raceModeChanged(isRacing ? raceMode.ToString().ToLower() : "free");
    calculatePrize();
  }
}

/*
 * Drives the race menu. Display hides every page, then shows the one for the requested state: the
 * crew list, a crew's race map, the race detail panel over the map, or the free-mode page.
 * Clicking a crew sets RacingController's current gang and draws its race map. Clicking a race
 * point sets the current race and fills the detail panel with the car list and rewards. The chosen
 * car lives in selectedCarData and selectedCarItem, which both car lists share, and a coroutine
 * applies it again one frame after each rebuild. The start buttons spend energy, complete any
 * active go-race tutorial, set ApplicationController state and load a game scene, while fuel and
 * energy events rebuild both car lists as long as the menu is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using I2.Loc;

/// <summary>
/// Inspector fields hold page roots, list parents, prefabs and mode sprites. The private fields
/// carry the selection and tutorial targets from one call to the next.
/// </summary>
public class RaceMenuManager : MonoBehaviour {

  public FuelManager fuelManager;
  public EnergyManager energyManager;
  public GameObject gangsGO;
  public GameObject gangRacesGO;
  public GameObject raceInfoGO;
  public GameObject rewardsGO;
  public GameObject requirementsGO;
  public GameObject gangsListParent;
  public GameObject gangRacesParent;
  public GameObject carListParent;
  public GameObject gangItemPrefab;
  public GameObject gangRaceItemPrefab;
  public GameObject gangBossItemPrefab;
  public GameObject carItemPrefab;
  public ScrollRect gangsScroll;
  public ScrollRect racesScroll;
  public Image raceInfoIcon;
  public Text raceInfoTitle;
  public Text raceInfoDesc;
  public Text raceInfoFuel;
  public Text raceInfoEnergy;
  public GameObject raceInfoRaceButton;
  public GameObject raceInfoFuelButton;
  public GameObject raceInfoEnergyButton;
  public GameObject raceInfoCompleted;
  public GameObject raceInfoLocked;
  public RectTransform mapBg;
  public RectTransform mapRing;
  public GameObject freeModeInfo;
  public GameObject freeModeCarListParent;
  public GameObject freeModeRaceButton;
  public Text freeModeHighscore;

  [Header("Sprites")]
  public Sprite raceNormalSprite;
  public Sprite raceNitroSprite;
  public Sprite raceNoTrafficSprite;
  public Sprite raceNoCrashSprite;
  public Sprite raceTimedSprite;
  public Sprite raceEliminationSprite;
  public Sprite raceBossSprite;
  public Sprite raceLineNormal;
  public Sprite raceLineDotted;

  public Material desaturated;

  /// <summary>
  /// Set in UpdateGangList to the last open, unfinished crew in list order. It stays null if no
  /// crew is in that state, and then no crew-select hint is shown.
  /// </summary>
  Button currentGangButton;
  /// <summary>
  /// Set in UpdateGangRaces to the point at the crew's lastRaceId, and used as the race-select hint
  /// target in GangClicked.
  /// </summary>
  Button currentRaceButton;
  /// <summary>
  /// Set in UpdateGangList to the prize case of the last finished crew whose case is not yet
  /// collected.
  /// </summary>
  Button currentCaseButton;

  /// <summary>
  /// The list item whose "Selection" child is currently shown. Both car lists share it, so
  /// selecting in one list hides the highlight of whichever item was selected last.
  /// </summary>
  GameObject selectedCarItem;
  /// <summary>
  /// Kept across list rebuilds so CarClickedDelayed and FreeModeCarClickedDelayed can select the
  /// same car again. While it is null, they fall back to AllCarsController.currentCarId.
  /// </summary>
  CarData selectedCarData;

  /// <summary>
  /// Stored by UpdateRaceInfo so that CarClicked can check the lock and ValuesChanged can rebuild
  /// the panel with the same flags.
  /// </summary>
  bool currentRaceIsLocked;
  bool currentRaceIsCompleted;

  /// <summary>
  /// Activates the menu object first, so a hidden menu can be shown straight into any page. For
  /// tutorial hints, GORACE is checked before GORACEUPGRADE and both use the same target; the
  /// case-claim hint only shows when neither of those groups is active.
  /// </summary>
  public void Display(MenuState state) {
    gameObject.SetActive(true);

    HideAllPages();

    switch (state) {
      case MenuState.GANGS:
        gangsGO.SetActive(true);

        UpdateGangList();

        if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACE)) {
          // UpdateGangList has just run, so this button reflects the current crew data as of the
          // first build.
          if (currentGangButton != null)
            TutorialController.display(TutorialTypes.GANGSELECT, currentGangButton, 100, true);
        }
        else if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACEUPGRADE)) {
          if (currentGangButton != null)
            TutorialController.display(TutorialTypes.GANGSELECT, currentGangButton, 100, true);
        }
        else if (TutorialController.ShouldDisplayTutorial(TutorialGroup.CASECLAIM)) {
          if (currentCaseButton != null)
            TutorialController.display(TutorialTypes.CASECLAIM, currentCaseButton, 60, true);
        }
        
        break;
      case MenuState.RACES:
        gangRacesGO.SetActive(true);

        break;
      case MenuState.RACEINFO:
        // The race map stays active under the detail panel, so closing the panel returns to the
        // same map.
        gangRacesGO.SetActive(true);
        raceInfoGO.SetActive(true);

        if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACE)) {
          TutorialController.display(TutorialTypes.GORACE, GetChild.Button(raceInfoRaceButton), 100, true);
        }
        else if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACEUPGRADE)) {
          TutorialController.display(TutorialTypes.GORACE, GetChild.Button(raceInfoRaceButton), 100, true);
        }

        break;

      // Free mode rebuilds its car list on every visit, unlike the crew list, which is built only
      // once.
      case MenuState.FREEMODE:
        freeModeInfo.SetActive(true);

        UpdateFreeModeInfo();

        if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACE)) {
          TutorialController.display(TutorialTypes.GORACE, GetChild.Button(freeModeRaceButton), 100, true);
        }
        else if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACEUPGRADE)) {
          TutorialController.display(TutorialTypes.GORACE, GetChild.Button(freeModeRaceButton), 100, true);
        }

        break;
    }
  }

  public void Hide() {
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Only the page roots are hidden here; the menu object itself stays active until Hide is called.
  /// </summary>
  private void HideAllPages() {
    gangsGO.SetActive(false);
    gangRacesGO.SetActive(false);
    raceInfoGO.SetActive(false);
    freeModeInfo.SetActive(false);
  }

  /// <summary>
  /// The crew list is built only once. Later calls just scroll, so changes to the items after the
  /// first build come only from code that edits them directly, as CollectClicked does.
  /// </summary>
  void UpdateGangList() {
    if (gangsListParent.transform.childCount > 0) {
      ScrollToCurrentGang();
      return;
    }

    Utilities.ClearChilds(gangsListParent);

    // count is the slot (0 to 3) inside the current group of four. isLocked stays true only while
    // every crew in that group is closed.
    int count = 0;
    bool isLocked = true;

    GameObject gangGroup = null;

    // Crews are packed four to a gangItemPrefab instance, in slots named gang0 to gang3. For
    // example, crew index 5 lands in the second group, in slot gang1.
    for (int i = 0; i < RacingController.instance.gangsRaces.Length; i++) {
      var gangData = RacingController.instance.gangsRaces[i];
      var bossRacer = RacingController.instance.GetRacerDataFromName(gangData.boss);

      if (count == 0) {
        gangGroup = Utilities.AddChild(gangsListParent, gangItemPrefab);
      }
      
      GameObject newGangItem = GetChild.Object(gangGroup, "Gangs", "gang" + count);
      // lastRaceId is clamped to the range 0 to races.Length, so progress never passes 100%. For
      // example, 2 of 8 races gives 0.25, which shows "25".
      int lastCompletedRaceId = Mathf.Clamp(gangData.lastRaceId, 0, gangData.races.Length);
      float progressVal = (float)lastCompletedRaceId / gangData.races.Length;
      
      GetChild.Text(newGangItem, "gang").text = gangData.name;
      GetChild.Text(newGangItem, "name").text = bossRacer.avatar.name;
      GetChild.Text(newGangItem, "progress", "value").text = Mathf.RoundToInt(progressVal * 100).ToString();
      // The fill is mapped into the range 0.08 to 0.92. For example, 0.25 gives 0.08 + 0.84 × 0.25
      // = 0.29, so 0% still shows a sliver of bar and 100% never fills it completely.
      GetChild.Image(newGangItem, "progress", "progressFg").fillAmount = Mathf.Lerp(0.08f, 0.92f, progressVal);
      
      var avatar = GetChild.Image(newGangItem, "avatar");
      avatar.sprite = bossRacer.avatar.photo;
      avatar.SetNativeSize();

      // One open crew is enough to keep the whole group of four from collapsing into a lock card.
      if (gangData.isOpen) {
        isLocked = false;

        // A finished crew stays clickable. If its case is still unclaimed, the prize case replaces
        // the progress bar until CollectClicked swaps them back.
        if (gangData.isDone) {
          GetChild.Object(newGangItem, "active").SetActive(false);
          GetChild.Button(newGangItem).onClick.AddListener(() => GangClicked(gangData.id));
          if (!gangData.isCollected) {
            GetChild.Object(newGangItem, "prizeCase").SetActive(true);
            GetChild.Object(newGangItem, "progress").SetActive(false);
            currentCaseButton = GetChild.Button(newGangItem, "prizeCase");
            currentCaseButton.onClick.AddListener(() => CollectClicked(gangData, newGangItem));
          }
        } else {
          GetChild.Object(newGangItem, "active").SetActive(true);
          GetChild.Button(newGangItem).onClick.AddListener(() => GangClicked(gangData.id));
          // Overwritten on each open, unfinished crew, so the last such crew in list order wins.
          currentGangButton = GetChild.Button(newGangItem);
        }
      } else {
        // A closed crew gets no click listener; it is only dimmed and shows a lock.
        newGangItem.GetComponent<CanvasGroup>().alpha = 0.3f;
        GetChild.Object(newGangItem, "active").SetActive(false);
        GetChild.Object(newGangItem, "progress").SetActive(false);
        GetChild.Object(newGangItem, "lock").SetActive(true);
      }
      count++;

      // After the fourth crew, the group header takes that crew's name and boss avatar. A group
      // whose four crews are all closed shrinks to a 333×607 lock card, and its crew slots and
      // avatar are hidden.
      if (count > 3) {
        count = 0;
        GetChild.Text(gangGroup, "name").text = gangData.name;
        var groupAvatar = GetChild.Image(gangGroup, "avatar");
        groupAvatar.sprite = bossRacer.avatar.avatar;
        groupAvatar.SetNativeSize();

        if (isLocked) {
          GetChild.RectTransform(gangGroup).sizeDelta = new Vector2(333, 607);
          GetChild.Object(gangGroup, "lock").SetActive(true);
          GetChild.Object(gangGroup, "Gangs").SetActive(false);
          groupAvatar.color = GameColors.transparent;
        }
        
        // The flag is reset so the next group of four is judged on its own crews.
        isLocked = true;
      }

    }
    
    // Reading child positions waits until the end of the frame, after the newly added groups have
    // been laid out and drawn once.
    StartCoroutine(ScrollToCurrentGangCoroutine());
  }

  IEnumerator ScrollToCurrentGangCoroutine() {
    yield return new WaitForEndOfFrame();
    ScrollToCurrentGang();
  }

  /// <summary>
  /// Finds the last open, unfinished crew and takes the x position of its group. Integer division
  /// maps crew 9 to group 2. xPos stays 0 when no crew matches, which scrolls toward the start.
  /// </summary>
  void ScrollToCurrentGang() {
    float xPos = 0;
    for (int i = 0; i < RacingController.instance.gangsRaces.Length; i++) {
      var gangData = RacingController.instance.gangsRaces[i];
      if (gangData.isOpen && !gangData.isDone) {
        int groupIndex = Mathf.FloorToInt(i / 4);
        xPos = GetChild.RectTransform(gangsListParent.transform.GetChild(groupIndex).gameObject).anchoredPosition.x;
      }
    }

    // The group's x is turned into a normalized scroll value against the width of the crew list
    // parent.
    gangsScroll.horizontalNormalizedPosition = ScrollToPosition(xPos, gangsListParent.GetComponent<RectTransform>().sizeDelta);
  }

  /// <summary>
  /// Rebuilds the map for one crew. The ring is parked at y 1000 until the current point is found.
  /// Seeding with the crew id gives the same vertical offsets on every visit, and because the seed
  /// is Unity's global random state, it also sets what later Random calls return.
  /// </summary>
  public void UpdateGangRaces(Gangs gang) {
    Utilities.ClearChilds(gangRacesParent);
    mapRing.anchoredPosition = new Vector2(0, 1000);
    UnityEngine.Random.InitState(gang.id);

    GameObject prevRaceItem = null;

    Rect scr_rect = mapBg.transform.parent.GetComponent<RectTransform>().rect;
    float sizeX = 200;
    float ringVal = 0;

    // The points share the panel width minus 400, but never sit closer than 250 apart. For
    // example, a width of 1400 with 6 races gives 1000 / 5 = 200, so the step becomes 250.
    float ringPointerStep = Mathf.Max((scr_rect.width - 400) / Mathf.Max(gang.races.Length-1, 1), 250);
    
    for (int i = 0; i < gang.races.Length; i++) {
      bool isDone = false;
      bool isLocked = false;

      var raceData = gang.races[i];
      if (raceData != null) {
        GameObject newItem;

        if (raceData.raceMode == RaceMode.Boss) {
          newItem = Utilities.AddChild(gangRacesParent, gangBossItemPrefab);
        } else {
          newItem = Utilities.AddChild(gangRacesParent, gangRaceItemPrefab);
        }

        // Points start at x 200 and advance by one step each, with a random y between -100 and
        // 100.
        GetChild.RectTransform(newItem).anchoredPosition = new Vector2(ringPointerStep * i + 200, UnityEngine.Random.Range(-100f, 100f));
        
        // The map width comes to 200 + (races - 1) × step + 200. For example, 6 races at a step of
        // 250 gives 1650, which leaves 200 past the last point at x 1450.
        if (i+1 < gang.races.Length) {
          sizeX += ringPointerStep;
        }
        
        if (raceData.raceMode == RaceMode.Boss) {
          // A boss point shows the photo of its first racer. Its icon is never tinted by the lock
          // state below.
          RacerData racer = RacingController.instance.GetRacerDataFromName(raceData.racers[0]);
          GetChild.Image(newItem, "icon").sprite = racer.avatar.photo;
        } else {
          var icon = GetChild.Image(newItem, "icon");

          if (raceData.raceMode == RaceMode.Nitro) {
            icon.sprite = raceNitroSprite;
          } else if (raceData.raceMode == RaceMode.NoCrash) {
            icon.sprite = raceNoCrashSprite;
          } else if (raceData.raceMode == RaceMode.NoTraffic) {
            icon.sprite = raceNoTrafficSprite;
          } else if (raceData.raceMode == RaceMode.Timed) {
            icon.sprite = raceTimedSprite;
          } else if (raceData.raceMode == RaceMode.Elimination) {
            icon.sprite = raceEliminationSprite;
          } else {
            icon.sprite = raceNormalSprite;
          }

          icon.SetNativeSize();

          var line = GetChild.Image(newItem, "line");
          // The colour is based on currentGang, not on the gang argument. GangClicked sets the
          // current gang before this method runs so that the two match. The line on point i draws
          // the segment to point i+1, so that segment is solid only when i is less than
          // lastRaceId.
          if (RacingController.instance.currentGang.lastRaceId < i) {
            line.sprite = raceLineDotted;
            line.color = GameColors.racePointLine;
          }
          //Current
          else if (RacingController.instance.currentGang.lastRaceId == i) {
            line.sprite = raceLineDotted;
            line.color = GameColors.racePointLine;
          } else {
            line.sprite = raceLineNormal;
            line.color = GameColors.racePointDone;
          }
        }

        //Locked
        if (RacingController.instance.currentGang.lastRaceId < i) {
          GetChild.Image(newItem, "bg").color = GameColors.racePointLocked;
          if (raceData.raceMode != RaceMode.Boss)
            GetChild.Image(newItem, "icon").color = GameColors.racePointIconLocked;
          isLocked = true;
        //Current
        } else if (RacingController.instance.currentGang.lastRaceId == i) {
          GetChild.Image(newItem, "bg").color = GameColors.racePointActive;
          if (raceData.raceMode != RaceMode.Boss)
            GetChild.Image(newItem, "icon").color = GameColors.racePointIconActive;
          mapRing.anchoredPosition = GetChild.RectTransform(newItem).anchoredPosition;
          ringVal = mapRing.anchoredPosition.x;

          currentRaceButton = GetChild.Button(newItem);
        } else {
          GetChild.Image(newItem, "bg").color = GameColors.racePointDone;
          if (raceData.raceMode != RaceMode.Boss)
            GetChild.Image(newItem, "icon").color = GameColors.racePointIconDone;
          isDone = true;
        }

        // The previous point's line child is stretched toward this point. Its length is the offset
        // between the two points, it is pivoted at its left end, and it is rotated by atan2. For
        // example, an offset of (250, 100) gives a length of about 269.3 and an angle of about
        // 21.8°.
        if (prevRaceItem != null) {
          RectTransform lineRect = GetChild.RectTransform(prevRaceItem, "line");
          var offset = GetChild.RectTransform(newItem).anchoredPosition - GetChild.RectTransform(prevRaceItem).anchoredPosition;
          lineRect.sizeDelta = new Vector2(offset.magnitude, 2);
          lineRect.pivot = new Vector2(0, 0.5f);
          lineRect.localPosition = new Vector2(0, 0);
          float angle = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg;
          lineRect.localRotation = Quaternion.Euler(0, 0, angle);
        } else {
          // The first point's line is cleared here. It is resized toward the second point on the
          // next pass, so a crew with a single race shows no line.
          RectTransform lineRect = GetChild.RectTransform(newItem, "line");
          lineRect.sizeDelta = new Vector2(0, 0);
        }

        // raceData, isDone and isLocked are declared inside the loop, so each listener keeps its
        // own values from the time the map was built.
        newItem.GetComponent<Button>().onClick.AddListener(() => GangRaceClicked(gang.id, raceData.id, isDone, isLocked));
        prevRaceItem = newItem;
      }
    }
    sizeX += 200;
    mapBg.sizeDelta = new Vector2(sizeX, scr_rect.height);
    // The map scrolls to centre the ring. When no point matches lastRaceId, ringVal stays 0 and
    // the map scrolls toward its start.
    racesScroll.horizontalNormalizedPosition = ScrollToPosition(ringVal, mapBg.sizeDelta);
  }

  /// <summary>
  /// The title and description are read from RacingController's currentRace, while the icon and
  /// rewards use the race argument. GangRaceClicked sets currentRaceId just before calling this
  /// method.
  /// </summary>
  void UpdateRaceInfo(RaceData race, bool isDone, bool isLocked) {
    Utilities.ClearChilds(carListParent);
    for (int i = 0; i < AllCarsController.instance.myCars.Count; i++) {
      CarData carData = AllCarsController.instance.myCars[i];

      GameObject carItem = Utilities.AddChild(carListParent, carItemPrefab);
      // Each item is named after the car's uniqueId so that CarClicked can find it with
      // transform.Find.
      carItem.name = carData.uniqueId;

      GetChild.Text(carItem, "Name").text = carData.name;
      GetChild.Text(carItem, "PRank", "value").text = carData.currentPR.ToString();
      GetChild.Text(carItem, "Fuel", "value").text = carData.currentFuel.ToString();

      // The class icon array is indexed by the car group's enum value.
      GetChild.Image(carItem, "Class").sprite = AllCarsController.instance.classIcons[(int)carData.group];
      GetChild.RawImage(carItem, "Car").texture = CarRenderController.instance.getCarTexture(carData);

      SetCarStageStars(GetChild.Object(carItem, "Stars"), carData.baseStage, carData.maxStage);

      carItem.GetComponent<Button>().onClick.AddListener(() => CarClicked(carData.uniqueId));
    }
    // The localization keys use the lowercase mode name, so Nitro reads "race_opt_nitro" and
    // "race_comment_nitro".
    raceInfoTitle.text = LocalizationManager.GetTranslation("race_opt_" + RacingController.instance.currentRace.raceMode.ToString().ToLower());
    raceInfoDesc.text = LocalizationManager.GetTranslation("race_comment_" + RacingController.instance.currentRace.raceMode.ToString().ToLower());

    raceInfoEnergy.text = RacingController.instance.currentGang.energyPerRace.ToString();
    if (race.raceMode == RaceMode.Nitro) {
      raceInfoIcon.sprite = raceNitroSprite;
    } else if (race.raceMode == RaceMode.NoCrash) {
      raceInfoIcon.sprite = raceNoCrashSprite;
    } else if (race.raceMode == RaceMode.NoTraffic) {
      raceInfoIcon.sprite = raceNoTrafficSprite;
    } else if (race.raceMode == RaceMode.Timed) {
      raceInfoIcon.sprite = raceTimedSprite;
    } else if (race.raceMode == RaceMode.Elimination) {
      raceInfoIcon.sprite = raceEliminationSprite;
    } else {
      raceInfoIcon.sprite = raceNormalSprite;
    }
    raceInfoIcon.SetNativeSize();

    currentRaceIsCompleted = isDone;
    currentRaceIsLocked = isLocked;

    // Integer division by 5 leaves 20% of the coin prize with the remainder dropped. For example,
    // 1234 shows as 246.
    if (currentRaceIsCompleted) {
      //Done card can't be given.
      GetChild.Object(rewardsGO, "card").SetActive(false);
      //Reduce coin prize to 20%
      GetChild.Text(rewardsGO, "coin", "value").text = (race.prizeCoin / 5).ToString("N0");
    }
    else {
      GetChild.Object(rewardsGO, "card").SetActive(true);
      GetChild.Image(rewardsGO, "card", "icon").sprite = InventoryController.instance.cardSmallIcons[(int)race.prizeCardType];
      GetChild.Image(rewardsGO, "card", "icon").SetNativeSize();
      GetChild.Text(rewardsGO, "card", "value").text = "X" + race.prizeCardCount;
      GetChild.Text(rewardsGO, "coin", "value").text = race.prizeCoin.ToString("N0");
    }

    GetChild.Text(rewardsGO, "xp", "value").text = race.prizeXP.ToString("N0");

    // The "000" format pads the required rank to three digits, so 45 shows as "045".
    GetChild.Text(requirementsGO, "value").text = race.requirePR.ToString("000");

    raceInfoCompleted.SetActive(currentRaceIsCompleted);
    raceInfoLocked.SetActive(currentRaceIsLocked);
    // Locked races hide the start button. Completed races keep it and can be replayed, except for
    // the tutorial race below.
    raceInfoRaceButton.SetActive(!currentRaceIsLocked);

    //If tutorial! Tutorial will complete and dont show race button!
    if (race.raceMode == RaceMode.Tutorial && currentRaceIsCompleted) {
      raceInfoRaceButton.SetActive(false);
    }

    // The car selection is applied again one frame later, once the rebuilt items exist.
    StartCoroutine(CarClickedDelayed());
  }

  /// <summary>
  /// Builds the same car items as UpdateRaceInfo, but in the free-mode list and wired to
  /// FreeModeCarClicked, which does no lock or energy check.
  /// </summary>
  void UpdateFreeModeInfo() {
    Utilities.ClearChilds(freeModeCarListParent);
    for (int i = 0; i < AllCarsController.instance.myCars.Count; i++) {
      CarData carData = AllCarsController.instance.myCars[i];

      GameObject carItem = Utilities.AddChild(freeModeCarListParent, carItemPrefab);
      carItem.name = carData.uniqueId;

      GetChild.Text(carItem, "Name").text = carData.name;
      GetChild.Text(carItem, "PRank", "value").text = carData.currentPR.ToString();
      GetChild.Text(carItem, "Fuel", "value").text = carData.currentFuel.ToString();

      GetChild.Image(carItem, "Class").sprite = AllCarsController.instance.classIcons[(int)carData.group];
      GetChild.RawImage(carItem, "Car").texture = CarRenderController.instance.getCarTexture(carData);

      SetCarStageStars(GetChild.Object(carItem, "Stars"), carData.baseStage, carData.maxStage);

      carItem.GetComponent<Button>().onClick.AddListener(() => FreeModeCarClicked(carData.uniqueId));
    }

    freeModeHighscore.text = DataController.instance.highscore.ToString("N0");
    StartCoroutine(FreeModeCarClickedDelayed());
  }

  #region Clicks

  /// <summary>
  /// Free mode always costs 1 energy; below that, the energy panel opens and no energy is spent.
  /// Only the first active go-race tutorial group is completed.
  /// </summary>
  public void FreeModeButtonClicked() {
    if (EnergyDataController.energy < 1) {
      energyManager.Display();
      return;
    }
    
    EnergyDataController.UseEnergy(1);
    MenuController.instance.ShowLoading();

    MenuSoundController.stopMainMenuMusic();

    //If one of the game tutorials active, complete it
    if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACE)) {
      TutorialController.CompletedTutorial(TutorialGroup.GORACE);
    }
    else if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACEUPGRADE)) {
      TutorialController.CompletedTutorial(TutorialGroup.GORACEUPGRADE);
    }

    // Free mode runs as the Missions game type on one-way lanes.
    ApplicationController.currentGameType = GameType.Missions;
    ApplicationController.currentLaneType = LaneType.Oneway;
    DataController.instance.selectedGameType = ApplicationController.currentGameType;

    // Range(0, 100) returns 0 to 99, so values below 50 give night half of the time.
    if (UnityEngine.Random.Range(0, 100) < 50) {
      ApplicationController.currentWeatherType = WeatherType.Night;
      SceneManager.LoadScene("game_beach_night");
    }
    else {
      ApplicationController.currentWeatherType = WeatherType.Day;
      SceneManager.LoadScene("game_beach");
    }
  }

  /// <summary>
  /// Restores the previous selection after a rebuild, or falls back to the car last stored in
  /// AllCarsController.currentCarId.
  /// </summary>
  IEnumerator FreeModeCarClickedDelayed() {
    yield return new WaitForEndOfFrame();
    if (selectedCarData != null) {
      FreeModeCarClicked(selectedCarData.uniqueId);
    } else {
      FreeModeCarClicked(AllCarsController.currentCarId);
    }
  }

  /// <summary>
  /// Unlike CarClicked, this method always stores the car as currentCarId, with no energy or lock
  /// check.
  /// </summary>
  public void FreeModeCarClicked(string carId) {
    selectedCarData = AllCarsController.GetMyCarWithId(carId);
    
    if (selectedCarItem != null)
      GetChild.Object(selectedCarItem, "Selection").SetActive(false);
    
    var item = freeModeCarListParent.transform.Find(carId);
    if (item != null) {
      selectedCarItem = item.gameObject;
      GetChild.Object(selectedCarItem, "Selection").SetActive(true);
    }

    AllCarsController.currentCarId = carId;
  }

  /// <summary>
  /// Runs the same sequence as FreeModeButtonClicked: 1 energy, the Missions type, one-way lanes
  /// and a random day or night scene.
  /// </summary>
  public void MultiplayerButtonClicked() {
    if (EnergyDataController.energy < 1) {
      energyManager.Display();
      return;
    }
    
    EnergyDataController.UseEnergy(1);
    MenuController.instance.ShowLoading();

    MenuSoundController.stopMainMenuMusic();

    //If one of the game tutorials active, complete it
    if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACE)) {
      TutorialController.CompletedTutorial(TutorialGroup.GORACE);
    }
    else if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACEUPGRADE)) {
      TutorialController.CompletedTutorial(TutorialGroup.GORACEUPGRADE);
    }

    ApplicationController.currentGameType = GameType.Missions;
    ApplicationController.currentLaneType = LaneType.Oneway;
    DataController.instance.selectedGameType = ApplicationController.currentGameType;

    if (UnityEngine.Random.Range(0, 100) < 50) {
      ApplicationController.currentWeatherType = WeatherType.Night;
      SceneManager.LoadScene("game_beach_night");
    }
    else {
      ApplicationController.currentWeatherType = WeatherType.Day;
      SceneManager.LoadScene("game_beach");
    }
  }

  /// <summary>
  /// Returns the normalized scroll value that centres x = pos, taking the viewport width as the
  /// screen aspect ratio times the content height. For example, with a width of 3000, a height of
  /// 1000 and a 16:9 screen, the viewport is about 1778 wide, so the scale is about 2.455 and pos
  /// 2000 gives about 0.909. Points near either end give values outside the range 0 to 1.
  /// </summary>
  float ScrollToPosition(float pos, Vector2 size) {
    var ratio = (float)Screen.width / Screen.height;
    var scale = size.x / (size.x - ratio * size.y);
    var posN = pos / size.x;
    return 0.5f + (posN - 0.5f) * scale;
  }

  /// <summary>
  /// Same fallback as FreeModeCarClickedDelayed, but it goes through CarClicked, so the requirement
  /// panel and the energy check apply.
  /// </summary>
  IEnumerator CarClickedDelayed() {
    yield return new WaitForEndOfFrame();
    if (selectedCarData != null) {
      CarClicked(selectedCarData.uniqueId);
    } else {
      CarClicked(AllCarsController.currentCarId);
    }
  }

  /// <summary>
  /// The current gang must be set before UpdateGangRaces runs, because the map's lock states read
  /// currentGang. gangsRaces is indexed directly by gangId.
  /// </summary>
  public void GangClicked(int gangId) {
    MenuController.instance.DisplayScreen(MenuState.RACES, true, StoreTypes.Cases);

    RacingController.instance.SetCurrentGang(gangId);

    UpdateGangRaces(RacingController.instance.gangsRaces[gangId]);

    if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACE) ||
      TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACEUPGRADE)) {
      // The hint target is the currentRaceButton that UpdateGangRaces has just set.
      TutorialController.display(TutorialTypes.RACESELECT, currentRaceButton, 100, true);
    }
  }

  /// <summary>
  /// Builds a race-prize case with zero load time that records the crew id, adds it to the
  /// inventory and marks the crew collected. The item then shows its progress bar again.
  /// </summary>
  public void CollectClicked(Gangs gangData, GameObject gangItem) {
    var newCase = new Case {
      type = gangData.prizeCase,
      optaining = CaseObtainingTypes.RACEPRIZE,
      loadTime = 0,
      raceId = gangData.id
    };
    InventoryController.AddCase(newCase);
    //Mark as collected
    RacingController.instance.SetGangCaseCollected(gangData);

    GetChild.Object(gangItem, "prizeCase").SetActive(false);
    GetChild.Object(gangItem, "progress").SetActive(true);

    MenuController.instance.CheckNotifications();

    // During the case-claim tutorial, when the home button is visible, the home hint replaces the
    // popup; otherwise the popup shows.
    bool isPopup = true;

    //If first case in tutorial
    if (TutorialController.ShouldDisplayTutorial(TutorialGroup.CASECLAIM)) {
      TutorialController.CompletedTutorial(TutorialGroup.CASECLAIM);
      if (TopMenuController.instance.homeButtonGO.activeSelf) {
        TutorialController.display(TutorialTypes.HOME, GetChild.Button(TopMenuController.instance.homeButtonGO), 40, true);
        isPopup = false;
      }
    }

    if (isPopup) {
      PopupController.display(LocalizationManager.GetTranslation("congratulations"), LocalizationManager.GetTranslation("case_added"));
      PopupController.addButton(LocalizationManager.GetTranslation("ok"), null, true);
    }

    GGAnalytics.instance.LogEvent("Case", "Collected:" + newCase.type.ToString(), "Gang:" + newCase.raceId, 1);
  }

  /// <summary>
  /// isDone and isLocked are the values captured when the map was built, not values looked up again
  /// from the crew data.
  /// </summary>
  public void GangRaceClicked(int gangId, int raceId, bool isDone, bool isLocked) {
    MenuController.instance.DisplayScreen(MenuState.RACEINFO, true, StoreTypes.Cases);

    // currentGangId is assigned before currentGang is read on the next line.
    RacingController.instance.currentGangId = gangId;
    RacingController.instance.currentGang.currentRaceId = raceId;

    UpdateRaceInfo(RacingController.instance.gangsRaces[gangId].races[raceId], isDone, isLocked);
  }

  /// <summary>
  /// The requirement panel shows when the car's rank is below the race's requirePR; for example,
  /// rank 120 against 150 shows it. The car becomes currentCarId only when the race is unlocked and
  /// the energy covers energyPerRace.
  /// </summary>
  public void CarClicked(string carId) {
    selectedCarData = AllCarsController.GetMyCarWithId(carId);

    if (selectedCarItem != null)
      GetChild.Object(selectedCarItem, "Selection").SetActive(false);

    var item = carListParent.transform.Find(carId);
    if (item != null) {
      selectedCarItem = item.gameObject;
      GetChild.Object(selectedCarItem, "Selection").SetActive(true);
    }

    bool requirementsMet = selectedCarData.currentPR >= RacingController.instance.currentRace.requirePR;
    requirementsGO.SetActive(!requirementsMet);

    if (!currentRaceIsLocked) {
      if (EnergyDataController.energy >= RacingController.instance.currentGang.energyPerRace) {
        AllCarsController.currentCarId = carId;
      }
    }
  }

  /// <summary>
  /// Energy is checked and spent using the current crew's energyPerRace. The level comes from the
  /// crew, and the weather, which also picks the scene, comes from the race.
  /// </summary>
  public void RaceButtonClicked() {
    if (EnergyDataController.energy < RacingController.instance.currentGang.energyPerRace) {
      energyManager.Display();
      return;
    }

    EnergyDataController.UseEnergy(RacingController.instance.currentGang.energyPerRace);
    MenuController.instance.ShowRaceLoading();

    MenuSoundController.stopMainMenuMusic();

    //If one of the game tutorials active, complete it
    if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACE)) {
      TutorialController.CompletedTutorial(TutorialGroup.GORACE);
    }
    else if (TutorialController.ShouldDisplayTutorial(TutorialGroup.GORACEUPGRADE)) {
      TutorialController.CompletedTutorial(TutorialGroup.GORACEUPGRADE);
    }

    RacingController.instance.currentRacingType = RacingType.NormalRacing;
    DataController.instance.selectedGameType = GameType.Racing;

    ApplicationController.currentGameType = GameType.Racing;
    ApplicationController.currentLevelType = RacingController.instance.currentGang.levelType;
    ApplicationController.currentWeatherType = RacingController.instance.currentRace.weatherType;
    ApplicationController.currentLaneType = LaneType.Oneway;

    if (RacingController.instance.currentRace.weatherType == WeatherType.Night) {
      SceneManager.LoadScene("game_beach_night");
    } else {
      SceneManager.LoadScene("game_beach");
    }
  }

  /// <summary>
  /// Opens the fuel panel for the car selected last, which may come from either car list.
  /// </summary>
  public void FuelButtonClicked() {
    fuelManager.Display(selectedCarData);
  }

  public void EnergyButtonClicked() {
    energyManager.Display();
  }

  /// <summary>
  /// Star children are named Star1 to StarN. With base stage 2, max stage 4 and five stars, Star1
  /// and Star2 are active, Star3 and Star4 are passive, and Star5 is invisible.
  /// </summary>
  void SetCarStageStars(GameObject stars, int currentStage, int maxStage) {
    for (int i = 0; i < stars.transform.childCount; i++) {
      if (i < currentStage) {
        GetChild.Image(stars, "Star" + (i + 1)).color = GameColors.starActive;
      } else if (i < maxStage) {
        GetChild.Image(stars, "Star" + (i + 1)).color = GameColors.starPassive;
      } else {
        GetChild.Image(stars, "Star" + (i + 1)).color = GameColors.starInvisible;
      }
    }
  }

  /// <summary>
  /// Rebuilds both car lists whichever page is showing, and keeps the race panel's stored done and
  /// locked flags.
  /// </summary>
  void ValuesChanged() {
    UpdateRaceInfo(RacingController.instance.currentRace, currentRaceIsCompleted, currentRaceIsLocked);
    UpdateFreeModeInfo();
  }

  #endregion // Clicks

  /// <summary>
  /// Both events are subscribed through their class names, and OnDisable removes the handlers, so a
  /// hidden menu stops rebuilding its lists.
  /// </summary>
  void OnEnable() {
    FuelManager.fuelChanged += ValuesChanged;
    EnergyDataController.energyChanged += ValuesChanged;
  }

  void OnDisable() {
    FuelManager.fuelChanged -= ValuesChanged;
    EnergyDataController.energyChanged -= ValuesChanged;
  }
}

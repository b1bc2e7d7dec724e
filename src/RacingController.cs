/*
 * Keeps a single RacingController that survives scene loads, fills its gang and racer arrays from
 * the Data/Racing JSON asset, and stores each gang's progress as lastRaceId in ObscuredPrefs. A
 * lastRaceId of -1 means locked, and 0 to races.Length-1 is the newest playable race. races.Length
 * means every race is won, and races.Length+1 means the prize case is collected. Every save
 * reloads all gangs, so finishing one gang unlocks the next.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

// Crews (gangs) with their races, and the racers, from Resources/Data/Racing; a crew's progress (the last race won) is saved.
public class RacingController : MonoBehaviour
{
    public static RacingController instance;
    public Gangs[] gangsRaces;
    public RacerData[] racers;
    public int currentGangId;
    public RacingType currentRacingType;
    public RaceData customizedRace;

    public Gangs currentGang
    {
        get
        {
            // currentGangId is used directly as an array index, so it must lie between 0 and
            // gangsRaces.Length-1.
            return gangsRaces[currentGangId];
        }
    }

    public RaceData currentRace
    {
        get
        {
            return currentRacingType == RacingType.Customized ? customizedRace : currentGang.races[currentGang.currentRaceId];
        }
    }

    void Awake()
    {
        // Any later copy destroys itself, so the first instance and the progress it loaded stay in
        // use.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        instance = this;
        // Populating from JSON must come first, because LoadProgress reads gangsRaces and each
        // gang's races.
        JsonConvert.PopulateObject(Resources.Load<TextAsset>("Data/Racing").text, this);
        LoadProgress();
    }

    // A crew opens once the crew before it is done.
    void LoadProgress()
    {
        // Gangs are handled in order because each default depends on the previous gang's isDone,
        // which was just set in this pass. For example, if gang 0 has 5 races and a saved value of
        // 5, gang 1 with no saved key defaults to 0 and is open; otherwise it defaults to -1. A
        // saved value always overrides the default.
        for (int i = 0; i < gangsRaces.Length; i++)
            gangsRaces[i].lastRaceId = ObscuredPrefs.GetInt("gangLastRaceId" + gangsRaces[i].id, i == 0 || gangsRaces[i - 1].isDone ? 0 : -1);
    }

    void SaveProgress(Gangs gang, int lastRaceId)
    {
        ObscuredPrefs.SetInt("gangLastRaceId" + gang.id, lastRaceId);
        // Reloading recomputes the defaults of later gangs that have no saved key yet.
        LoadProgress();
    }

    // A crew picked in the menu makes its races the current ones again, after a custom race.
    public void SetCurrentGang(int gangId)
    {
        currentGangId = gangId;
        currentRacingType = RacingType.NormalRacing;
    }

    /// <summary>
    /// Storing races.Length+1 makes isCollected true, for example 6 for a gang of 5 races.
    /// </summary>
    public void SetGangCaseCollected(Gangs gang) { SaveProgress(gang, gang.races.Length + 1); }

    // For the race's end: winning a crew's newest race opens its next one.
    public void SetRaceWon()
    {
        // Only a win in the newest race advances progress. With lastRaceId 2, winning race 2 saves
        // 3, while replaying race 1 or winning a customized race saves nothing.
        if (currentRacingType == RacingType.NormalRacing && currentGang.currentRaceId == currentGang.lastRaceId)
            SaveProgress(currentGang, currentGang.lastRaceId + 1);
    }

    /// <summary>
    /// Looks up by position in the current gang's races, even when a customized race is active.
    /// </summary>
    public RaceData GetRaceData(int raceId) { return currentGang.races[raceId]; }

    public RacerData GetRacerDataFromName(RacerLabels label) { return Array.Find(racers, r => r.label == label); }

    public RacerData GetPlayerData()
    {
        // The player entry is the shared object in racers, so the name and car written below stay
        // on it for later calls. An empty playerName keeps the name from the JSON.
        RacerData player = GetRacerDataFromName(RacerLabels.Player);
        CarData car = AllCarsController.GetMyCarWithId(AllCarsController.currentCarId);
        if (DataController.instance.playerName != string.Empty)
            player.avatar.name = DataController.instance.playerName;
        player.carName = car.name;
        player.carPR = car.currentPR;
        return player;
    }
}

[Serializable]
public class Gangs
{
    public int id;
    public string name;
    public RacerLabels boss;
    public LevelType levelType;
    public int levelLock;
    public int fuelPerRace;
    public int energyPerRace;
    public CaseTypes prizeCase;
    public RaceData[] races;

    // Runtime
    [NonSerialized] public int currentRaceId;
    [NonSerialized] public int lastRaceId;
    /// <summary>
    /// isDone and isCollected compare lastRaceId to races.Length, so with 5 races a value of 5
    /// means done and 6 means collected.
    /// </summary>
    public bool isOpen { get { return lastRaceId > -1; } }
    public bool isDone { get { return lastRaceId >= races.Length; } }
    public bool isCollected { get { return lastRaceId > races.Length; } } // sonuncusu da collect
}

[Serializable]
public class CarSeries
{
    public string name;
    public CarGroups carGroup;
    public LevelType levelType;
    public CaseTypes prizeCase;
    public int prizeGold;
    public int prizeXP;
    public RaceData[] races;

    // Runtime
    [NonSerialized] public int currentRaceId;
    [NonSerialized] public int lastRaceId;
}


[Serializable]
public class Weekdays
{
    public Days day;
    public CarGroups carGroup;
    public LevelType levelType;
    public CaseTypes prizeCase;
    public int prizeCoin;
    public RaceData raceData;
}

[Serializable]
public class RaceData
{
    public int id;

    public RacingType racingType;
    public RaceMode raceMode;
    public WeatherType weatherType;
    public bool rain;
    public bool snow;

    /// <summary>
    /// Range only limits the Inspector slider; values loaded from JSON or typed into the editing
    /// panel are not clamped.
    /// </summary>
    [Range(0.000f, 1)]
    public float difficulty; // AI Difficulty


    [Tooltip("Race Lenght (Meter)")]
    public float distance;



    [Range(0.000f, 1)]
    public float trafficRate; // Rate of Cars in Races

    [Range(0.0f, 1)]
    public float trafficMobility; // Max Speed on straight raods

    [Range(0.0f, 1)]
    public float policeRate;

    // zaman sinirli yarislarda bitirme suresi
    public float time;

    // Kimlerin yariscagi
    public RacerLabels[] racers;

    // Odul Kartlari
    public int requirePR; //yarisa girebilmek icin gereken PR degeri
    public CardTypes prizeCardType;
    public CarGroups prizeCardGroup;
    public int prizeCardStage;
    public int prizeCardCount;
    public int prizeCoin;
    public int prizeXP;
}

[Serializable]
public class RacerData
{
    [NonSerialized]
    public int id;
    public RacerLabels label;
    public AvatarData avatar;
    [Tooltip("AI Car Name")]
    public string carName;
    public string carModel;
    public int carPR;
    public float diffFactor;
    public int bodyColorId;
    public int bodyDecalId;
    public int tireId;
}

[Serializable]
public class AvatarData
{
    public string name;
    public Sprite photo;
    public Sprite avatar;
}

[Serializable]
public class GangCase
{
    public int gangId;
    public Card[] prizes;
}

public enum Days { Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday }

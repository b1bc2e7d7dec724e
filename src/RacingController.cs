using UnityEngine;
using System;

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

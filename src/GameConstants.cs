/*
 * Shared enums and compile-time constants that the rest of the game reads: mode, menu, tutorial,
 * upgrade and store kinds, plus achievement and leaderboard identifiers with their tier
 * thresholds. It also holds stat ceilings, unit factors and server addresses. DataController saves
 * several enums as ints, LevelType, LaneType and RaceMode among them, so their numbers are stored
 * data and reordering members changes what old saves mean. Every GameConstants member is a const,
 * so its value is compiled into the code that reads it, and a change needs that code rebuilt.
 */
using UnityEngine;
/// <summary>
/// selectedGameType is not saved, so each launch starts at Missions, the 0 value.
/// </summary>
public enum GameType {Missions=0,Racing=1,Police=2,Multiplayer=3,Customizable=4}
/// <summary>
/// Saved as an int by customizableModeRaceMode, with Normal as the default. Renumbering would
/// change what saved choices load as.
/// </summary>
public enum RaceMode {Normal=0,NoTraffic=1,Nitro=2,NoCrash=3,Elimination=4,Timed=5,Boss=6,Tutorial=7}
public enum GameRevenueType {NearMiss=0,NitroTime=1,WrongLane=2,Elimination=3}
/// <summary>
/// The values are not in play order: INGAME is 2 and STARTING is 3.
/// </summary>
public enum GameStatus {MENU=0,PAUSED=1,INGAME=2,STARTING=3,GAMEOVER=4,SCENARIO=5}
public enum ToneMapping {ACES=0,None=1}
/// <summary>
/// Saved as an int by selectedLevel, defaulting to Village. A renumbered value would move saved
/// choices to another level.
/// </summary>
public enum LevelType {Village=0,Desert=1,City=2,Winter=3}
public enum SyncType {ALL=0,USER=1,SETTINGS=2}
/// <summary>
/// Explicit values 0 to 16 with no gaps.
/// </summary>
public enum MenuState { HOME = 0, GARAGE = 1, VIEW = 2, UPGRADE = 3, CUSTOMIZE = 4, CUSTOMIZETYPE = 5, INVENTORY = 6, SHOWROOM=7, PROFILE = 8, DAILYBONUS = 9, STORE = 10, MAP = 11, GANGS = 12, RACES=13, RACEINFO=14, FREEMODE=15, MULTIPLAYER=16 }
/// <summary>
/// NONE sits at 6 after six real kinds, and each of those six has a card factor further down.
/// </summary>
public enum UpgradeTypes {ENGINE=0,ECU=1,GEARBOX=2,TIRE=3,TURBO=4,NITRO=5,NONE=6}
public enum ScratchingType {NONE=0,ROADSIDE=1,AISIDE=2}
public enum RaceState {None=0,Win=1,Lost=2}
public enum RaceBonusType {None=0,WhenFinishInTime=1,WhenDoNotCrash=2,WhenNotUseNitro=3}
public enum ProfileWindowType {PROFILE=0,MISSIONS=1,DAILYMISSIONS=2,ACHIEVEMENTS=3,SETTINGS=4}
public enum StoreTypes {Gold=0,Cases=1,Packages=2,BlackMarket=3}
public enum PrizeType {CASE=0,GOLD=1,COIN=2,FUEL=3}
public enum MissionStates {Ready=0,Completed=1,Awarded=2}
public enum MissionTypes {SpendCoin=0,SpendGold=1,UseFuel=2,Distance=3,NearMiss=4,UseNitro=5,MakeUpgrade=6,MakeCustomize=7,WinRace=8,WinSeasonRace=9}
public enum NotificationType {NEAR_PASS=0,OPPOSITE_DIRECTION=1}
public enum IndicatorType {Analog=0,Digital=1,Bar=2}
public enum InventoryItemType {DRAW=0,UPGRADE=1,CUSTOMIZATION=2,CASE=3,ALL=4}
public enum LaneType {Oneway=0,Twoway=1}
/// <summary>
/// No explicit numbers, so values run from Player = 0. Three bosses then a leader, repeated five
/// times, put Leader k at 4k (Leader5 = 20) and Racer n at 20 + n, so Racer1 = 21. Inserting a
/// member shifts every later value.
/// </summary>
public enum RacerLabels { Player, Boss1, Boss2, Boss3, Leader1, Boss4, Boss5, Boss6, Leader2, Boss7, Boss8, Boss9, Leader3, Boss10, Boss11, Boss12, Leader4, Boss13, Boss14, Boss15, Leader5, Racer1, Racer2, Racer3, Racer4, Racer5, Racer6, Racer7, Racer8, Racer9, Racer10, Racer11, Racer12, Racer13, Racer14, Racer15, Racer16, Racer17, Racer18, Racer19, Racer20, Racer21, Racer22, Racer23, Racer24, Racer25, Racer26, Racer27, Racer28, Racer29, Racer30, Racer31, Racer32, Racer33, Racer34, Racer35, Racer36, Racer37, Racer38, Racer39, Racer40, Racer41, Racer42, Racer43, Racer44, Racer45 }
public enum RacingType { NormalRacing, DailyRacing, OnlineRacing,Customized }
public enum HornType {SMALL,MEDIUM,BIG}
public enum TaskAfterSignIn { NONE, DISPLAYQUEST, DISPLAYLEADERBOARDS, DISPLAYACHIEVEMENTS }
/// <summary>
/// NONE is 0 implicitly and the rest are numbered. FuelManager points the FUELBUY step (21) at its
/// buy button.
/// </summary>
public enum TutorialTypes {NONE,SHOWROOM=1,CARSELECT=2,CARBUYBUTTON=3,RACEBUTTON=4,MODESELECT=5,GANGSELECT=6,RACESELECT=7,GORACE=8,CASECLAIM=9,CASEOPEN=10,CARDOPEN=11,CARDCLOSE=12,BACK=13,HOME=14,INVENTORY=15,GARAGE=16,UPGRADE=17,UPGRADETAB=18,USEBUTTON=19,FUELBUTTON=20,FUELBUY=21,ENERGYBUTTON=22,ENERGYBUY=23,CONTROLOK=24,STEERING=25,CAMERA=26,NITRO=27,GAS=28,BRAKE=29}
/// <summary>
/// Implicit numbers run from NONE = 0 to FUELFILL = 11, so adding a member anywhere but the end
/// renumbers the later groups.
/// </summary>
public enum TutorialGroup {NONE,CARBUILD,GORACE,GORACEUPGRADE,CONTROLS,CARDOPEN,HOME,UPGRADE,CASECLAIM,CASEOPEN,ENERGYFILL,FUELFILL}
public enum TrainingTypes {Scenario,Map,FreeMode,PoliceMode,CustomizableMode,OnlineMode,CaseOpen,Police,Upgrade,SelfMoto,Boss,NewMap,FinalRace,TheEnd}
public enum ShowroomState {CarSelect,ViewMode}
/// <summary>
/// Day is 0 and comes first, which is why getSelectedWeatherForLevel picks it.
/// </summary>
public enum WeatherType {Day=0,Evening=1,Night=2}
public static class GameConstants 
{
    public const string appName = "Rush Hour Racing";
    /// <summary>
    /// versionCode is an integer and versionName a separate display string; nothing here derives
    /// one from the other.
    /// </summary>
    public const int versionCode = 17;
    public const string versionName = "0.993";

    /// <summary>
    /// Service identifiers for the achievements, one string per tier; the matching numeric
    /// thresholds follow further down.
    /// </summary>
    public const string achievementNoBrakeBronze = "YOUR_ACHIEVEMENT_ID_NO_BRAKE_BRONZE";                
    public const string achievementAroundTheWorldBronze = "YOUR_ACHIEVEMENT_ID_AROUND_THE_WORLD_BRONZE";
    public const string achievementTheChampionBronze = "YOUR_ACHIEVEMENT_ID_THE_CHAMPION_BRONZE";
    public const string achievementOnFireBronze = "YOUR_ACHIEVEMENT_ID_ON_FIRE_BRONZE";
    public const string achievementCoffeeBreakBronze = "YOUR_ACHIEVEMENT_ID_COFFEE_BREAK_BRONZE";
    public const string achievementUndeathBronze = "YOUR_ACHIEVEMENT_ID_UNDEATH_BRONZE";
    public const string achievementRichieRichBronze = "YOUR_ACHIEVEMENT_ID_RICHIE_RICH_BRONZE";

    public const string achievementNoBrakeSilver = "YOUR_ACHIEVEMENT_ID_NO_BRAKE_SILVER";
    public const string achievementAroundTheWorldSilver = "YOUR_ACHIEVEMENT_ID_AROUND_THE_WORLD_SILVER";
    public const string achievementTheChampionSilver = "YOUR_ACHIEVEMENT_ID_THE_CHAMPION_SILVER";
    public const string achievementOnFireSilver = "YOUR_ACHIEVEMENT_ID_ON_FIRE_SILVER";
    public const string achievementCoffeeBreakSilver = "YOUR_ACHIEVEMENT_ID_COFFEE_BREAK_SILVER";
    public const string achievementUndeathSilver = "YOUR_ACHIEVEMENT_ID_UNDEATH_SILVER";
    public const string achievementRichieRichSilver = "YOUR_ACHIEVEMENT_ID_RICHIE_RICH_SILVER";

    public const string achievementNoBrakeGold = "YOUR_ACHIEVEMENT_ID_NO_BRAKE_GOLD";
    public const string achievementAroundTheWorldGold = "YOUR_ACHIEVEMENT_ID_AROUND_THE_WORLD_GOLD";
    public const string achievementTheChampionGold = "YOUR_ACHIEVEMENT_ID_THE_CHAMPION_GOLD";
    public const string achievementOnFireGold = "YOUR_ACHIEVEMENT_ID_ON_FIRE_GOLD";
    public const string achievementCoffeeBreakGold = "YOUR_ACHIEVEMENT_ID_COFFEE_BREAK_GOLD";
    public const string achievementUndeathGold = "YOUR_ACHIEVEMENT_ID_UNDEATH_GOLD";
    public const string achievementRichieRichGold = "YOUR_ACHIEVEMENT_ID_RICHIE_RICH_GOLD";

    public const string achievementRacerBronze = "YOUR_ACHIEVEMENT_ID_RACER_BRONZE";
    public const string achievementRacerSilver = "YOUR_ACHIEVEMENT_ID_RACER_SILVER";
    public const string achievementRacerGold = "YOUR_ACHIEVEMENT_ID_RACER_GOLD";

    public const string leaderboardHighScore = "YOUR_LEADERBOARD_ID_HIGH_SCORE";
    public const string leaderboardMaxSpeed = "YOUR_LEADERBOARD_ID_MAX_SPEED";
    public const string leaderboardMaxDistance = "YOUR_LEADERBOARD_ID_MAX_DISTANCE";

    public const string eventCoinsCollected = "YOUR_EVENT_ID_COINS_COLLECTED";
    public const string eventMadeNearMisses = "YOUR_EVENT_ID_MADE_NEAR_MISSES";
    public const string eventDrivedKilometers = "YOUR_EVENT_ID_DRIVED_KILOMETERS";
    public const string eventDrivedHighSpeed = "YOUR_EVENT_ID_DRIVED_HIGH_SPEED";
    public const string eventDrivedFrontlift = "YOUR_EVENT_ID_DRIVED_FRONTLIFT";
    public const string eventWonRace = "YOUR_EVENT_ID_WON_RACE";
    public const string eventPoliceEliminate = "YOUR_EVENT_ID_POLICE_ELIMINATE";
    public const string eventPurchasedMoto = "YOUR_EVENT_ID_PURCHASED_MOTO";
    public const string eventPurchasedColor = "YOUR_EVENT_ID_PURCHASED_COLOR";
    public const string eventPurchasedVinyl = "YOUR_EVENT_ID_PURCHASED_VINYL";

    public const string questRoadTrip = "YOUR_QUEST_ID_ROAD_TRIP";
    public const string questSkysTheLimit = "YOUR_QUEST_ID_SKYS_THE_LIMIT";
    public const string questPimpYourRide = "YOUR_QUEST_ID_PIMP_YOUR_RIDE";
    public const string questTrafficMonster = "YOUR_QUEST_ID_TRAFFIC_MONSTER";
    public const string questCoinCollector = "YOUR_QUEST_ID_COIN_COLLECTOR";

    /// <summary>
    /// Each achievement has a bronze, silver and gold threshold that grows with the tier. For
    /// example, NoBrake uses 20, 50 and 90, and RichieRich uses 3, 5 and 8.
    /// </summary>
    public const float achievementNoBrakeBronzeDuration = 20.0f;

    public const int achievementAroundTheWorldBronzeMetres = 5000;

    public const int achievementTheChampionBronzeScore = 10000;

    public const int achievementOnFireBronzeCount = 10;

    public const float achievementCoffeeBreakBronzeDuration = 80.0f;

    public const int achievementUndeathBronzeCount = 30;

    public const int achievementRichieRichBronzeCount = 3;

    public const int achievementRacerBronzeCount = 3;


    public const float achievementNoBrakeSilverDuration = 50.0f;

    public const int achievementAroundTheWorldSilverMetres = 15000;

    public const int achievementTheChampionSilverScore = 50000;

    public const int achievementOnFireSilverCount = 30;

    public const float achievementCoffeeBreakSilverDuration = 120.0f;

    public const int achievementUndeathSilverCount = 50;

    public const int achievementRichieRichSilverCount = 5;

    public const int achievementRacerSilverCount = 10;


    public const float achievementNoBrakeGoldDuration = 90.0f;

    public const int achievementAroundTheWorldGoldMetres = 20000;

    public const int achievementTheChampionGoldScore = 100000;

    public const int achievementOnFireGoldCount = 50;

    public const float achievementCoffeeBreakGoldDuration = 150.0f;

    public const int achievementUndeathGoldCount = 80;

    public const int achievementRichieRichGoldCount = 8;

    public const int achievementRacerGoldCount = 30;

    /// <summary>
    /// Social page names and store links; marketURL uses the market: scheme, not http.
    /// </summary>
    public const string facebookPage = "racingfever2";
    public const string facebookPageID = "YOUR_FACEBOOK_PAGE_ID";
    public const string twitterHandle = "example_studio";
    public const string googlePlusURL = "https://market.android.com/details?id=com.example.racingfever2";
    public const string marketURL = "market://details?id=com.example.racingfever2";

    /// <summary>
    /// Each is 60*60*24 times a day count: 86400, 604800, 2592000 and 172800, which are 1, 7, 30
    /// and 2 days if counted in seconds.
    /// </summary>
    public const int pushIDInterval1 = 60 * 60 * 24;
    public const int pushIDInterval2 = 60 * 60 * 24 * 7;
    public const int pushIDInterval3 = 60 * 60 * 24 * 30;
    public const int pushIDInterval5 = 60 * 60 * 24 * 2;

    /// <summary>
    /// The five top values are on different scales, 8 for nitro against 100 to 450 for the others.
    /// A nitro value of 4 is halfway to its top, while 4 is under 1% of topTopSpeed.
    /// </summary>
    public const float topTopSpeed = 450.0f;
    public const float topAcceleration = 100.0f;
    public const float topHandling = 250.0f;
    public const float topBraking = 250.0f;
    public const float topNitro = 8;

    /// <summary>
    /// Multiplying km/h by 0.6213712 gives mph, so 100 km/h is about 62.1 mph.
    /// </summary>
    public const float kmToMilFactor = 0.6213712f;
    /// <summary>
    /// Evaluates to 1609.344, the number of metres in one mile.
    /// </summary>
    public const float milToKmFactor = 1.609344f * 1000;

    public const int guaranteedCar = 2;

    /// <summary>
    /// Both dimension sets number Control 1 and Camera 2; the analytics set adds IsOnline 3.
    /// </summary>
    public const int analyticsDimensionControl =1;
    public const int analyticsDimensionCamera = 2;
    public const int analyticsDimensionIsOnline = 3;

    public const int ApplicationControllerDimensionControl = 1;
    public const int ApplicationControllerDimensionCamera = 2;

    /// <summary>
    /// One factor per UpgradeTypes kind except NONE, ranging from 0.3 (tire) to 0.7 (gearbox).
    /// </summary>
    public const float engineCardFactor = 0.5f;
    public const float ecuCardFactor = 0.5f;
    public const float gearboxCardFactor = 0.7f;
    public const float tireCardFactor = 0.3f;
    public const float nitroCardFactor = 0.6f;
    public const float turboCardFactor = 0.4f;

    // fb preview
    public const string facebookAppLinkURL= "https://fb.me/YOUR_APP_LINK_ID";
    public const string urlLocalizationFacebookPreviewImage = "http://api.racing-game.example/static/img/fbpreview.jpg";

    // LIVE Server	

    public const string urlLocalizationFile = "http://api.racing-game.example/static/localization/{version}.csv";
    /// <summary>
    /// This and urlLocalizationFile carry a brace token in the path, {file} and {version}, which
    /// must be replaced before a request.
    /// </summary>
    public const string urlBundleSceneFile = "http://api.racing-game.example/bundle/scene/{file}.unity3D";
    public const string urlMultiplayerSaveGame = "http://api.racing-game.example/cmd/savegame";
    public const string urlMultiplayerFindGame = "http://api.racing-game.example/cmd/findgame";
    public const string urlSync = "http://api.racing-game.example/cmd/sync";
    public const string urlGetBatch = "http://api.racing-game.example/cmd/getbatch";
    public const string urlCheckBatch = "http://api.racing-game.example/cmd/checkbatch";
    public const string urlSyncContacts = "http://api.racing-game.example/cmd/pb";
    public const string urlVerifyPurchase = "http://api.racing-game.example/cmd/verifypurchase";
    public const string urlIntelligentRedirect = "http://redirect.example";
    /// <summary>
    /// Already carries a query string, so extra parameters must be joined with &amp; rather than ?.
    /// </summary>
    public const string urlMediation = "http://api.racing-game.example/cmd/mediation?row=1";

}

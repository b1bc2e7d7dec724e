/*
 * The player's stored data: settings (PlayerPrefs), currencies, profile, offers and progress
 * (ObscuredPrefs). Each value is read from storage when asked for, so clearAll needs no cache reset.
 * The settings setters raise the matching static event for the objects that follow the setting.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

/// <summary>
/// Holds no stored value in fields. Every property reads or writes PlayerPrefs or ObscuredPrefs by
/// key, so any instance sees the same data. Renaming a key here orphans whatever players already
/// saved under the old one.
/// </summary>
public class DataController
{
	/// <summary>
	/// Volume and sensitivity pass the new float, quality passes the level and speed unit passes
	/// the new flag. The mode events pass nothing, so their handlers read the new mode back from
	/// the property.
	/// </summary>
	public delegate void valueChangedDelegate(float value);
	public delegate void qualityChangedDelegate(int level);
	public delegate void modeChangedDelegate();
	public delegate void speedUnitChangedDelegate(bool kmh);
	/// <summary>
	/// These events are static, so a handler added by a scene object stays attached after that
	/// object is destroyed unless it removes itself. It also hears changes made through any
	/// instance.
	/// </summary>
	public static event valueChangedDelegate sfxVolumeChanged;
	public static event valueChangedDelegate musicVolumeChanged;
	public static event valueChangedDelegate sensitivityChanged;
	public static event qualityChangedDelegate qualityChanged;
	public static event modeChangedDelegate cameraChanged;
	public static event modeChangedDelegate controlChanged;
	public static event modeChangedDelegate accelerationChanged;
	public static event speedUnitChangedDelegate speedUnitChanged;

	/// <summary>
	/// Created when the type is initialized, so it exists before any scene object's Awake. It is a
	/// public field that is not readonly, so it can be reassigned; an old reference still reaches
	/// the same prefs.
	/// </summary>
	public static DataController instance = new DataController();

	/// <summary>
	/// Cap used by storeTransaction: once the log holds this many entries, each new one pushes the
	/// oldest out.
	/// </summary>
	private const int maxStoredTransactions = 20;
	// vipPoint needed for VIP levels 1 to 5.
	public int[] vipLevelPoints = { 100, 250, 500, 1000, 2000 };

	public static int launchCount
	{
		get
		{
			return PlayerPrefs.GetInt("launchCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("launchCount", value);
		}
	}

	// Settings
	public float sfxVolume
	{
		get { return PlayerPrefs.GetFloat("sfxVolume", 1f); }
		set
		{
			// The value is saved before the event fires, so a handler that reads the property back
			// gets the new value. Every event-raising setter below keeps this order.
			PlayerPrefs.SetFloat("sfxVolume", value);
			// Invoking an event with no subscribers would throw a NullReferenceException, hence
			// the null test before each raise.
			if (sfxVolumeChanged != null)
				sfxVolumeChanged(value);
		}
	}

	public float musicVolume
	{
		get { return PlayerPrefs.GetFloat("musicVolume", 1f); }
		set
		{
			PlayerPrefs.SetFloat("musicVolume", value);
			if (musicVolumeChanged != null)
				musicVolumeChanged(value);
		}
	}

	public float sensitivity
	{
		get { return PlayerPrefs.GetFloat("sensitivity", 6f); }
		set
		{
			PlayerPrefs.SetFloat("sensitivity", value);
			if (sensitivityChanged != null)
				sensitivityChanged(value);
		}
	}

	public int qualityLevel
	{
		get { return PlayerPrefs.GetInt("qualityLevel", 0); }
		set
		{
			PlayerPrefs.SetInt("qualityLevel", value);
			if (qualityChanged != null)
				qualityChanged(value);
		}
	}

	public CameraMode cameraMode
	{
		// Stored as the enum's int. Casting an int back never fails in C#, so a stored number that
		// no member names comes back as an unnamed value, not the default. This holds for every
		// enum-backed property here.
		get { return (CameraMode)PlayerPrefs.GetInt("cameraMode", (int)CameraMode.TOP); }
		set
		{
			PlayerPrefs.SetInt("cameraMode", (int)value);
			if (cameraChanged != null)
				cameraChanged();
		}
	}

	public ControlMode controlMode
	{
		// ControlSettingsController.ControlModeClicked casts a button's int straight to
		// ControlMode and sets it here, so the buttons' numbers must match the enum's values.
		get { return (ControlMode)PlayerPrefs.GetInt("controlMode", (int)ControlMode.GYRO_AUTO); }
		set
		{
			PlayerPrefs.SetInt("controlMode", (int)value);
			if (controlChanged != null)
				controlChanged();
		}
	}

	public AccelerationMode accelerationMode
	{
		get { return (AccelerationMode)PlayerPrefs.GetInt("accelerationMode", (int)AccelerationMode.MANUEL); }
		set
		{
			PlayerPrefs.SetInt("accelerationMode", (int)value);
			if (accelerationChanged != null)
				accelerationChanged();
		}
	}

	public bool speedUnitKMH
	{
		// Stored as 1 or 0. Any stored number other than 1 reads as false, and a missing key reads
		// as true.
		get { return PlayerPrefs.GetInt("speedUnitKMH", 1) == 1; }
		set
		{
			PlayerPrefs.SetInt("speedUnitKMH", value ? 1 : 0);
			if (speedUnitChanged != null)
				speedUnitChanged(value);
		}
	}

	/// <summary>
	/// Unlike the other settings, changing this raises no event, so code that cached the value must
	/// read it again to see a change.
	/// </summary>
	public bool trafficDirRight
	{
		get
		{
			return PlayerPrefs.GetInt("trafficDirRight", 1) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("trafficDirRight", value ? 1 : 0);
		}
	}

	// Currencies
	public int coins
	{
		get
		{
			return ObscuredPrefs.GetInt("coins", 0);
		}
		// The setter is private, so only addCoins and removeCoins change coins, and every change
		// also lands in the transaction log.
		private set
		{
			ObscuredPrefs.SetInt("coins", value);
		}
	}

	public int golds
	{
		get
		{
			return ObscuredPrefs.GetInt("golds", 0);
		}
	}

	public int tickets
	{
		get
		{
			return ObscuredPrefs.GetInt("tickets", 0);
		}
		set
		{
			ObscuredPrefs.SetInt("tickets", value);
		}
	}

	public void addCoins(int amount, CoinTransactionType type)
	{
		// Reads the stored balance, adds to it and writes it back in C#'s default unchecked
		// context, so an int overflow wraps instead of throwing. The sign of amount is not
		// checked.
		coins += amount;
		storeTransaction(type, amount);
	}

	public void removeCoins(int amount, CoinTransactionType type)
	{
		// The balance is not checked, so the total can fall below zero. FuelManager.FullWithCoin
		// tests coins >= price before calling this.
		coins -= amount;
		storeTransaction(type, -amount);
	}

	/// <summary>
	/// The last maxStoredTransactions coin changes as a JSON list of StoredTransaction, spends negative.
	/// </summary>
	public string latestCoinTransactions
	{
		get
		{
			// The "[]" default makes the first storeTransaction deserialize an empty list.
			return ObscuredPrefs.GetString("coinTransactions", "[]");
		}
	}

	private void storeTransaction(CoinTransactionType type, int amount)
	{
		// The whole log is parsed, extended and saved again on every coin change.
		List<StoredTransaction> transactions = JsonConvert.DeserializeObject<List<StoredTransaction>>(latestCoinTransactions);
		transactions.Add(new StoredTransaction { transactionType = type, date = DateTime.UtcNow, coins = amount });
		// Removes only the oldest entry: with 20 stored, adding one makes 21 and RemoveAt(0)
		// brings the log back to 20. A list longer than 21 would shrink by just one per call.
		if (transactions.Count > maxStoredTransactions)
			transactions.RemoveAt(0);
		ObscuredPrefs.SetString("coinTransactions", JsonConvert.SerializeObject(transactions));
	}

	public bool adFree
	{
		get
		{
			return ObscuredPrefs.GetBool("adFree", false);
		}
	}

	public string purchasedSKUS
	{
		get
		{
			return ObscuredPrefs.GetString("purchasedSKUS", string.Empty);
		}
	}

	/// <summary>
	/// The store's price of sku, or null while the store has not listed it.
	/// </summary>
	public string getPriceOf(string sku)
	{
		StoreItem item = ApplicationController.getSKUInfo(sku);
		if (item == null)
			return null;
		// Two decimals, then the code: price 4.5 with code EUR gives "4.50 EUR". ToString uses the
		// current culture, so the decimal separator can be a comma.
		return item.price.ToString("0.00") + " " + item.currencyCode;
	}

	// VIP
	public int vipPoint
	{
		get
		{
			return ObscuredPrefs.GetInt("vipPoint", 0);
		}
	}

	/// <summary>
	/// The number of vipLevelPoints thresholds reached, 0 to 5.
	/// </summary>
	public int playerVipLevel
	{
		get
		{
			int level = 0;
			// Counts thresholds reached, in order. For example, vipPoint 600 passes 100, 250 and
			// 500 but not 1000, giving 3. The length test stops the count at 5 for 2000 or more.
			// vipPoint is read from prefs on each pass.
			while (level < vipLevelPoints.Length && vipPoint >= vipLevelPoints[level])
				level++;
			return level;
		}
	}

	/// <summary>
	/// The share of the whole VIP bar filled, vipPoint against the last threshold.
	/// </summary>
	public float getVipProgress()
	{
		// Measured against the last threshold, not the current level's: 600 points give 600/2000 =
		// 0.3, and anything above 2000 is clamped to 1.
		return Mathf.Clamp01((float)vipPoint / vipLevelPoints[vipLevelPoints.Length - 1]);
	}

	// Profile and sync
	public int user_id
	{
		get
		{
			return ObscuredPrefs.GetInt("user_id", 0);
		}
		set
		{
			ObscuredPrefs.SetInt("user_id", value);
		}
	}

	public string pass
	{
		get
		{
			return ObscuredPrefs.GetString("pass", string.Empty);
		}
		set
		{
			ObscuredPrefs.SetString("pass", value);
		}
	}

	public string playerName
	{
		get
		{
			return ObscuredPrefs.GetString("playerName", string.Empty);
		}
	}

	public int playerLevel
	{
		get
		{
			return ObscuredPrefs.GetInt("playerLevel", 1);
		}
	}

	public int xp
	{
		get
		{
			return ObscuredPrefs.GetInt("xp", 0);
		}
		set
		{
			ObscuredPrefs.SetInt("xp", value);
		}
	}

	public string pushToken
	{
		get
		{
			return ObscuredPrefs.GetString("pushToken", string.Empty);
		}
		set
		{
			ObscuredPrefs.SetString("pushToken", value);
		}
	}

	public string referrer
	{
		get
		{
			return ObscuredPrefs.GetString("referrer", string.Empty);
		}
		set
		{
			ObscuredPrefs.SetString("referrer", value);
		}
	}

	public string advertising_id
	{
		get
		{
			return ObscuredPrefs.GetString("advertising_id", string.Empty);
		}
	}

	public int adImpressions
	{
		get
		{
			return ObscuredPrefs.GetInt("adImpressions", 0);
		}
	}

	public int adClicks
	{
		get
		{
			return ObscuredPrefs.GetInt("adClicks", 0);
		}
	}

	public bool contactsSynced
	{
		get
		{
			return ObscuredPrefs.GetBool("contactsSynced", false);
		}
		set
		{
			ObscuredPrefs.SetBool("contactsSynced", value);
		}
	}

	/// <summary>
	/// Unix time of the first launch, stored the first time it is read.
	/// </summary>
	public int installTimeStamp
	{
		get
		{
			// A stored 0 means not yet stamped, so the first read writes the current time. After
			// clearAll, the next read stamps again.
			if (ObscuredPrefs.GetInt("installTimeStamp", 0) == 0)
				ObscuredPrefs.SetInt("installTimeStamp", Utilities.currentTimeStamp);
			return ObscuredPrefs.GetInt("installTimeStamp", 0);
		}
	}

	public int lastFreeStoreVisitTime
	{
		get
		{
			return ObscuredPrefs.GetInt("lastFreeStoreVisitTime", 0);
		}
		set
		{
			ObscuredPrefs.SetInt("lastFreeStoreVisitTime", value);
		}
	}

	public int highscore
	{
		get
		{
			return ObscuredPrefs.GetInt("highscore", 0);
		}
		set
		{
			ObscuredPrefs.SetInt("highscore", value);
		}
	}

	/// <summary>
	/// Wipes every stored value. Energy is refilled at once, because EnergyDataController keeps its
	/// count in memory and would otherwise write the old one back.
	/// </summary>
	public void clearAll()
	{
		PlayerPrefs.DeleteAll();
		EnergyDataController.FillEnergy();
	}

	// Offers and promotions
	public bool offerSigninCompleted
	{
		get
		{
			return ObscuredPrefs.GetBool("offerSigninCompleted", false);
		}
		set
		{
			ObscuredPrefs.SetBool("offerSigninCompleted", value);
		}
	}

	public bool offerFacebookCompleted
	{
		get
		{
			return ObscuredPrefs.GetBool("offerFacebookCompleted", false);
		}
		set
		{
			ObscuredPrefs.SetBool("offerFacebookCompleted", value);
		}
	}

	public bool offerTwitterCompleted
	{
		get
		{
			return ObscuredPrefs.GetBool("offerTwitterCompleted", false);
		}
		set
		{
			ObscuredPrefs.SetBool("offerTwitterCompleted", value);
		}
	}

	public bool offerRateCompleted
	{
		get
		{
			return ObscuredPrefs.GetBool("offerRateCompleted", false);
		}
		set
		{
			ObscuredPrefs.SetBool("offerRateCompleted", value);
		}
	}

	public bool offerMailCompleted
	{
		get
		{
			return ObscuredPrefs.GetBool("offerMailCompleted", false);
		}
		set
		{
			ObscuredPrefs.SetBool("offerMailCompleted", value);
		}
	}

	public bool isOfferAppStarted(string package)
	{
		// One key per package, made by appending the package to a fixed prefix. Started and
		// completed state for APP offers are kept under different keys.
		return ObscuredPrefs.GetBool("offerAppStarted_" + package, false);
	}

	public void setOfferAppStarted(string package, bool started)
	{
		ObscuredPrefs.SetBool("offerAppStarted_" + package, started);
	}

	/// <summary>
	/// The packages of the completed APP offers, comma separated.
	/// </summary>
	public string offerAppCompleted
	{
		get
		{
			return ObscuredPrefs.GetString("offerAppCompleted", string.Empty);
		}
	}

	public bool isOfferAppCompleted(string package)
	{
		// Exact match against the comma-split list: with "a,b" stored, "b" is found but " b" and
		// "B" are not. A package name containing a comma can never match.
		return Array.IndexOf(offerAppCompleted.Split(','), package) >= 0;
	}

	public void setOfferAppCompleted(string package)
	{
		// Appends only when the package is absent, so none is listed twice. The first package is
		// written alone, so the list never starts with a comma: "a" then "b" stores "a,b".
		if (!isOfferAppCompleted(package))
			ObscuredPrefs.SetString("offerAppCompleted", offerAppCompleted == string.Empty ? package : offerAppCompleted + "," + package);
	}

	public bool isPromotionPromoted(string id)
	{
		return ObscuredPrefs.GetBool("promotionPromoted_" + id, false);
	}

	public void setPromotionPromoted(string id, bool promoted)
	{
		ObscuredPrefs.SetBool("promotionPromoted_" + id, promoted);
	}

	// Race and menu selection
	public GameType selectedGameType
	{
		// A plain auto-property that is never stored. It is lost on restart and starts as
		// Missions, the enum's 0 value.
		get;
		set;
	}

	public LevelType selectedLevel
	{
		get
		{
			return (LevelType)PlayerPrefs.GetInt("selectedLevel", (int)LevelType.Village);
		}
		set
		{
			PlayerPrefs.SetInt("selectedLevel", (int)value);
		}
	}

	public LaneType selectedLaneType
	{
		get
		{
			return (LaneType)PlayerPrefs.GetInt("selectedLaneType", (int)LaneType.Oneway);
		}
		set
		{
			PlayerPrefs.SetInt("selectedLaneType", (int)value);
		}
	}

	/// <summary>
	/// Day is open on every level; nothing unlocks the other weathers.
	/// </summary>
	public bool isWeatherUnlockedForLevel(LevelType level, WeatherType weather)
	{
		// The level argument plays no part in the current rule.
		return weather == WeatherType.Day;
	}

	/// <summary>
	/// The weather chosen for a level: its first open one.
	/// </summary>
	public WeatherType getSelectedWeatherForLevel(LevelType level)
	{
		// Enum.GetValues returns Day, Evening, Night in value order, and Find takes the first
		// unlocked one, Day. If none matched, Find would return default(WeatherType), which is
		// also Day.
		return Array.Find((WeatherType[])Enum.GetValues(typeof(WeatherType)), weather => isWeatherUnlockedForLevel(level, weather));
	}

	public int getLoseRaceCountForRace(int gangId, int raceId)
	{
		// The key is prefix, gang, underscore, race: gang 2 race 13 gives loseRaceCount_2_13. The
		// underscore keeps gang 1 race 23 apart from gang 12 race 3.
		return ObscuredPrefs.GetInt("loseRaceCount_" + gangId + "_" + raceId, 0);
	}

	public void setLoseRaceCountForRace(int gangId, int raceId, int count)
	{
		ObscuredPrefs.SetInt("loseRaceCount_" + gangId + "_" + raceId, count);
	}

	// Customizable mode
	public string customizableModeWeatherMode
	{
		get
		{
			return PlayerPrefs.GetString("customizableModeWeatherMode", "open");
		}
		set
		{
			PlayerPrefs.SetString("customizableModeWeatherMode", value);
		}
	}

	public float customizableModeTrafficRate
	{
		get
		{
			// The customizable mode values are stored as given; nothing here clamps them to 0..1
			// or any other range.
			return PlayerPrefs.GetFloat("customizableModeTrafficRate", 0.5f);
		}
		set
		{
			PlayerPrefs.SetFloat("customizableModeTrafficRate", value);
		}
	}

	public float customizableModeTrafficSpeed
	{
		get
		{
			return PlayerPrefs.GetFloat("customizableModeTrafficSpeed", 0.5f);
		}
		set
		{
			PlayerPrefs.SetFloat("customizableModeTrafficSpeed", value);
		}
	}

	public float customizableModeTrafficMobility
	{
		get
		{
			return PlayerPrefs.GetFloat("customizableModeTrafficMobility", 0.5f);
		}
		set
		{
			PlayerPrefs.SetFloat("customizableModeTrafficMobility", value);
		}
	}

	public float customizableModePoliceRate
	{
		get
		{
			return PlayerPrefs.GetFloat("customizableModePoliceRate", 0f);
		}
		set
		{
			PlayerPrefs.SetFloat("customizableModePoliceRate", value);
		}
	}

	public bool customizableModeIsRacing
	{
		get
		{
			return PlayerPrefs.GetInt("customizableModeIsRacing", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("customizableModeIsRacing", value ? 1 : 0);
		}
	}

	public RaceMode customizableModeRaceMode
	{
		get
		{
			return (RaceMode)PlayerPrefs.GetInt("customizableModeRaceMode", (int)RaceMode.Normal);
		}
		set
		{
			PlayerPrefs.SetInt("customizableModeRaceMode", (int)value);
		}
	}

	public float customizableModeRaceDifficulty
	{
		get
		{
			return PlayerPrefs.GetFloat("customizableModeRaceDifficulty", 0.5f);
		}
		set
		{
			PlayerPrefs.SetFloat("customizableModeRaceDifficulty", value);
		}
	}

	public float customizableModeRaceDistance
	{
		get
		{
			return PlayerPrefs.GetFloat("customizableModeRaceDistance", 5f);
		}
		set
		{
			PlayerPrefs.SetFloat("customizableModeRaceDistance", value);
		}
	}

	public float customizableModeRacerCount
	{
		get
		{
			// A count kept as a float, default 3, so a caller needing a whole number must round or
			// cast it.
			return PlayerPrefs.GetFloat("customizableModeRacerCount", 3f);
		}
		set
		{
			PlayerPrefs.SetFloat("customizableModeRacerCount", value);
		}
	}

	public float customizableModeRaceTime
	{
		get
		{
			return PlayerPrefs.GetFloat("customizableModeRaceTime", 60f);
		}
		set
		{
			PlayerPrefs.SetFloat("customizableModeRaceTime", value);
		}
	}

	public bool customizableModeTried
	{
		get
		{
			return PlayerPrefs.GetInt("customizableModeTried", 0) == 1;
		}
		set
		{
			PlayerPrefs.SetInt("customizableModeTried", value ? 1 : 0);
		}
	}
}

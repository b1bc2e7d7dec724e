/*
 * Keeps one controller alive across scene loads, holding static navigation flags, the current
 * level, weather and lane choice, store items, login state and events for profile and price
 * changes. Awake lets only the first instance survive and initialises syncedData. Start runs init
 * once per process through the static didInitExecute flag, applying quality settings, frame rate
 * and the launch count. Update recomputes free energy every frame. Push, referrer and push-token
 * callbacks write into DataController, and the latter two then sync the user with the web.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ApplicationController : MonoBehaviour
{
	public delegate void profileChangedDelegate();

	public static event profileChangedDelegate profileChanged;

	public delegate void pricesChangedDelegate();

	public static event pricesChangedDelegate pricesChanged;

	public static bool shouldForwardToRooms;

	public static bool shouldForwardToStore;

	public static bool shouldForwardToRaces;

	public static bool shouldForwardToMap;

	public static bool shouldForwardToGarage;

	public static bool didInitExecute;

	public static bool inventoryReady;

	public static LevelType currentLevelType;

	public static WeatherType currentWeatherType;

	public static LaneType currentLaneType;

	public static float lastAuthenticationAttempt;     

	public static List<StoreItem> storeItems;

	public static Texture2D playerImageTexture;

	public static bool isLoggedIn;

	public static bool isFirstLaunch;

	public static GameType currentGameType = GameType.Racing;

	public SyncedData syncedData;

	public StoreData storedata;

	public CountryData[] countries;

	public GameObject menuSoundControllerPrefab;
	public static ApplicationController instance;

	private void Awake()
	{		
		// Unity's bool conversion is false for a destroyed object, so a new controller can take
		// over once the old one is gone.
		if (instance)
		{
			Object.Destroy(base.gameObject);
			return;
		}
		Object.DontDestroyOnLoad(base.gameObject);
		instance = this;
		syncedData.Init();
		settingsReady();
	}

	private void Start()
	{
		// didInitExecute is static, so a replacement controller created later does not rerun init.
		if (!didInitExecute)
		{
			didInitExecute = true;
			init();
		}
	}

	private void Update()
	{
		EnergyDataController.CalculateFreeEnergy();
	}

	private void OnEnable()
	{
		SyncedData.skusChanged += queryInventory;
	}

	private void OnDisable()
	{
		SyncedData.skusChanged -= queryInventory;
	}

	private void trackFailedPurchase(string message, int i)
	{
	}

	/// <summary>
	/// Raises profileChanged only when something has subscribed, since invoking a null event would
	/// throw.
	/// </summary>
	public static void userProfileChanged()
	{
		if (profileChanged != null)
		{
			profileChanged();
		}
	}

	private void queryInventory()
	{
		if (syncedData.skus.Count > 0)
		{
		}
	}

	/// <summary>
	/// Returns the first store item whose sku matches, or null when storeItems is null or nothing
	/// matches.
	/// </summary>
	public static StoreItem getSKUInfo(string sku)
	{
		if (storeItems != null)
		{
			if (storeItems.Exists((StoreItem i) => i.sku == sku))
			{
				return storeItems.Find((StoreItem i) => i.sku == sku);
			}
			return null;
		}
		return null;
	}

	public bool checkIfInventoryReady()
	{
		if (inventoryReady)
		{
			return true;
		}
		return false;
	}

	private void settingsReady()
	{
	}

	private void firstLaunch()
	{
		isFirstLaunch = true;
		Debug.Log("FIRST_LAUNCH");
	}

	public static void displayBanner()
	{
		if (!DataController.instance.adFree)
		{
		}
	}

	public static void hideBanner()
	{
	}

	public static void cacheInterstitial()
	{
		if (!DataController.instance.adFree)
		{
		}
	}

	public static void displayInterstitial()
	{
		if (!DataController.instance.adFree)
		{			
		}
	}

	/// <summary>
	/// Returns the first country whose code is an exact string match, or null.
	/// </summary>
	public CountryData getCountryFromCode(string code)
	{
		foreach (CountryData countryData in countries)
		{
			if (countryData.code == code)
			{
				return countryData;
			}
		}
		return null;
	}

	private void init()
	{
		QualitySettings.SetQualityLevel(DataController.instance.qualityLevel);
		// -1 is Unity's never-sleep value, keeping the screen on.
		Screen.sleepTimeout = -1;
		DataController.launchCount++;
		// launchCount is incremented just before this check, so the very first launch sees 1.
		if (DataController.launchCount == 1)
		{
			firstLaunch();
		}
		// Quality level 0 gets 30 fps and any higher level gets 60.
		if (DataController.instance.qualityLevel > 0)
		{
			Application.targetFrameRate = 60;
		}
		else
		{
			Application.targetFrameRate = 30;
		}
		registerForPushNotifications();
		setupLocalNotifications();
		queryInventory();
	}

	private void openedFromNotification(string extraData)
	{
	}

	private void setupLocalNotifications()
	{
	}

	/// <summary>
	/// Each reward key is checked on its own, so one payload can grant tickets, coins and a free
	/// car, showing a popup for each.
	/// </summary>
	public void pushNotificationReceived(string jsonData)
	{
		Dictionary<string, object> data = Extensions.dictionaryFromJson(jsonData);
		if (data.ContainsKey("freeTicket"))
		{
			int ticketCount = System.Convert.ToInt32(data["freeTicket"]);
			DataController.instance.tickets += ticketCount;
			// The "%1" placeholder in the translated text is replaced with the ticket count.
			PopupController.display(LocalizationManager.GetTranslation("congratulations"), LocalizationManager.GetTranslation("pushfreeticket").Replace("%1", ticketCount.ToString()));
			PopupController.addButton(LocalizationManager.GetTranslation("ok"), null, true);
		}
		if (data.ContainsKey("freeCoin"))
		{
			int coinCount = System.Convert.ToInt32(data["freeCoin"]);
			DataController.instance.addCoins(coinCount, CoinTransactionType.PUSH);
			PopupController.display(LocalizationManager.GetTranslation("congratulations"), LocalizationManager.GetTranslation("coinsadded"));
			PopupController.addButton(LocalizationManager.GetTranslation("ok"), null, true);
		}
		if (data.ContainsKey("freeCar") && data.ContainsKey("freeDuration"))
		{
			string carId = (string)data["freeCar"];
			int duration = System.Convert.ToInt32(data["freeDuration"]);
			int now = Utilities.currentTimeStamp;
			// Example: a duration of 5400 at timestamp 1000 gives freeUntil 6400, and 5400 / 3600f
			// = 1.5 rounds to 2 hours.
			int freeUntil = duration + now;
			int hours = Mathf.RoundToInt(duration / 3600f);
			AllCarsController.instance.SetCarFreeUntil(carId, freeUntil);
			FreeCarPopupController.display(carId, hours);
		}
	}

	public void referrerReceived(string referrer)
	{
		DataController.instance.referrer = referrer;
		// The referrer is stored first so that the user sync sends it.
		syncedData.SyncWithWeb(SyncType.USER);
	}

	public void pushRegistrationComplete(string token)
	{
		DataController.instance.pushToken = token;
		// The token is stored before the user sync so the server receives it.
		syncedData.SyncWithWeb(SyncType.USER);
	}

	private void registerForPushNotifications()
	{
		if (!DataController.instance.pushToken.Equals(string.Empty) && Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return;
		}
	}
}

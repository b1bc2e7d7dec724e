/*
 * Keeps remote game settings, loaded from local storage and refreshed from the server. Init
 * restores the last saved settings without raising events, then queues a full sync. Each sync
 * posts player and device data, stores and applies the returned settings, and updates the account
 * id and pass. SetValuesWithObject copies every public field from a fetched object into this one
 * and raises the static change events only after all fields are assigned. Syncs run as coroutines
 * hosted on ApplicationController, and a queued sync waits on the isSyncing flag until the running
 * one finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using I2.Loc;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System.Reflection;
using System.Collections;

[Serializable]
public class SyncedData
{
	/// <summary>
	/// The static events are shared by all instances, and subscribers hear from them only when a
	/// sync changes the matching field.
	/// </summary>
	public delegate void offersChangedHandler();
	public static event offersChangedHandler offersChanged;
	public delegate void exitAppsChangedHandler();
	public static event exitAppsChangedHandler exitAppsChanged;
	public delegate void campaignsChangedHandler();
	public static event campaignsChangedHandler campaignsChanged;
	public delegate void videoSettingsChangedHandler();
	public static event videoSettingsChangedHandler videoSettingsChanged;
	public delegate void settingsReadyHandler();
	public static event settingsReadyHandler settingsReady;
	public delegate void skusChangedHandler();
	public static event skusChangedHandler skusChanged;
	public delegate void userIDChangedHandler();
	public static event userIDChangedHandler userIDChanged;
	public List<ExitApp> exitApps;
	public List<Promotion> promotions;
	public StarterPackData starterPack;
	public List<FreeOfferData> freeOffers;
	public List<string> skus;
	public int interstitialsMinInterval;
	public int interstitialsMinPlay;
	public bool videosEnabled;
	public bool multiplayerEnabled;
	public string countryCode;
	public string countryName;
	/// <summary>
	/// Stays false while Init applies the saved settings, so that restore raises no change events;
	/// it is true afterwards.
	/// </summary>
	bool isReady;
	/// <summary>
	/// True while a request is in flight; WaitAndSync polls it so that a queued sync waits for the
	/// current one.
	/// </summary>
	bool isSyncing;

	public void Init()
	{
		string lastSyncedData = ObscuredPrefs.GetString ("settings");
		// Only a non-empty saved string is parsed; a string that fails to parse is logged and
		// skipped, leaving the field defaults.
		if (lastSyncedData != string.Empty)
		{
			try {
				SyncedData savedSync = JsonConvert.DeserializeObject<SyncedData> (lastSyncedData);
				SetValuesWithObject (savedSync);
			}
			catch
			{
				Debug.Log ("Settings deserilization error");
			}
		}
		// Set after the restore and before syncing, so values arriving from the server are
		// compared against the restored ones and raise events.
		isReady = true;
		SyncWithWeb (SyncType.ALL);
	}

	/// <summary>
	/// Compares each public field by its JSON form and copies the new value over; isReady and
	/// isSyncing are private, so GetFields leaves them untouched.
	/// </summary>
	private void SetValuesWithObject(SyncedData data)
	{
		Type t = this.GetType ();
		FieldInfo[] fieldInfos = t.GetFields ();
		bool codesChanged = false;
		// These local flags share names with the static events, which is why the events are
		// reached through SyncedData further down.
		bool exitAppsChanged = false;
		bool offersChanged = false;
		bool campaignsChanged = false;
		bool videosChanged = false;
		foreach (FieldInfo field in fieldInfos) {
			object currentValue = field.GetValue (this);
			object newValue = field.GetValue (data);
			string oldString = JsonConvert.SerializeObject (currentValue);
			string newString = JsonConvert.SerializeObject (newValue);
			// Change tracking runs only after Init; for example, a fetched skus list ["a","b"]
			// against a stored ["a"] serializes differently and sets codesChanged.
			if (isReady)
			{
				if (!codesChanged && field.Name.Equals("skus") && !oldString.Equals(newString))
				{
					codesChanged = true;
				}
				else if (!exitAppsChanged && field.Name.Equals("exitApps") && !oldString.Equals(newString))
				{
					exitAppsChanged = true;
				}
				else if (!offersChanged && field.Name.Equals("freeOffers") && !oldString.Equals(newString))
				{
					offersChanged = true;
				}
				else if (!campaignsChanged && field.Name.Equals("promotions") && !oldString.Equals(newString))
				{
					campaignsChanged = true;
				}
				else if (!videosChanged && field.Name.Equals("videosEnabled") && !oldString.Equals(newString))
				{
					videosChanged = true;
				}
			}
			// A null list or object from the server keeps the current value, but ints and bools
			// box to non-null values and are always overwritten.
			if (newValue != null)
			{
				field.SetValue (this, newValue);
			}
		}
		// Events fire only after every field is assigned, in the order skus, offers, exit apps,
		// campaigns and videos.
		if (codesChanged && SyncedData.skusChanged != null)
		{
			SyncedData.skusChanged ();
		}
		if (offersChanged && SyncedData.offersChanged != null)
		{
			SyncedData.offersChanged ();
		}
		if (exitAppsChanged && SyncedData.exitAppsChanged != null)
		{
			SyncedData.exitAppsChanged ();
		}
		if (campaignsChanged && SyncedData.campaignsChanged != null)
		{
			SyncedData.campaignsChanged ();
		}
		if (videosChanged && SyncedData.videoSettingsChanged != null)
		{
			SyncedData.videoSettingsChanged ();
		}
	}

	/// <summary>
	/// Builds the POST body from DataController and AllCarsController state, so both need live
	/// instances. Each available car adds one repeated cars[] entry; two available cars send two
	/// values.
	/// </summary>
	public static WWWForm FormData(SyncType syncType)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("user_id", DataController.instance.user_id);
		form.AddField ("pass", DataController.instance.pass);
		form.AddField ("uuid", SystemInfo.deviceUniqueIdentifier);
		form.AddField ("os", "android");
		form.AddField ("sync_type", syncType.ToString ());
		form.AddField ("name", DataController.instance.playerName);
		form.AddField ("level", DataController.instance.playerLevel);
		form.AddField ("viplevel", DataController.instance.playerVipLevel);
		form.AddField ("golds", DataController.instance.golds);
		form.AddField ("coins", DataController.instance.coins);
		form.AddField ("tickets", DataController.instance.tickets);
		form.AddField ("token", DataController.instance.pushToken);
		form.AddField ("launchcount", DataController.launchCount);
		form.AddField ("purchased_skus", DataController.instance.purchasedSKUS);
		form.AddField ("offer_app_completed", DataController.instance.offerAppCompleted);
		form.AddField ("advertising_id", DataController.instance.advertising_id);
		form.AddField ("ad_impressions", DataController.instance.adImpressions);
		form.AddField ("ad_clicks", DataController.instance.adClicks);
		form.AddField ("referrer", DataController.instance.referrer);
		form.AddField ("language", LocalizationManager.CurrentLanguageCode);
		form.AddField ("version", GameConstants.versionCode);
		form.AddField ("quality", DataController.instance.qualityLevel);
		form.AddField ("coin_transactions", DataController.instance.latestCoinTransactions);
		foreach (CarData car in AllCarsController.instance.cars)
		{
			if (car.isAvailable)
			{
				form.AddField ("cars[]", car.model);
			}
		}
		return form;
	}

	public void SyncWithWeb(SyncType syncType)
	{
		// SyncedData is a plain class and cannot start coroutines itself, so the coroutine is
		// hosted on ApplicationController.
		ApplicationController.instance.StartCoroutine (WaitAndSync (syncType));
	}

	public IEnumerator WaitAndSync(SyncType syncType)
	{
		// Checks every half second until the running sync clears isSyncing.
		while (isSyncing)
		{
			yield return new WaitForSeconds (0.5f);
		}
		ApplicationController.instance.StartCoroutine (SyncWithWebEnumerator (syncType));
	}

	public IEnumerator SyncWithWebEnumerator(SyncType syncType)
	{
		isSyncing = true;
		WWWForm form = FormData (syncType);
		WWW www = new WWW ("https://sync.example/cmd/sync", form);
		yield return www;
		// On a network error nothing is applied, and only the flag is cleared.
		if (www.error == null)
		{
			try {
				SyncData panelData = JsonConvert.DeserializeObject<SyncData> (www.text);
				if (panelData != null)
				{
					//Sync with panel returns data
					if (syncType != SyncType.USER)
					{
						// Reached for SETTINGS and ALL syncs. The settings are saved before they
						// are applied, so the next Init restores them, while a USER sync never
						// touches settings.
						if (panelData.settings != null)
						{
							ObscuredPrefs.SetString ("settings", JsonConvert.SerializeObject(panelData.settings));
							SetValuesWithObject (panelData.settings);
						}
					}
					// Reached for USER and ALL syncs. Only a positive userID replaces the stored
					// id, and userIDChanged fires only when that id differs.
					if (syncType != SyncType.SETTINGS)
					{
						if (panelData.userID > 0)
						{
							if (!DataController.instance.contactsSynced)
							{
								DataController.instance.contactsSynced = true;
							}
							if (DataController.instance.user_id != panelData.userID)
							{
								DataController.instance.user_id = panelData.userID;
								if (SyncedData.userIDChanged != null)
								{
									SyncedData.userIDChanged ();
								}
							}
						}
						// A missing pass leaves the stored one in place.
						if (panelData.pass != null) {
							DataController.instance.pass = panelData.pass;
						}
					}
				}
				else
				{
					Debug.Log("gecersiz settings datasi");
				}
			}
			catch(Exception e)
			{
				Debug.Log(e.Message);
			}
		}
		// Cleared after success, network error and parse failure alike, which releases any waiting
		// WaitAndSync.
		isSyncing = false;
	}
}

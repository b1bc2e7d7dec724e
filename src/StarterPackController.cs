/*
 * Shows a timed starter-pack offer popup. It fills the popup's labels from synced pack data,
 * preferring store prices when the store has them, and counts down from install time plus the
 * pack's duration. display() enables the component and opens the popup one frame-end later. After
 * that, Update refreshes the countdown about once a second and stops everything when time runs
 * out. The static instance and throttle timestamp are shared by all calls.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using I2.Loc;
using System;

public class StarterPackController : MonoBehaviour
{
    public GameObject container;
    public RawImage carImage;
    public Text coinLabel;
    public Text ticketLabel;
    public Text oldPriceLabel;
    public Text priceLabel;
    public Text timeLeftLabel;
    public Text iconTimeLeftLabel;
    public Text ribbonLabel;
    public Animator popupAnimation;

    public static bool isTimerActive;
    /// <summary>
    /// Starts well in the past so the first Update passes the one-second throttle at once.
    /// </summary>
    public static float lastTimerUpdate = -5f;
    private static StarterPackController _instance;

    public static StarterPackController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<StarterPackController>();
            }
            return _instance;
        }
    }

    public static bool isOpen
    {
        get
        {
            return instance.container.activeSelf;
        }
    }

    void Awake()
    {
        _instance = this;
        // An install timestamp of exactly 1 keeps the component disabled, so Update does not run
        // the countdown.
        if (DataController.instance.installTimeStamp == 1) instance.enabled = false;
    }

    void updateValues()
    {
        if (ApplicationController.instance.syncedData.starterPack == null)
            return;
        coinLabel.text = string.Format(LocalizationManager.GetTranslation("bonus_coin"), ApplicationController.instance.syncedData.starterPack.coins.ToString("N0"));
        ticketLabel.text = string.Format(LocalizationManager.GetTranslation("bonus_ticket"), ApplicationController.instance.syncedData.starterPack.tickets);
        ribbonLabel.text = LocalizationManager.GetTranslation("discount").Replace("{0}", "50");

        // Store prices win when available; otherwise the prices sent with the synced pack data are
        // shown.
        if (DataController.instance.getPriceOf("rfm.starter_pack") != null)
        {
            priceLabel.text = DataController.instance.getPriceOf("rfm.starter_pack");
            oldPriceLabel.text = DataController.instance.getPriceOf("rfm.starter_pack_old");
        }
        else
        {
            priceLabel.text = ApplicationController.instance.syncedData.starterPack.price;
            oldPriceLabel.text = ApplicationController.instance.syncedData.starterPack.oldPrice;
        }
        // Forces a timer refresh past the throttle so a newly opened popup shows the current time.
        updateTimer(true);
    }

    public static void display()
    {
        instance.enabled = true;
        instance.StartCoroutine(instance.displayDelayed());
    }

    public IEnumerator displayDelayed()
    {
        yield return new WaitForEndOfFrame();
        container.SetActive(true);
        updateValues();
        popupAnimation.Play("popupOpen");
    }

    public void buttonCloseClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        hide();
    }

    void Update()
    {
        updateTimer();
    }

    void updateTimer(bool refresh = false)
    {
        // Throttle example: last update at 10.0 and time 11.2 gives 10.0 < 10.2, so it updates.
        if (lastTimerUpdate < Time.time - 1 || refresh)
        {
            if (ApplicationController.instance.syncedData.starterPack == null)
                return;
            lastTimerUpdate = Time.time;

            int currentTS = Utilities.currentTimeStamp;
            int installTS = DataController.instance.installTimeStamp;
            // Example: install 1000, duration 86400 and now 50000 leave 37400 seconds, shown as
            // "10:23:20".
            TimeSpan timeRemain = TimeSpan.FromSeconds(installTS + ApplicationController.instance.syncedData.starterPack.duration - currentTS);

            if (isOpen)
            {
                // Hours come from TotalHours, so they can exceed 23, for example "30:00:00".
                timeLeftLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", Mathf.FloorToInt((float)timeRemain.TotalHours), timeRemain.Minutes, timeRemain.Seconds);
            }

            iconTimeLeftLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", Mathf.FloorToInt((float)timeRemain.TotalHours), timeRemain.Minutes, timeRemain.Seconds);

            if (timeRemain.TotalSeconds < 1)
            {
                hide();
                // Disabling stops Update, so the expired countdown is not recomputed each frame.
                instance.enabled = false;
            }

        }
    }

    public void hide()
    {
        if (!isOpen) return;
        popupAnimation.Play("DEFAULT");
        container.SetActive(false);
    }

    public void buttonBuyClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        LoadingController.instance.display(false);
    }
}

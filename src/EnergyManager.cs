/*
 * Runs the energy panel, which shows current energy, the regeneration countdown and the coin price
 * for a refill, and also performs the refill. UpdateEnergyTexts and UpdateCounter take their
 * values from EnergyDataController, and Update refreshes the countdown once per second. While the
 * panel is enabled it listens to energyChanged, so any energy change redraws it. The refill
 * methods add back the counter from the latest refresh.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityEngine.Mathf;

public class EnergyManager : MonoBehaviour
{
    public GameObject container;
    public GameObject timer;
    public Button fullWithCoinButton;
    public Text currentEnergy;
    public Text energyFull;
    public Text priceLabel;
    public Text timerLabel;
    public Image energyBarFg;
    private int counter;
    private float refreshTimer;
    private bool shouldDisplayTutorial = false;
    private const int energyPrice = 1000;
    private const float maxEnergyBar = 0.922f;
    private const float minEnergyBar = 0.078f;
    private static EnergyManager _instance;

    public static EnergyManager instance
    {
        get
        {
            // Looked up in the scene on first use, then cached.
            if (_instance == null)
                _instance = FindObjectOfType<EnergyManager>();
            return _instance;
        }
    }

    public bool isOpen
    {
        get
        {
            return container.activeSelf;
        }
    }

    public void Display()
    {
        container.SetActive(true);
        // Zero makes the next Update refresh the countdown right away instead of up to a second
        // later.
        refreshTimer = 0;

        // The free-refill tutorial starts only in the main menu, with energy at zero and the
        // tutorial still pending. The flag then stays set until FullWithCoin completes the
        // tutorial.
        if (SceneManager.GetActiveScene().name == "mainmenu" && EnergyDataController.energy == 0 && TutorialController.ShouldDisplayTutorial(TutorialGroup.ENERGYFILL))
        {
            shouldDisplayTutorial = true;
        }

        if (shouldDisplayTutorial)
        {
            TutorialController.display(TutorialTypes.ENERGYBUY, fullWithCoinButton, 100f, true);
        }

        UpdateEnergyTexts();
    }

    public void Hide()
    {
        container.SetActive(false);
    }

    public void CloseButtonClicked()
    {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        Hide();
    }

    public void UpdateEnergyTexts()
    {
        var currentEnergy = EnergyDataController.energy;
        var maxEnergy = EnergyDataController.maxEnergy;
        if (currentEnergy < maxEnergy)
        {
            fullWithCoinButton.interactable = true;
            energyFull.gameObject.SetActive(false);
            timer.SetActive(true);
        }
        else
        {
            fullWithCoinButton.interactable = false;
            energyFull.gameObject.SetActive(true);
            timer.SetActive(false);
        }

        this.currentEnergy.text = currentEnergy + "/" + maxEnergy;
        UpdateCounter();
    }

    private void Update()
    {
        refreshTimer -= Time.deltaTime;

        if (refreshTimer < 0)
        {
            UpdateTimer();
            refreshTimer = 1f;
        }
    }

    private void UpdateTimer()
    {
        var ts = EnergyDataController.nextFreeEnergyTimeSpan;
        // Only the minute and second parts are shown and hours are dropped, which suits a wait of
        // at most 300 seconds.
        timerLabel.text = string.Format("{0}m {1:00}s", ts.Minutes, ts.Seconds);
    }

    private void UpdateCounter()
    {
        var energy = EnergyDataController.energy;
        var maxEnergy = EnergyDataController.maxEnergy;
        // Number of missing points; the refill methods add this cached value.
        counter = (maxEnergy - energy);
        // The bar never looks completely empty or full: 0 of 10 shows 0.078, 5 of 10 shows 0.5 and
        // 10 of 10 shows 0.922.
        energyBarFg.fillAmount = Clamp((float)energy / maxEnergy, minEnergyBar, maxEnergyBar);
        if (shouldDisplayTutorial)
        {
            priceLabel.text = LocalizationManager.GetTranslation("free");
        }
        else
        {
            // Costs 1000 coins per missing point, so 3 missing costs 3000, shown with group
            // separators. Max keeps the price at zero if energy is above the cap.
            priceLabel.text = Max((energyPrice * counter), 0).ToString("N0");
        }
        fullWithCoinButton.interactable = (counter > 0);
    }

    public void FullWithCoin()
    {
        // Analytics label for where the refill happened. It stays empty in main-menu states other
        // than garage and race info.
        string location = string.Empty;

        if (SceneManager.GetActiveScene().name != "mainmenu")
        {
            location = "Race";
        }
        else if (MenuController.menuState == MenuState.GARAGE)
        {
            location = "Garage Menu";
        }
        else if (MenuController.menuState == MenuState.RACEINFO)
        {
            location = "Race Info";
        }

        GGAnalytics.instance.LogEvent("Energy", "Filled", location, counter);

        // The tutorial refill is free and leaves the panel open.
        if (shouldDisplayTutorial)
        {
            EnergyDataController.AddEnergy(counter);
            UpdateEnergyTexts();

            TutorialController.CompletedTutorial(TutorialGroup.ENERGYFILL);
            shouldDisplayTutorial = false;
        }
        else
        {
            int price = Max((energyPrice * counter), 0);
            if (price > 0)
            {
                // The balance is checked first, and energy is added only after the coins have been
                // removed.
                if (DataController.instance.coins >= price)
                {
                    DataController.instance.removeCoins(price, CoinTransactionType.UPGRADE);
                    EnergyDataController.AddEnergy(counter);
                    UpdateEnergyTexts();
                    Hide();
                }
                else
                {
                    PopupController.display(LocalizationManager.GetTranslation("warning"), LocalizationManager.GetTranslation("notenoughcoinsforitem"));
                    PopupController.addButton(LocalizationManager.GetTranslation("ok"), null, true);
                }
            }
        }
    }

    public void FullWithFree()
    {
        EnergyDataController.AddEnergy(counter);
        UpdateEnergyTexts();
    }

    void OnEnable()
    {
        // Because the panel subscribes only while enabled, a disabled panel is not redrawn.
        EnergyDataController.energyChanged += UpdateEnergyTexts;
    }

    void OnDisable()
    {
        EnergyDataController.energyChanged -= UpdateEnergyTexts;
    }
}

/*
 * Display remembers the car and shows the panel. On the main menu, with an empty tank and the
 * FUELFILL group still due, it also arms a one-time free fill and points the FUELBUY step at the
 * buy button. UpdateFuelTexts turns the gap between maxFuel and currentFuel into counter, the
 * units to buy. FullWithCoin fills either free or for coins; both paths use Refuel, which adds the
 * units and raises the static fuelChanged event.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The refuel panel of one car: fills its tank for fuelPrice coins a unit, or free for the fuel-fill
/// tutorial when the tank is empty, as EnergyManager does for energy.
/// </summary>
public class FuelManager : MonoBehaviour
{
    public delegate void fuelChangedDelegate();
    public static event fuelChangedDelegate fuelChanged;

    public GameObject container;
    public Button fullWithCoinButton;
    public Text currentFuel;
    public Text fuelFull;
    public Text priceLabel;
    public Image fuelBarFg;

    private CarData carData;
    private int counter;
    private bool shouldDisplayTutorial;
    private const int fuelPrice = 100;

    public void Display(CarData car)
    {
        carData = car;
        container.SetActive(true);

        if (SceneManager.GetActiveScene().name == "mainmenu" && carData.currentFuel == 0 && TutorialController.ShouldDisplayTutorial(TutorialGroup.FUELFILL))
        {
            shouldDisplayTutorial = true;
            TutorialController.display(TutorialTypes.FUELBUY, fullWithCoinButton, 100f, true);
        }

        UpdateFuelTexts();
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

    private void UpdateFuelTexts()
    {
        // counter is set only here and FullWithCoin relies on it; Display calls this before the
        // panel can be used. Example: maxFuel 10 and currentFuel 4 give 6 units priced 600.
        counter = carData.maxFuel - carData.currentFuel;
        fuelFull.gameObject.SetActive(counter <= 0);
        currentFuel.text = carData.currentFuel + "/" + carData.maxFuel;
        // Clamped so the bar never draws fully empty or full; an empty tank shows 0.078.
        fuelBarFg.fillAmount = Mathf.Clamp((float)carData.currentFuel / carData.maxFuel, 0.078f, 0.922f);
        priceLabel.text = shouldDisplayTutorial ? LocalizationManager.GetTranslation("free") : Mathf.Max(fuelPrice * counter, 0).ToString("N0");
        fullWithCoinButton.interactable = counter > 0;
    }

    public void FullWithCoin()
    {
        if (shouldDisplayTutorial)
        {
            Refuel();
            TutorialController.CompletedTutorial(TutorialGroup.FUELFILL);
            shouldDisplayTutorial = false;
            UpdateFuelTexts();
        }
        else if (counter > 0)
        {
            int price = fuelPrice * counter;
            // The balance is checked here because removeCoins does not check it.
            if (DataController.instance.coins >= price)
            {
                DataController.instance.removeCoins(price, CoinTransactionType.UPGRADE);
                Refuel();
                Hide();
            }
            else
            {
                PopupController.display(LocalizationManager.GetTranslation("warning"), LocalizationManager.GetTranslation("notenoughcoinsforitem"));
                PopupController.addButton(LocalizationManager.GetTranslation("ok"), null, true);
            }
        }
    }

    private void Refuel()
    {
        carData.addFuel(counter);
        if (fuelChanged != null)
        {
            fuelChanged();
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The result screen of a race: won or lost, the finishing position and the coins, XP and prize
/// card won. Continue goes back to the menu.
/// </summary>
public class RacingUIController : MonoBehaviour
{
	public static bool isOpen;

	public GameObject container;
	public GameObject winGO;
	public GameObject loseGO;
	public Text positionText;
	public Text coinText;
	public Text xpText;
	public GameObject cardGO;
	public Text cardText;

	private static RacingUIController _instance;
	public static RacingUIController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<RacingUIController>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDisable()
	{
		isOpen = false;
	}

	public void Display(bool won, int position, int coins, int xp, Card card)
	{
		isOpen = true;
		container.SetActive(true);
		winGO.SetActive(won);
		loseGO.SetActive(!won);
		positionText.text = position.ToString();
		coinText.text = coins.ToString("N0");
		xpText.text = xp.ToString("N0");
		cardGO.SetActive(card != null);
		if (card != null)
		{
			cardText.text = "X" + card.count;
		}
	}

	public void ButtonContinueClicked()
	{
		isOpen = false;
		container.SetActive(false);
		GameController.instance.GoHome();
	}

	// The controls tutorial of the tutorial race ends in a win.
	public void WinRacingDelayed()
	{
		Invoke("WinRacing", 1f);
	}

	void WinRacing()
	{
		GameController.instance.FinishRace(true);
	}
}

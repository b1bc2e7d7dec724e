using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main menu's screen router: shows one screen and hides the others, keeps the screens to go back
/// to, and opens the store over the current screen. The garage and race pages show through their
/// Display; other screens (home, inventory, map...) are the children of screens named after their MenuState.
/// </summary>
public class MenuController : MonoBehaviour
{
	public Transform screens;
	public GarageController garage;
	public RaceMenuManager raceMenu;
	public GameObject garageNotification;

	private Stack<MenuState> history = new Stack<MenuState>();

	private static MenuController _instance;

	public static MenuController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<MenuController>();
			}
			return _instance;
		}
	}

	public static MenuState menuState
	{
		get;
		set;
	}

	private void Awake()
	{
		_instance = this;
	}

	private void Start()
	{
		DisplayScreen(ApplicationController.shouldForwardToGarage ? MenuState.GARAGE : ApplicationController.shouldForwardToRaces ? MenuState.GANGS : MenuState.HOME, false, StoreTypes.Cases);
		ApplicationController.shouldForwardToGarage = false;
		if (GameController.prizeCard != null)
		{
			FindObjectOfType<PrizeManager>().ShowPrizes(GameController.prizeCard);
			GameController.prizeCard = null;
		}
	}

	/// <summary>
	/// Shows the screen for state; addToHistory keeps the current one for Back. STORE opens the store
	/// on the storeType tab.
	/// </summary>
	public void DisplayScreen(MenuState state, bool addToHistory, StoreTypes storeType)
	{
		if (state == MenuState.STORE)
		{
			StoreController.instance.display(storeType);
			return;
		}

		if (state == MenuState.HOME)
		{
			history.Clear();
			if (TutorialController.ShouldDisplayTutorial(TutorialGroup.HOME))
			{
				TutorialController.CompletedTutorial(TutorialGroup.HOME);
			}
		}
		else if (addToHistory && state != menuState)
		{
			history.Push(menuState);
		}
		menuState = state;

		foreach (Transform screen in screens)
		{
			screen.gameObject.SetActive(screen.name == state.ToString());
		}
		TopMenuController.instance.Display(state);

		if (state >= MenuState.GARAGE && state <= MenuState.CUSTOMIZETYPE)
		{
			garage.Display(state);
		}
		else
		{
			garage.Hide();
		}

		if (state >= MenuState.GANGS && state <= MenuState.FREEMODE)
		{
			raceMenu.Display(state);
		}
		else
		{
			raceMenu.Hide();
		}

		CheckNotifications();
	}

	public void Back()
	{
		DisplayScreen(history.Count > 0 ? history.Pop() : MenuState.HOME, false, StoreTypes.Cases);
	}

	/// <summary>
	/// The garage badge shows while a car can use cards from the inventory.
	/// </summary>
	public void CheckNotifications()
	{
		garageNotification.SetActive(AllCarsController.instance.myCars.Exists(c => AllCarsController.instance.UpgradableCardCount(c) > 0));
	}

	public void ShowLoading()
	{
		LoadingController.instance.display(false);
	}

	public void ShowRaceLoading()
	{
		LoadingController.instance.display(true);
	}
}

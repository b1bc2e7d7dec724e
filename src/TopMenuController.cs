using UnityEngine;

/// <summary>
/// The main menu's top bar with the back and home buttons, shown on every screen but HOME.
/// </summary>
public class TopMenuController : MonoBehaviour
{
	public GameObject container;
	public GameObject backButtonGO;
	public GameObject homeButtonGO;

	private static TopMenuController _instance;

	public static TopMenuController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<TopMenuController>();
			}
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;
	}

	public void Display(MenuState state)
	{
		container.SetActive(true);
		backButtonGO.SetActive(state != MenuState.HOME);
		homeButtonGO.SetActive(state != MenuState.HOME);
	}

	public void Hide()
	{
		container.SetActive(false);
	}

	public void BackButtonClicked()
	{
		MenuController.instance.Back();
	}

	public void HomeButtonClicked()
	{
		MenuController.instance.DisplayScreen(MenuState.HOME, false, StoreTypes.Cases);
	}
}

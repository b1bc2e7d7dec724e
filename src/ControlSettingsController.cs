using UnityEngine;

/// <summary>
/// The in-race controls panel, opened from the pause panel: it picks the control mode.
/// </summary>
public class ControlSettingsController : MonoBehaviour
{
	public static bool isOpen;

	public GameObject container;

	private static ControlSettingsController _instance;
	public static ControlSettingsController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ControlSettingsController>();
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

	public void Display()
	{
		isOpen = true;
		container.SetActive(true);
	}

	public void Hide()
	{
		isOpen = false;
		container.SetActive(false);
	}

	public void ControlModeClicked(int mode)
	{
		DataController.instance.controlMode = (ControlMode)mode;
	}
}

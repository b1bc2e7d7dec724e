/*
 * Runs the pause menu. Display sets the static isOpen flag, shows the container, loads the volume
 * sliders and restart cost from other controllers and shows the banner; Hide clears the flag,
 * hides the container and the banner. Slider callbacks write volumes straight to DataController.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseController : MonoBehaviour {

	public GameObject container;
	public Slider soundSlider;
	public Slider musicSlider;
	public Text energyCounter;
	public ControlSettingsController controlSettingsController;


	private static PauseController _instance;
	
	/// <summary>
	/// Falls back to a scene search when Awake has not yet stored the instance.
	/// </summary>
	public static PauseController instance {
		get {
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<PauseController>();
			}
			
			return _instance;
		}
	}

	public static bool isOpen = false;

	void Awake () {
		_instance = this;
	}

	/// <summary>
	/// Clears the flag even when the object is disabled without calling Hide.
	/// </summary>
	void OnDisable () {
	    isOpen = false;
	}

	public void Display () {
		isOpen = true;
		container.SetActive(true);
		// Activates this object too, since the menu may be opened while it is inactive.
		this.gameObject.SetActive(true);
		soundSlider.value = DataController.instance.sfxVolume;
		musicSlider.value = DataController.instance.musicVolume;
		energyCounter.text = GameController.instance.RestartCost().ToString();
		ApplicationController.displayBanner();
	}

	public void Hide () {
		isOpen = false;
		container.SetActive(false);
		ApplicationController.hideBanner();
	}

	public void ButtonControlsClicked () {
		controlSettingsController.Display();
	}

	public void soundVolumeChanged (float volume) {
		DataController.instance.sfxVolume = volume;
	}

	public void musicVolumeChanged (float volume) {
		DataController.instance.musicVolume = volume;
	}
}

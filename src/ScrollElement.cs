using UnityEngine;

// A level card of the map's ScrollSnap carousel; the card snapped to becomes the chosen level, with its weather.
public class ScrollElement : MonoBehaviour
{
	public LevelType levelType;

	public void SetSelected()
	{
		DataController.instance.selectedLevel = levelType;
		ApplicationController.currentLevelType = levelType;
		ApplicationController.currentWeatherType = DataController.instance.getSelectedWeatherForLevel(levelType);
	}
}

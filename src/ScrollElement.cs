using UnityEngine;

// A level card of the map's ScrollSnap carousel; the card snapped to becomes the chosen level.
public class ScrollElement : MonoBehaviour
{
	public LevelType levelType;

	public void SetSelected()
	{
		DataController.instance.selectedLevel = levelType;
		ApplicationController.currentLevelType = levelType;
	}
}

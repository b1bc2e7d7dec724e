using UnityEngine;

// The world-map menu page (the MAP screen), where the level is picked and the custom race is set up.
public class MapController : MonoBehaviour
{
	public static MapController instance;

	void Awake()
	{
		instance = this;
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end screen of a free run: the score, the best score, near passes and the time spent at high
/// speed and on the oncoming side. Its home and restart buttons go to InputController.
/// </summary>
public class GameOverController : MonoBehaviour
{
	public static bool isOpen;

	public GameObject container;
	public Text scoreText;
	public Text highscoreText;
	public GameObject newHighscoreGO;
	public Text nearPassText;
	public Text highSpeedText;
	public Text wrongLaneText;

	private static GameOverController _instance;
	public static GameOverController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<GameOverController>();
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

	public void Display(int score, bool newHighscore)
	{
		isOpen = true;
		container.SetActive(true);
		scoreText.text = score.ToString("N0");
		highscoreText.text = DataController.instance.highscore.ToString("N0");
		newHighscoreGO.SetActive(newHighscore);
		nearPassText.text = GameController.nearPassCount.ToString();
		highSpeedText.text = GameController.finalHighspeedDuration.ToString("0.0");
		wrongLaneText.text = GameController.finalWrongLaneDuration.ToString("0.0");
	}
}

using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The start countdown: 3, 2, 1, then GO, when GameController starts the race. Pausing is blocked
/// while it counts.
/// </summary>
public class StarterController : MonoBehaviour
{
	public Text counterText;
	[System.NonSerialized]
	public bool isCounting;

	private static StarterController _instance;
	public static StarterController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<StarterController>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	public void Begin()
	{
		isCounting = true;
		StartCoroutine(Count());
	}

	IEnumerator Count()
	{
		for (int i = 3; i > 0; i--)
		{
			counterText.text = i.ToString();
			yield return new WaitForSeconds(1f);
		}
		counterText.text = "GO";
		isCounting = false;
		GameController.instance.StartRace();
		yield return new WaitForSeconds(1f);
		counterText.text = string.Empty;
	}
}

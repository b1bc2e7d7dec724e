/*
 * Loading overlay with two panels: a plain loading panel and a race panel. display shows the race
 * panel only after setRacers has filled it from RacingController's current race. hide turns off
 * both panels. isOpen is true while either panel is active.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class LoadingController : MonoBehaviour
{
	public GameObject racingContainer;
	public GameObject loadingContainer;

	public GameObject title;

	public GameObject racersParent;
	public GameObject racerItemPrefab;

	[Header("Sprites")]
	public Sprite raceNormalSprite;
	public Sprite raceNitroSprite;
	public Sprite raceNoTrafficSprite;
	public Sprite raceNoCrashSprite;
	public Sprite raceTimedSprite;
	public Sprite raceEliminationSprite;

	private static LoadingController _instance;
    public static LoadingController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LoadingController>();
            }
            return _instance;
        }
    }

    public static bool isOpen
	{
		get
		{
			// Goes through instance, so the first read can trigger a scene search.
			return instance.loadingContainer.activeSelf || instance.racingContainer.activeSelf;
		}
	}

	void Awake()
    {
        _instance = this;
    }

	public void display(bool isRace = false)
	{
		if (isRace)
		{
			// Filled before activation so the panel never shows data from an earlier race.
			setRacers();
			
			racingContainer.SetActive(true);
		}
		else
		{
			loadingContainer.SetActive(true);
		}
	}

	public void hide()
	{
		racingContainer.SetActive(false);
		loadingContainer.SetActive(false);
	}

	void setRacers()
	{
		// The localization keys come from the lowercased race mode name; for example,
		// RaceMode.Nitro gives "race_opt_nitro" and "race_comment_nitro".
		GetChild.Text(title, "title").text = LocalizationManager.GetTranslation("race_opt_" + RacingController.instance.currentRace.raceMode.ToString().ToLower());
		GetChild.Text(title, "desc").text = LocalizationManager.GetTranslation("race_comment_" + RacingController.instance.currentRace.raceMode.ToString().ToLower());

		Image raceTypeIcon = GetChild.Image(title, "icon");
		RaceData d = RacingController.instance.currentRace;
		if (d.raceMode == RaceMode.Nitro)
		{
			raceTypeIcon.sprite = raceNitroSprite;
			
		}
		else if (d.raceMode == RaceMode.NoCrash)
		{
			raceTypeIcon.sprite = raceNoCrashSprite;
			
		}
		else if (d.raceMode == RaceMode.NoTraffic)
		{
			raceTypeIcon.sprite = raceNoTrafficSprite;
			
		}
		else if (d.raceMode == RaceMode.Timed)
		{
			raceTypeIcon.sprite = raceTimedSprite;
			
		}
		else if (d.raceMode == RaceMode.Elimination)
		{
			raceTypeIcon.sprite = raceEliminationSprite;
			
		}
		else
		{
			raceTypeIcon.sprite = raceNormalSprite;
		}
		// Called after the sprite is set, so the icon is sized to the sprite it now shows.
		raceTypeIcon.SetNativeSize();

		// Old rows are removed first, so opening the panel again does not duplicate racers.
		Utilities.ClearChilds(racersParent);
		
		RacerData playerData = RacingController.instance.GetPlayerData();

		// The player row always comes first and is tinted with the player colour.
		GameObject racerGo = Utilities.AddChild(racersParent, racerItemPrefab);
		GetChild.Image(racerGo).color = GameColors.racePlayerColor;
		GetChild.Image(racerGo, "photo").sprite = playerData.avatar.photo;
		GetChild.Text(racerGo, "name").text = playerData.avatar.name;
		GetChild.Text(racerGo, "carName").text = playerData.carName;
		GetChild.Text(racerGo, "prValue").text = playerData.carPR.ToString();

		for (int i = 0; i < RacingController.instance.currentRace.racers.Length; i++)
		{
			RacerData data = RacingController.instance.GetRacerDataFromName(RacingController.instance.currentRace.racers[i]);

			CarData carData = AllCarsController.GetCarWithModel(data.carModel);

			data.carName = carData.name;
			// The car name and PR are written onto the racer data itself. The PR is computed at
			// race difficulty times the racer's diffFactor; for example, 2 × 1.5 gives 3.
			data.carPR = AllCarsController.GetPRankForDifficulty(data.carModel, RacingController.instance.currentRace.difficulty * data.diffFactor); 

			GameObject racerGo2 = Utilities.AddChild(racersParent, racerItemPrefab);
			// Opponent rows alternate in alpha, 0.08 for even i and 0.16 for odd i, to make
			// stripes.
			GetChild.Image(racerGo2).color = new Color(1, 1, 1, (i % 2 == 0) ? 0.08f : 0.16f);
			GetChild.Image(racerGo2, "photo").sprite = data.avatar.photo;
			GetChild.Text(racerGo2, "name").text = data.avatar.name;
			GetChild.Text(racerGo2, "carName").text = data.carName;
			GetChild.Text(racerGo2, "prValue").text = data.carPR.ToString();
		}
	}
}

/// <summary>
/// Serializable set of UI references for one racer row: name, stars, level, photo, flag, car and
/// PR.
/// </summary>
[System.Serializable]
public class RacerLoadingUI
{
	public GameObject container;

	public Text name;

	public Image stars;
	public Text level;
	public Image photo;
	public Image flag;
	public Image car;

	public Text pr;
}

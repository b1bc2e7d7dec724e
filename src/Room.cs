/*
 * Fills one room card from a MultiPlayerGameType: name and color, level background, online count,
 * bet and doubled payout. The target is shown as a distance when one is set, and as points
 * otherwise. Whether the locked or the unlocked group shows depends on whether daytime weather is
 * unlocked for the room's level. InfoClickableClicked opens a popup that explains the win
 * condition, using the same distance-or-score choice.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class Room : MonoBehaviour
{
	public MultiPlayerGameType GameType;

	public RawImage BgImage;
	
	public Image OverlayImage;

	public Text NameLabel;

	public string Level;

	public Text OnlineCountText;

	public Text WinnerPaidText;

	public Text TargetText;

	public Text BetText;

	public Button InfoClickable;

	public Texture2D LevelDesertTexture;
	public Texture2D LevelVillageTexture;
	public Texture2D LevelCityTexture;
	public Texture2D LevelWinterTexture;

    public Text RoomLockedDescription;
    public GameObject LockedGroup;
    public GameObject UnlockedGroup;
	
	public void Setup(MultiPlayerGameType gameType)
	{
		GameType = gameType;
		NameLabel.text = GameType.Name;
		NameLabel.color = GameType.Color;

		// A level outside these four keeps the previous background texture.
		switch (gameType.Level) {
			case LevelType.Desert:
				BgImage.texture = LevelDesertTexture;
				break;
			case LevelType.Village:
				BgImage.texture = LevelVillageTexture;
				break;
			case LevelType.City:
				BgImage.texture = LevelCityTexture;
				break;
			case LevelType.Winter:
				BgImage.texture = LevelWinterTexture;
				break;
		}

		OverlayImage.color = GameType.Color;

		OnlineCountText.text = gameType.Online.ToString ("N0");
		// The winner receives twice the bet; for example, a bet of 500 shows 1,000. N0 adds
		// culture-specific group separators and no decimals.
		WinnerPaidText.text = (GameType.Bet * 2).ToString ("N0");
		BetText.text = GameType.Bet.ToString ("N0");
		// A positive distance takes precedence over the point target.
		if (GameType.TargetDistance > 0) {
			TargetText.text = GameType.TargetDistance + " KM";
		} else {
			TargetText.text = GameType.TargetPoint.ToString("N0");
		}
        LockedGroup.SetActive(!DataController.instance.isWeatherUnlockedForLevel(gameType.Level, WeatherType.Day));
        UnlockedGroup.SetActive(DataController.instance.isWeatherUnlockedForLevel(gameType.Level, WeatherType.Day));
        // The translation is a format string whose {0} receives the level enum's name.
        RoomLockedDescription.text = string.Format(LocalizationManager.GetTranslation("roomnotunlockedshort"), GameType.Level);
	}

	public void InfoClickableClicked() {
		string desc;
		if (GameType.TargetDistance > 0) {
			// Translations use %1 as a placeholder for the raw target number.
			desc = LocalizationManager.GetTranslation("firstwhoreachdistance").Replace("%1", GameType.TargetDistance.ToString());
		} else {
			desc = LocalizationManager.GetTranslation("firstwhoreachscore").Replace("%1", GameType.TargetPoint.ToString());
		}
		PopupController.display (LocalizationManager.GetTranslation("multiplayergametype"),
		                        desc);
		PopupController.addButton(LocalizationManager.GetTranslation("ok"), null, true);
	}
}

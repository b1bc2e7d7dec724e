/*
 * The UI palette. The card background arrays are indexed by (int)CarGroups, A to E.
 */
using UnityEngine;

public static class GameColors
{
	public static readonly Color transparent = new Color(1f, 1f, 1f, 0f);
	public static readonly Color activeColor = new Color(1f, 0.76f, 0.03f, 1f);
	public static readonly Color coinColor = new Color(1f, 0.84f, 0f, 1f);
	public static readonly Color vipBgColor = new Color(0.85f, 0.65f, 0.13f, 1f);
	public static readonly Color popupBgColor = new Color(0.16f, 0.18f, 0.22f, 1f);
	public static readonly Color popupButtonPrimary = new Color(1f, 0.76f, 0.03f, 1f);
	public static readonly Color popupButtonSecondary = new Color(0.55f, 0.57f, 0.6f, 1f);
	public static readonly Color racePlayerColor = new Color(1f, 0.76f, 0.03f, 1f);

	public static readonly Color racePointLocked = new Color(0.3f, 0.3f, 0.3f, 1f);
	public static readonly Color racePointActive = new Color(1f, 0.76f, 0.03f, 1f);
	public static readonly Color racePointDone = new Color(0.3f, 0.75f, 0.3f, 1f);
	public static readonly Color racePointLine = new Color(0.45f, 0.45f, 0.45f, 1f);
	public static readonly Color racePointIconLocked = new Color(0.55f, 0.55f, 0.55f, 1f);
	public static readonly Color racePointIconActive = new Color(0.1f, 0.1f, 0.1f, 1f);
	public static readonly Color racePointIconDone = Color.white;

	public static readonly Color starActive = new Color(1f, 0.84f, 0f, 1f);
	public static readonly Color starPassive = new Color(0.4f, 0.4f, 0.4f, 1f);
	public static readonly Color starInvisible = new Color(1f, 1f, 1f, 0f);

	public static readonly Color cardUncommonColor = new Color(0.3f, 0.75f, 0.3f, 1f);
	public static readonly Color cardExtremeColor = new Color(0.9f, 0.25f, 0.2f, 1f);

	public static readonly Color upgradeCardActiveColor = new Color(0.3f, 0.75f, 0.3f, 1f);
	public static readonly Color upgradeCardNoticeColor = new Color(1f, 0.76f, 0.03f, 1f);
	public static readonly Color upgradeCardPassiveColor = new Color(0.3f, 0.3f, 0.3f, 1f);
	public static readonly Color upgradeCardIconActiveColor = Color.white;
	public static readonly Color upgradeCardIconPassiveColor = new Color(0.55f, 0.55f, 0.55f, 1f);

	public static readonly Color[] drawCardBgColors =
	{
		new Color(0.55f, 0.57f, 0.6f, 1f),
		new Color(0.3f, 0.75f, 0.3f, 1f),
		new Color(0.2f, 0.5f, 0.9f, 1f),
		new Color(0.6f, 0.3f, 0.85f, 1f),
		new Color(0.95f, 0.55f, 0.1f, 1f)
	};
	public static readonly Color[] upgradeCardBgColors = drawCardBgColors;
	public static readonly Color[] customizationCardBgColors = drawCardBgColors;
}

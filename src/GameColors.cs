/*
 * The UI palette. The card background arrays are indexed by (int)CarGroups, A to E.
 */
using UnityEngine;

/// <summary>
/// Plain static fields, not readonly, so any code can reassign a color for the whole game. Color is
/// a struct, so fields with equal values, such as activeColor, popupButtonPrimary and
/// racePlayerColor, stay independent.
/// </summary>
public static class GameColors
{
	/// <summary>
	/// White with alpha 0, the same value as starInvisible.
	/// </summary>
	public static Color transparent = new Color(1f, 1f, 1f, 0f);
	public static Color activeColor = new Color(1f, 0.76f, 0.03f, 1f);
	public static Color coinColor = new Color(1f, 0.84f, 0f, 1f);
	public static Color vipBgColor = new Color(0.85f, 0.65f, 0.13f, 1f);
	public static Color popupBgColor = new Color(0.16f, 0.18f, 0.22f, 1f);
	public static Color popupButtonPrimary = new Color(1f, 0.76f, 0.03f, 1f);
	public static Color popupButtonSecondary = new Color(0.55f, 0.57f, 0.6f, 1f);
	public static Color racePlayerColor = new Color(1f, 0.76f, 0.03f, 1f);

	public static Color racePointLocked = new Color(0.3f, 0.3f, 0.3f, 1f);
	public static Color racePointActive = new Color(1f, 0.76f, 0.03f, 1f);
	public static Color racePointDone = new Color(0.3f, 0.75f, 0.3f, 1f);
	public static Color racePointLine = new Color(0.45f, 0.45f, 0.45f, 1f);
	public static Color racePointIconLocked = new Color(0.55f, 0.55f, 0.55f, 1f);
	public static Color racePointIconActive = new Color(0.1f, 0.1f, 0.1f, 1f);
	public static Color racePointIconDone = Color.white;

	public static Color starActive = new Color(1f, 0.84f, 0f, 1f);
	public static Color starPassive = new Color(0.4f, 0.4f, 0.4f, 1f);
	public static Color starInvisible = new Color(1f, 1f, 1f, 0f);

	public static Color cardUncommonColor = new Color(0.3f, 0.75f, 0.3f, 1f);
	public static Color cardExtremeColor = new Color(0.9f, 0.25f, 0.2f, 1f);

	public static Color upgradeCardActiveColor = new Color(0.3f, 0.75f, 0.3f, 1f);
	public static Color upgradeCardNoticeColor = new Color(1f, 0.76f, 0.03f, 1f);
	public static Color upgradeCardPassiveColor = new Color(0.3f, 0.3f, 0.3f, 1f);
	public static Color upgradeCardIconActiveColor = Color.white;
	public static Color upgradeCardIconPassiveColor = new Color(0.55f, 0.55f, 0.55f, 1f);

	/// <summary>
	/// Five entries, so a group value outside 0 to 4 throws IndexOutOfRangeException.
	/// </summary>
	public static Color[] drawCardBgColors =
	{
		new Color(0.55f, 0.57f, 0.6f, 1f),
		new Color(0.3f, 0.75f, 0.3f, 1f),
		new Color(0.2f, 0.5f, 0.9f, 1f),
		new Color(0.6f, 0.3f, 0.85f, 1f),
		new Color(0.95f, 0.55f, 0.1f, 1f)
	};
	/// <summary>
	/// Both names point at the drawCardBgColors array itself, not a copy. Writing an element
	/// through any of the three changes it for all, while assigning a new array to one field leaves
	/// the others alone.
	/// </summary>
	public static Color[] upgradeCardBgColors = drawCardBgColors;
	public static Color[] customizationCardBgColors = drawCardBgColors;
}

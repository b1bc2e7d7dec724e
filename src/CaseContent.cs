/// <summary>
/// Serializable description of what a case type holds: card count, price, and for draw, upgrade and
/// customization cards a percentage paired with the car groups each may come from.
/// </summary>
[System.Serializable]
public class CaseContent
{
	public CaseTypes type;
	public int cardCount;

	public int price;

    public int drawCardsPercent;
    public CarGroups[] drawCardsGroups;
	public int upgradeCardsPercent;
	public CarGroups[] upgradeCardsGroups;
	public int customizationCardsPercent;
	public CarGroups[] customizationCardsGroups;

	public CaseContent()
	{
	}
}

/// <summary>
/// Serializable data for one card: its type, stage and car group, plus a count that starts at 1 for
/// a new card.
/// </summary>
[System.Serializable]
public class Card
{
	public CardTypes type;
	public int stage;

	public CarGroups carGroup;

	public int count = 1;
	
	public Card() { }
}

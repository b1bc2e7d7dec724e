/// <summary>
/// Serializable record of one owned case: its type, how it was obtained and a load time; raceId
/// starts at -1.
/// </summary>
[System.Serializable]
public class Case
{
	public CaseTypes type;
	public CaseObtainingTypes optaining;
	public double loadTime;

	public int raceId = -1;

	public Case()
	{
	}	
}

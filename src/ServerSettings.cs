/*
 * Server settings: user ID, country and room types, with the list starting empty.
 */
using System.Collections.Generic;

[System.Serializable]
public class ServerSettings
{
	public int UserID;
	public string Country;
	public List<MultiPlayerGameType> GameTypes = new List<MultiPlayerGameType> ();
}

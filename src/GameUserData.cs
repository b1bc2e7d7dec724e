/*
 * Opponent profile inside GameData: ID, name, country, level, wins, picture URL and texture, and
 * car setup.
 */
using UnityEngine;

[System.Serializable]
public class GameUserData
{
	public int UserID;
	public string Name;
	public string Country;
	public int Level;
	public int Wins;
	public string PictureURL;
	public Texture2D PictureTexture;
	public MultiPlayerCarData CarData;
}

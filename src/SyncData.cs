/*
 * Shape of the server's sync reply: a settings block, an account id and a pass.
 */
using Newtonsoft.Json.Bson;

public class SyncData
{
	public SyncedData settings;
	public int userID;
	public float level;
	public string pass;
}

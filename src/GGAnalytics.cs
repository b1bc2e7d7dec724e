/*
 * The game's analytics wrapper. No analytics service is linked, so each event is written to the log.
 */
using UnityEngine;

public class GGAnalytics
{
	public static GGAnalytics instance = new GGAnalytics();

	public void LogEvent(string category, string action, string label, int value = 1)
	{
		Debug.Log("Analytics event " + category + ":" + action + ":" + label + " = " + value);
	}

	public void LogGameEvent(string category, string action, string label)
	{
		Debug.Log("Analytics game event " + category + ":" + action + ":" + label);
	}
}

/*
 * Collects achievement names in one static list shared across all instances, adding each name at
 * most once, so a later call can walk the whole queue together.
 */
using System.Collections.Generic;
using UnityEngine;

public class Achievements : MonoBehaviour 
{
	public static List<string> pendingAchievements;
	
	public static void prepareAchievementForUnlock(string achievement)
	{
		// The list is created on first use, so it stays null until something is queued.
		if(pendingAchievements == null)
		{
			pendingAchievements = new List<string>();
		}
		if(pendingAchievements.Contains(achievement))
		{
			//Achievement already prepared - no need to duplicate.
		}
		else
		{
			pendingAchievements.Add(achievement);
		}
	}
	
	public static void unlockPendingAchievements()
	{
		if(pendingAchievements == null || pendingAchievements.Count == 0)
		{
		}
		else
		{
			foreach(string a in pendingAchievements)
			{
			}
		}
	}
}

/*
 * Small shared helpers: Unix time and building or clearing lists of UI items under a parent.
 */
using UnityEngine;

public static class Utilities
{
	public static int currentTimeStamp
	{
		get { return (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
	}

	public static double currentTimeStampDouble
	{
		get { return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0; }
	}

	/// <summary>
	/// Clones prefab under parent, keeping the prefab's local position, rotation and scale.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		return Object.Instantiate(prefab, parent.transform);
	}

	public static void ClearChilds(GameObject parent)
	{
		foreach (Transform child in parent.transform)
		{
			Object.Destroy(child.gameObject);
		}
	}
}

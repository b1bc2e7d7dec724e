using UnityEngine;

/// <summary>
/// A catalogue item the garage lists and sells. index is its place in its AllCarsController list;
/// the rest is set while the garage shows it.
/// </summary>
[System.Serializable]
public class GarageItem
{
	[System.NonSerialized]
	public int index;
	[System.NonSerialized]
	public CustomizeType itemType;
	[System.NonSerialized]
	public int price;
	[System.NonSerialized]
	public GameObject relatedGameObject;
	[System.NonSerialized]
	public GameObject selected;
}

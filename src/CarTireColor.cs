/*
 * Tire colour with base and specular colours; index isn't serialized.
 */
using UnityEngine;

[System.Serializable]
public class CarTireColor
{
	[System.NonSerialized]
	public int index;
	public Color baseColor;
	public Color specColor;
	public float reflection;
	public float gloss;
}

/*
 * Body colour: paint and rim colours with reflection and gloss.
 */
using UnityEngine;

[System.Serializable]
public class CarBodyColor : GarageItem
{
	public ColorType colorType;
	public Color baseColor;
	public Color rimColor;
	public float reflection;
	public float gloss;
}

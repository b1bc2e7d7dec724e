using UnityEngine;

/// <summary>
/// A decal whose textures are Resources Decals/FOLDER/icon and Decals/FOLDER/decal; folder "0" is no decal.
/// </summary>
[System.Serializable]
public class CarDecal : GarageItem
{
	public string folder;
	public DecalType decalType;
	public Color color;
	public float tile = 1f;
}

/*
 * Serializable weather preset holding sky, reflection, lightmap, light probe, fog and ambient
 * settings.
 */
using UnityEngine;

[System.Serializable]
public class WeatherData {
	public string name;
	public WeatherType weatherType;
	public Transform skyLight;
	public Texture2D  skyboxTexture;
	public Cubemap ambientReflection;
	public Cubemap  trafficReflection;
	public Texture2D  lightmapTexture;
	public LightProbes lightprobes;
	public Color fogColor = Color.grey;
	public FogMode fogMode = FogMode.Linear;
	public float fogDensity = 0.015f;
	public Color ambientColor = Color.black;
	/// <summary>
	/// Excluded from serialization, so it is true again on every load.
	/// </summary>
	[System.NonSerialized]
    public bool isLightsOpen = true;
}

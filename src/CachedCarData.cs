/// <summary>
/// Copies a CarData's top speed, acceleration and nitro into the upgraded fields, along with its
/// plate, colours, decals and tire. This gives a separate set of values that can be read or changed
/// without touching CarData's own fields. The constructor reads only from orgData, so a null
/// orgData throws at the first field.
/// </summary>
public class CachedCarData
{
	public float upgradedTopSpeed;

	public float upgradedAcceleration;

	public float upgradedNitro;

	public string plate;

	public CarBodyColor currentBodyColor;

	public CarTireColor currentTireColor;

	public CarColor currentWindowColor;

	public CarColor currentCaliperColor;

	public CarColor currentNeonColor;

	public CarDecal currentBodyDecal;

	public CarDecal currentTireDecal;

	public CarDecal currentWindowDecal;

	public CarTire currentTire;

	public CachedCarData(CarData orgData)
	{
		upgradedTopSpeed = orgData.topSpeed;
		upgradedAcceleration = orgData.acceleration;
		upgradedNitro = orgData.nitro;
		plate = orgData.currentPlate;
		currentBodyColor = orgData.currentBodyColor;
		currentTireColor = orgData.currentTireColor;
		currentWindowColor = orgData.currentWindowColor;
		currentCaliperColor = orgData.currentCaliperColor;
		currentNeonColor = orgData.currentNeonColor;
		currentBodyDecal = orgData.currentBodyDecal;
		currentTireDecal = orgData.currentTireDecal;
		currentWindowDecal = orgData.currentWindowDecal;
		currentTire = orgData.currentTire;
	}
}

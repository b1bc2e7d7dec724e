/// <summary>
/// A tire whose icon and model are Resources Tires/FOLDER/icon and Tires/FOLDER/model.
/// </summary>
[System.Serializable]
public class CarTire : GarageItem
{
	public string folder;
}

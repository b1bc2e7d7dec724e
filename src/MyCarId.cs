/// <summary>
/// Serializable record that pairs a car's unique id with its model and name.
/// </summary>
[System.Serializable]
public class MyCarId
{
    public string uniqueId;
    public string model;
    public string name;
}

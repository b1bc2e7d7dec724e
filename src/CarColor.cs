/// <summary>
/// A window, caliper or neon colour. The garage prices it like a body colour, so it is one.
/// </summary>
[System.Serializable]
public class CarColor : CarBodyColor
{
}

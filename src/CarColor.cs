/// <summary>
/// A window, caliper or neon colour. The garage prices it like a body colour, so it is one.
/// </summary>
[System.Serializable]
public class CarColor : CarBodyColor
{
	// One colour serves the windows, calipers and neon, so each pick is a copy with its own itemType.
	public CarColor Copy() { return (CarColor)MemberwiseClone(); }
}

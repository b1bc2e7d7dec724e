using UnityEngine;

/// <summary>
/// The nitro flame of one exhaust pipe: on while nitro is active. Its look is not rebuilt.
/// </summary>
public class ExhaustController : MonoBehaviour
{
	public bool isOn;

	public void TurnOn()
	{
		isOn = true;
	}

	public void TurnOff()
	{
		isOn = false;
	}
}

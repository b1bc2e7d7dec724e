using UnityEngine;

/// <summary>
/// Holds the player's car of a scenario scene, where there is no GameController; traffic and the
/// camera follow this car then.
/// </summary>
public class ScenarioController : MonoBehaviour
{
	public static CarController carController;
}

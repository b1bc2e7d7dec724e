using UnityEngine;

/// <summary>
/// Holds the player's car of a scenario scene, where there is no GameController; traffic and the
/// camera follow this car then.
/// </summary>
public class ScenarioController : MonoBehaviour
{
	public static CarController carController;

	// The scene runs under GameStatus.SCENARIO with a new player's car (the catalogue's first), also the one that
	// the controls and the traffic read from GameController, and no race or racers.
	void Awake()
	{
		GameController.gameStatus = GameStatus.SCENARIO;
		GameController.race = null;
		GameController.racerControllers = new CarController[0];
		GameController.carController = carController = CarController.InstantiatePlayer(AllCarsController.instance.cars[0]);
		InputController.instance.carController = carController;
		carController.ResetCar();
	}
}

// The scenario scene that a reset of the game loads: the level, the traffic, ScenarioController with its car, the
// camera that follows it and the driving controls (the nitro button stays hidden under GameStatus.SCENARIO).
using UnityEngine;

public static partial class Scenes
{
	static partial void Scenario()
	{
		Road(false);
		RaceCamera();
		Transform canvas = Object("Canvas", null, true).transform;
		canvas.gameObject.AddComponent<Canvas>();
		Controls(canvas, false);
		Object("Scenario").AddComponent<ScenarioController>();
		Sound();
	}
}

// The multiplayer part of the race scenes: in a multiplayer race the traffic is MultiPlayerTrafficController,
// which lays a fixed set of traffic cars (its inspector list) out from the game's seed and speed.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	// Race builds this in place of the plain TrafficController when the game type is Multiplayer.
	static void MultiplayerTraffic()
	{
		Add<MultiPlayerTrafficController>("Traffic", null, traffic => traffic.aiControllers = Enumerable.Range(0, 12)
			.Select(i => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Traffic/" + new[] { "Sedan", "Van", "Truck" }[i % 3])).GetComponent<AIController>()).ToList());
	}
}

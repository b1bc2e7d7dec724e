// Stand-in for the MeltaRa trail plug-in: a Trail component that keeps whether it emits, and the trail point base class (draws nothing).
using UnityEngine;

namespace MeltaRa.Effects.Trails
{
	public class Trail : MonoBehaviour
	{
		public bool Emit;
	}

	public class PCTrailPoint
	{
		public Vector3 Position;
		public virtual void Update(float deltaTime) { }
	}
}

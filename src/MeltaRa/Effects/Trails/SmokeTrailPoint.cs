/*
 * A trail point that drifts by RandomVec per second after its base update.
 */
using UnityEngine;

namespace MeltaRa.Effects.Trails
{
	public class SmokeTrailPoint : PCTrailPoint 
	{
		public Vector3 RandomVec;
		
		public override void Update(float deltaTime)
		{
			base.Update(deltaTime);
			Position += RandomVec * deltaTime;
		}
	}

}

/*
 * Draws editor gizmo outlines from straight line segments: a circle as a closed polygon around an
 * axis, and an arrow as a shaft with two head strokes.
 */
using UnityEngine;

namespace MeltaRa.Utillities
{
	// Hacking further features into existing Unity scripts
	public static class GizmosExtra
	{
		public static void GizmosDrawCircle(Vector3 position, Vector3 up, float size, int divisions)
		{
			// The start point is world up scaled by size and turned by the rotation that takes world
			// forward onto up, so it lies size away from position, at right angles to the axis.
			var positionOnCircle = Quaternion.LookRotation(up) * (Vector3.up*size);

			for(int i = 0; i < divisions; i++)
			{
				// Each pass turns the point by 360/divisions degrees about up; for example,
				// divisions 4 gives 90-degree steps and a square, while zero or fewer draws
				// nothing.
				var nextPositionOnCircle = Quaternion.AngleAxis(360f/divisions, up)*positionOnCircle;
				Gizmos.DrawLine(position + positionOnCircle, position + nextPositionOnCircle);
				positionOnCircle = nextPositionOnCircle;
			}
		}

		public static void GizmosDrawArrow(Vector3 from, Vector3 to, float arrowSize)
		{
			Gizmos.DrawLine(from, to);
			var direction = (to - from);
			direction = direction.normalized * arrowSize;

			// The head strokes are the shaft direction at arrowSize length, turned 45 degrees
			// either way about world Z and drawn back from the tip.
			Gizmos.DrawLine(to, to-Quaternion.Euler(0, 0, 45) * direction);
			Gizmos.DrawLine(to, to-Quaternion.Euler(0, 0, -45) * direction);
		}
	}
}

/*
 * Holds a serializable float interval whose bounds are set directly through public fields, and
 * tests values against it.
 */
using UnityEngine;
using System;

namespace MeltaRa.Utillities
{
	/// <summary>
	/// Generic math class which holds a min and max value
	/// </summary>
	[Serializable]
	public class Range
	{
		public float Min;
		public float Max;

		/// <summary>
		/// This is used by the serialization. Do not use.
		/// </summary>
		public Range()
		{

		}

		/// <summary>
		/// Checks whether the value is within the range.
		/// </summary>
		public bool WithinRange(float value)
		{
			// Both ends count as inside; if Min exceeds Max, no value passes.
			return Min <= value && Max >= value;
		}
	}
}

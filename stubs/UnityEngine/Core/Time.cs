// Stand-in for UnityEngine's Time, advanced by the frame loop: scaled and unscaled time.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Equals unscaledTime, so it moves only when the loop advances a frame; in Unity it
		/// follows the real clock between frames too.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int captureFramerate { get; set; }

		internal static void Reset() { time = deltaTime = unscaledDeltaTime = unscaledTime = 0; frameCount = 0; timeScale = 1f; }

		internal static void Advance(float seconds)
		{
			unscaledDeltaTime = seconds;
			unscaledTime += seconds;
			deltaTime = seconds * timeScale;
			time += deltaTime;
			frameCount++;
		}
	}
}

// Stand-in for UnityEngine's Application, Screen, SystemInfo, QualitySettings and Input: values kept, and input
// that the host sets (keys pressed for a frame, axes, tilt) in place of a device.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform { Android, IPhonePlayer }
	public static class SleepTimeout { public const int NeverSleep = -1; }
	public enum KeyCode { C, R, Space, Escape, UpArrow, DownArrow, RightArrow, LeftShift, RightShift, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton8, JoystickButton9 }

	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always Android here, whatever the host runs on; Unity reports the platform actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; }
		/// <summary>
		/// Only logs the address here, while Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static int sleepTimeout { get; set; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// Built from the machine and user names here, not from Unity's per-device identifier.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return System.Environment.MachineName + "-" + System.Environment.UserName; } }
	}

	public static class QualitySettings
	{
		/// <summary>
		/// Empty here, while Unity switches to the given quality level.
		/// </summary>
		public static void SetQualityLevel(int index) { }
	}

	public struct Touch
	{
		public Vector2 position, deltaPosition;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static int keyFrame = -1;
		public static Vector3 acceleration { get; set; }

		// The host presses or releases a key; GetKeyDown/GetKeyUp see it during the next frame.
		public static void Key(KeyCode key, bool pressed)
		{
			Clear();
			(pressed ? down : up).Add(key);
			keyFrame = Time.frameCount + 1;
		}
		static void Clear() { if (Time.frameCount > keyFrame) { down.Clear(); up.Clear(); } }
		public static bool GetKeyDown(KeyCode key) { Clear(); return Time.frameCount == keyFrame && down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { Clear(); return Time.frameCount == keyFrame && up.Contains(key); }
		public static void SetAxis(string axis, float value) { axes[axis] = value; }
		public static float GetAxis(string axis) { return axes.TryGetValue(axis, out float v) ? v : 0f; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }
	}
}

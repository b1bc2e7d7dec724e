// Stand-in for UnityEngine's Debug: log lines go to the standard output.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string line) { Console.WriteLine(line); }

		public static void Log(object message) { Write(message?.ToString() ?? "Null"); }
		public static void LogError(object message) { Write("Error: " + message); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color)) { }
	}
}

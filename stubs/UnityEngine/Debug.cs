// Stand-in for UnityEngine's Debug (engine API), for running the game off-engine.
using System;

namespace UnityEngine
{
	public sealed class Debug
	{
		// Not the editor nor a development player.
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Write("", message, null); }
		public static void Log(object message, Object context) { Write("", message, context); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message, context); }
		public static void LogError(object message) { Write("Error: ", message, null); }
		public static void LogError(object message, Object context) { Write("Error: ", message, context); }

		static void Write(string level, object message, Object context)
		{
			Console.WriteLine(level + message + (context != null ? " (" + context.name + ")" : ""));
		}
	}
}

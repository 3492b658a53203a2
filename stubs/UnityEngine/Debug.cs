// Stand-in for the Unity engine (UnityEngine): Debug. Messages go to standard output with a
// "[Log] ", "[Warning] " or "[Error] " prefix; exceptions as "Exception: ...".
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write("[Log] ", message); }
		public static void LogWarning(object message) { Write("[Warning] ", message); }
		public static void LogWarning(object message, Object context) { Write("[Warning] ", message); }
		public static void LogError(object message) { Write("[Error] ", message); }
		public static void LogError(object message, Object context) { Write("[Error] ", message); }

		public static void LogException(Exception exception)
		{
			Console.WriteLine("Exception: " + exception.GetType().Name + ": " + exception.Message + Environment.NewLine + exception.StackTrace);
		}

		/// <summary>Lines are drawn only in the editor's scene view; there is none.</summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

		static void Write(string prefix, object message)
		{
			Console.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}

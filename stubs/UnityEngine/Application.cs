// Stand-in for the Unity engine (UnityEngine): Application, Security and SystemInfo, answering as a
// development standalone player (edit mode: isPlaying false, isEditor true). There are no scenes:
// LoadLevel* logs the name and, at the end of the frame, unloads as Unity does (every object not
// kept by DontDestroyOnLoad is destroyed, unless additive) and completes.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Application
	{
		internal static string loadedLevel = "";

		public static bool isPlaying { get { return EngineHost.IsPlaying; } }
		public static bool isEditor { get { return !EngineHost.IsPlaying; } }
		public static bool isWebPlayer { get { return false; } }

		public static RuntimePlatform platform
		{
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer; }
		}

		// Web player page values: a standalone player has no page.
		public static string absoluteURL { get { return ""; } }
		public static string srcValue { get { return ""; } }
		public static bool webSecurityEnabled { get { return false; } }
		public static bool genuine { get { return true; } }
		public static bool genuineCheckAvailable { get { return false; } }

		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		// Every level of a standalone player is on disk, so nothing is left to stream.
		public static bool CanStreamedLevelBeLoaded(string levelName) { return true; }
		public static float GetStreamProgressForLevel(string levelName) { return 1f; }

		public static bool isLoadingLevel { get { return EngineHost.pendingLevel != null; } }
		public static string loadedLevelName { get { return loadedLevel; } }

		public static void LoadLevel(string name) { EngineHost.LoadLevel(name, false); }
		public static void LoadLevelAdditive(string name) { EngineHost.LoadLevel(name, true); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.LoadLevel(levelName, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return EngineHost.LoadLevel(levelName, true); }

		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		/// <summary>A call into the hosting web page; there is none, so the call is logged.</summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
		}
	}

	public enum RuntimePlatform { WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

	public enum ThreadPriority { Low = 0, BelowNormal = 1, High = 4 }

	public static class Security
	{
		/// <summary>The socket-policy sandbox applies only to the web player; a standalone player
		/// needs no policy, so the fetch succeeds.</summary>
		public static bool PrefetchSocketPolicy(string ip, int atPort) { return true; }
	}

	public static class SystemInfo
	{
		public static string operatingSystem
		{
			get { return OperatingSystem.IsWindows() ? "Windows " + Environment.OSVersion.Version : RuntimeInformation.OSDescription; }
		}
	}
}

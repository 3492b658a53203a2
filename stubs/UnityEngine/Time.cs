// Stand-in for the Unity engine (UnityEngine): Time. The player loop (EngineHost) advances it by a
// fixed step per frame, so time is deterministic; timeScale scales time and deltaTime.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return (float)EngineHost.time; } }
		public static float deltaTime { get { return EngineHost.deltaTime; } }
		public static float timeScale { get; set; } = 1f;
		public static float realtimeSinceStartup { get { return (float)EngineHost.realtime; } }
		public static float timeSinceLevelLoad { get { return (float)(EngineHost.time - EngineHost.levelLoadTime); } }

		/// <summary>Whether this frame lies in start..end (with float slack), counting the frame in which
		/// start falls even when end comes before the next frame (sounds and movies playing).</summary>
		internal static bool Within(float start, float end)
		{
			float t = time;
			return t >= start - 1E-04f && (t <= end + 1E-04f || t - deltaTime < start - 1E-04f);
		}
	}
}

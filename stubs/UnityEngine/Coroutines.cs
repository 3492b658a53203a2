// Stand-in for the Unity engine (UnityEngine): the yield instructions a coroutine can wait on. The
// player loop (EngineHost) reads them to decide when a coroutine resumes.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal object wait;
		internal int waitFrame;
		internal double resumeAt;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A background operation (level load, unload); done once the loop has carried it out.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
	}
}

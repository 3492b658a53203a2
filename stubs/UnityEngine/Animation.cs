// Stand-in for the Unity engine (UnityEngine): Animation and AnimationState. The game gives an
// Animation no clips (they come with its models, which are not in the tree), so every clip it asks
// for is missing, as in Unity for an object without that clip: the state is null, Play gives false
// and nothing is playing. An AnimationState keeps what is set on it.
namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

	public class AnimationClip : Object { }

	public class AnimationState
	{
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public bool enabled { get; set; }
		public float time { get; set; }
	}

	public class Animation : Behaviour
	{
		public AnimationCullingType cullingType { get; set; } = AnimationCullingType.BasedOnRenderers;

		/// <summary>The state of the named clip: null, there being no clips.</summary>
		public AnimationState this[string name] { get { return null; } }
		public bool isPlaying { get { return false; } }
		public bool IsPlaying(string name) { return false; }
		public bool Play(string animation) { return false; }
		public AnimationState PlayQueued(string animation) { return null; }
		public void CrossFade(string animation) { }
		public void CrossFade(string animation, float fadeLength) { }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return null; }
		public void Rewind(string name) { }
	}
}

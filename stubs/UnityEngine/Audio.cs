// Stand-in for the Unity engine (UnityEngine): audio holders. No sound is made; a source "plays" its
// clip for the clip's length (looping until stopped) so that code waiting on isPlaying goes on.
namespace UnityEngine
{
	public enum AudioRolloffMode { Linear = 1 }

	public class AudioClip : Object
	{
		public float length { get; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		float start = -1f;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public int timeSamples { get; set; }

		/// <summary>True from Play (or the end of PlayDelayed's delay) until the clip's length has passed or Stop.</summary>
		public bool isPlaying
		{
			get
			{
				if (start < 0f || clip == null)
					return false;
				return Time.Within(start, loop ? float.PositiveInfinity : start + clip.length / System.Math.Max(System.Math.Abs(pitch), 1E-06f));
			}
		}

		public void Play() { start = Time.time; }
		public void PlayDelayed(float delay) { start = Time.time + delay; }
		/// <summary>A one-shot plays beside the source's own clip and does not change isPlaying here.</summary>
		public void PlayOneShot(AudioClip clip) { }
		public void Pause() { start = -1f; }
		public void Stop() { start = -1f; timeSamples = 0; }
	}
}

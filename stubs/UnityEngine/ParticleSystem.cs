// Stand-in for the Unity engine (UnityEngine): ParticleSystem, an inert holder that is playing from Play until Stop.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		bool playing;

		public float startLifetime { get; set; } = 5f;
		public bool isPlaying { get { return playing; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { Set(withChildren, true); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { Set(withChildren, false); }

		void Set(bool withChildren, bool play)
		{
			if (!withChildren)
				playing = play;
			else
				foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
					ps.playing = play;
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): Animation with its clips and states. Nothing moves;
// a played state counts as playing until its clip's length has passed (looping ones until stopped),
// and at least in the frame it starts, so code waiting on IsPlaying goes on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }

	public class AnimationClip : Object
	{
		public float length { get; internal set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal float start = -1f;

		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float length { get { return clip.length; } }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public bool enabled { get { return playing; } set { if (!value) start = -1f; else if (!playing) start = Time.time; } }

		/// <summary>Seconds into the clip (speed applied); setting it moves the start.</summary>
		public float time
		{
			get { return start < 0f ? 0f : Math.Max(0f, Time.time - start) * speed; }
			set { start = Time.time - (speed != 0f ? value / speed : 0f); }
		}

		internal float end { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever ? float.PositiveInfinity : start + length / Math.Max(Math.Abs(speed), 1E-06f); } }
		internal bool playing { get { return start >= 0f && Within(start, end); } }

		/// <summary>Whether the frame lies in start..end (with float slack), counting the frame in which
		/// start falls even when end comes before the next frame.</summary>
		internal static bool Within(float start, float end)
		{
			float t = Time.time;
			return t >= start - 1E-04f && (t <= end + 1E-04f || t - Time.deltaTime < start - 1E-04f);
		}
	}

	public class Animation : Behaviour
	{
		// clips are replaced, never changed in place, so a clone may share the array
		AnimationClip[] clips = new AnimationClip[0];
		string[] clipNames = new string[0];
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationCullingType cullingType { get; set; } = AnimationCullingType.BasedOnRenderers;

		public void AddClip(AnimationClip clip, string newName)
		{
			int n = clips.Length;
			Array.Resize(ref clips, n + 1);
			Array.Resize(ref clipNames, n + 1);
			clips[n] = clip;
			clipNames[n] = newName;
			states.Remove(newName);
		}

		/// <summary>The state of the named clip, or null when there is no such clip.</summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (states.TryGetValue(name, out s))
					return s;
				int i = Array.LastIndexOf(clipNames, name);
				if (i < 0 || clips[i] == null)
					return null;
				return states[name] = new AnimationState { clip = clips[i], name = name, wrapMode = clips[i].wrapMode };
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states.Values)
					if (s.playing)
						return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		/// <summary>Starts the clip from the beginning and stops the others.</summary>
		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
				return false;
			Stop();
			s.start = Time.time;
			return true;
		}

		/// <summary>Starts the clip once everything playing now has finished (never, behind a loop).</summary>
		public AnimationState PlayQueued(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
				return null;
			float at = Time.time;
			foreach (AnimationState o in states.Values)
				if (o != s && o.start >= 0f && o.end >= at)
					at = o.end;
			s.start = at;
			return s;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null && s.start >= 0f)
				s.start = Time.time;
		}

		public void Stop()
		{
			foreach (AnimationState s in states.Values)
				s.start = -1f;
		}
	}
}

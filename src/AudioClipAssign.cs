using UnityEngine;

/// <summary>
/// Loads clip into the AudioSource on this object, which must already be there, and can start it in
/// Start.
/// </summary>
public class AudioClipAssign : MonoBehaviour
{
	public AudioClip clip;
	AudioSource	ac;
	public bool	isLooping = true;
	public bool	playOnAwake = true;

	void Awake()
	{
		ac = GetComponent<AudioSource>();
		ac.clip = clip;
		ac.loop = isLooping;
	}

	// Use this for initialization
	void Start()
	{
		if (playOnAwake)
		{
			ac.Play();
		}
	}
	
	void PlaySound()
	{
		ac.Play();
	}

	void	StopSound()
	{
		ac.Stop();
	}
}

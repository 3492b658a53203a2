/*
 * Copies the inspector-set clip and looping flag onto the sibling AudioSource in Awake, then plays
 * it in Start if playOnAwake is set.
 */
using UnityEngine;

public class AudioClipAssign : MonoBehaviour
{
	public AudioClip clip;
	AudioSource	audioSource;
	public bool	isLooping = true;
	public bool	playOnAwake = true;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		audioSource.clip = clip;
		audioSource.loop = isLooping;
	}

	// Use this for initialization
	void Start()
	{
		if (playOnAwake)
		{
			audioSource.Play();
		}
	}
	
	void PlaySound()
	{
		audioSource.Play();
	}

	void	StopSound()
	{
		audioSource.Stop();
	}
}

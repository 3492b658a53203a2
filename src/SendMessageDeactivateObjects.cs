/*
 * Deactivates the listed objects when Deactivate is called, and plays the sound effect through an
 * audio source added on Start if a clip is assigned.
 */
using UnityEngine;

public class SendMessageDeactivateObjects : MonoBehaviour {

	public GameObject[] objectsToDeactivate;
	public AudioClip soundEffect;
	private AudioSource audioSource;
	
	void Start(){
		if( soundEffect != null ){
			audioSource = gameObject.AddComponent<AudioSource>();
			AudioDefaults.SetAudioSourceDefault(audio, AudioDefaults.SoundEffectDefault.Unit);
		}
	}
	
	void Deactivate(){
		foreach( GameObject go in objectsToDeactivate  ){
			go.SetActive(false);
		}
		
		if( soundEffect != null ){
			audioSource.clip = soundEffect;
			audioSource.Play();
		}
	}
	
}

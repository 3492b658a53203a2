/*
 * Adds an AudioSource with unit sound defaults in Start, and on each interact message plays
 * soundEffect after soundDelay seconds.
 */
using UnityEngine;

public sealed class OnInteractPlaySound : MonoBehaviour {
  public AudioClip soundEffect = null;
  public float soundDelay = 0f;
  AudioSource audioSource = null;

  void Start() {
    audioSource = gameObject.AddComponent<AudioSource>();
    AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Unit);
  }

  public void OnInteract() {
    audioSource.clip = soundEffect;
    audioSource.PlayDelayed(soundDelay);
  }
}

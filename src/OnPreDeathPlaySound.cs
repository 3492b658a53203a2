/*
 * Adds an AudioSource with unit sound defaults in Start, and on each pre-death message plays
 * soundEffect after soundDelay seconds.
 */
using UnityEngine;

public sealed class OnPreDeathPlaySound : MonoBehaviour {
  public AudioClip soundEffect = null;
  public float soundDelay = 0f;
  AudioSource audioSource = null;

  void Start() {
    audioSource = gameObject.AddComponent<AudioSource>();
    AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Unit);
  }

  public void OnPreDeath() {
    audioSource.clip = soundEffect;
    audioSource.PlayDelayed(soundDelay);
  }
}

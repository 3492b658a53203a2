/*
 * On spawn, makes the object visible and queues animationName after the current animation. When a
 * sound is set, it plays the sound from a separate temporary object at this position, which is
 * destroyed after the clip's length.
 */
using UnityEngine;

public sealed class OnSpawnPlayAnimation : MonoBehaviour {
  public string animationName = null;
  public AudioClip soundEffect = null;
  public float soundEffectDelay = 0.0f;

  void OnSpawn() {
    this.SetVisible(true);
    animation.PlayQueued(animationName);

    if (soundEffect != null) {
      GameObject speaker = new GameObject(name + " (Sound Effect)");
      speaker.transform.position = transform.position;
      AudioSource audioSource = speaker.AddComponent<AudioSource>();
      AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Game);
      audioSource.clip = soundEffect;
      audioSource.PlayDelayed(soundEffectDelay);

      Destroy(speaker, soundEffect.length);
    }
  }
}

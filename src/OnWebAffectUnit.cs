/*
 * Shows a unit's web state with a snare object. OnWeb spawns the snare or replays its birth,
 * OnUnwebMinor damages it by one stage, and OnUnweb plays the remaining damage stages and destroys
 * it; death also triggers OnUnweb. fullySnared is true only while the snare is at its undamaged
 * stage. A repeated web while fully snared therefore does nothing, and a full unweb plays Damage1
 * only when it is still needed.
 */
using System.Collections;
using UnityEngine;

public sealed class OnWebAffectUnit : MonoBehaviour {
  public GameObject snarePrefab = null;
  public GameObject unwebEffectPrefab = null;
  public Transform unwebEffectAnchor = null;
  public AudioClip getWebbed = null;
  public AudioClip getUnwebbed = null;

  private GameObject snare;
  private bool fullySnared;
  private AudioSource audioSource = null;

  void Awake() {
    audioSource = gameObject.AddComponent<AudioSource>();
    AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Game);
  }

  IEnumerator OnWeb() {
    if (fullySnared == true) { yield break; }
    fullySnared = true;
    audioSource.clip = getWebbed;
    audioSource.Play();

    // A snare left damaged by a minor unweb is reused and replays Birth, not respawned.
    if (snare != null) {
      snare.animation.Play("Birth");
    }
    else {
      snare = (GameObject)Object.Instantiate(snarePrefab, transform.position, transform.rotation);
    }
    snare.animation.PlayQueued("Idle");
    // The coroutine ends once Idle starts, so a caller waiting on it waits out the birth.
    while (!snare.animation.IsPlaying("Idle")) {
      yield return null;
    }
  }

    IEnumerator OnUnwebMinor() {
        if (snare != null) {
            audioSource.clip = getUnwebbed;
            audioSource.Play();

            fullySnared = false;        
            snare.animation.Play("Damage1");
            snare.animation.PlayQueued("IdleDamage1");
            snare.SendMessage("PlayUnwebEffect");
            while (!snare.animation.IsPlaying("IdleDamage1")) {
                yield return null;
            }
        }
    }

  IEnumerator OnUnweb() {
    if (snare != null) {
      audioSource.clip = getUnwebbed;
      audioSource.Play();

      if (fullySnared) {
        fullySnared = false;        
        snare.animation.Play("Damage1");
        snare.animation.PlayQueued("Damage2");
      }
      else {
        snare.animation.Play("Damage2");      
      }
      snare.SendMessage("PlayUnwebEffect");

      // The snare is destroyed only after all of its damage animations have finished.
      while (snare.animation.isPlaying) {
        yield return null;
      }

      Destroy(snare); snare = null;
    }
  }

  void OnDeath() {
    StartCoroutine(OnUnweb());
  }
}

/*
 * On heal, plays soundEffect after soundDelay on an AudioSource that Start adds with UI defaults.
 * It also spawns effectPrefab at effectAnchor, or at this object when no anchor is set, plus
 * effectOffset.
 */
using UnityEngine;

public sealed class OnHealPlayEffect : MonoBehaviour {
  public AudioClip soundEffect = null;
  public float soundDelay = 0f;
  public GameObject effectPrefab = null;
  public Transform effectAnchor = null;
  public Vector3 effectOffset = Vector3.zero;
  AudioSource audioSource = null;

  void Start() {
    audioSource = gameObject.AddComponent<AudioSource>();
    AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.UI);
  }

  public void OnHeal() {
    audioSource.clip = soundEffect;
    audioSource.PlayDelayed(soundDelay);

    GameObject effect = (GameObject)Object.Instantiate(effectPrefab);
    Vector3 position = (effectAnchor) ? effectAnchor.position : transform.position;
    position += effectOffset;
    // The effect is lifted a further 0.1 units above the computed point.
    position.y += 0.1f;
    effect.transform.position = position;
  }
}

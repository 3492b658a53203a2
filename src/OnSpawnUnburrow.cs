/*
 * On spawn, raises the object from depth units below its position, tilted back by xRotation
 * degrees, into its original pose over duration seconds after delay, jittering sideways on the
 * way. It can also spawn an effect on the hex surface below and play a sound at a randomised
 * pitch. Afterwards it stops and removes the effect, and waits for the sound to finish before
 * removing the added AudioSource.
 */
using System.Collections;
using UnityEngine;

public sealed class OnSpawnUnburrow : MonoBehaviour {
  public ParticleSystem effectPrefab = null;
  public AudioClip soundEffect = null;
  public float depth = 5;
  public float duration = 2;
  public float delay = 0.5f;

  public float xRotation = 45;
  public float xWiggle = 0.1f;
  public int wiggleWeight = 5;
  public float randomPitch = 0.1f;

  private IEnumerator OnSpawn(bool showEffect) {
    this.SetVisible(true);

    Vector3 fromPos = transform.position;
    Vector3 toPos = transform.position;
    fromPos.y -= depth;

    Quaternion fromRot = transform.rotation;
    Quaternion toRot = transform.rotation;
    Vector3 eulers = fromRot.eulerAngles;
    eulers.x -= xRotation;
    fromRot = Quaternion.Euler(eulers);

    transform.position = fromPos;
    transform.rotation = fromRot;

    int wiggleCount = 0;
    ParticleSystem effect = null;
    if (showEffect && effectPrefab != null) {
			// The ray only hits the Hex and HexStatic layers.
			int hexLayerMask = 1 << LayerMask.NameToLayer("Hex");
			hexLayerMask |= 1 << LayerMask.NameToLayer("HexStatic");

      Vector3 origin = transform.position;
      // The object has already been lowered, so with a depth of 5 the ray starts at the final
      // resting height.
      origin.y += 5;
      
      RaycastHit hitRay;
      if (Physics.Raycast(origin, Vector3.down, out hitRay, Mathf.Infinity, hexLayerMask)) {
        Vector3 pos = hitRay.point;
        pos.y += 0.1f;
        effect = (ParticleSystem) Object.Instantiate(effectPrefab, pos, toRot);
      }
    }

    AudioSource audioSource = null;
    if (soundEffect != null) {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.clip = soundEffect;
        AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.Unit);
        // With a randomPitch of 0.1, the pitch lies between 0.9 and 1.1.
        audioSource.pitch = Random.Range(1.0f - randomPitch, 1.0f + randomPitch);
        audioSource.Play();
    }

    yield return new WaitForSeconds(delay);

    float startTime = Time.time;
    while (true) {
      // progress runs from 0 to 1 over duration seconds; Lerp clamps, so values past 1 hold the end
      // pose.
      float progress = (Time.time - startTime) / duration;
      Vector3 nextPos = Vector3.Lerp(fromPos, toPos, progress);
      // The sideways jitter stays within ±xWiggle and stops once progress reaches 1, so the final
      // pose has none.
      if ((wiggleCount % wiggleWeight) == 0 && progress < 1.0f) {
        nextPos.x += Random.Range(-xWiggle, xWiggle);
      }      
      transform.position = nextPos;
      transform.rotation = Quaternion.Lerp(fromRot, toRot, progress);

      if (progress >= 1.0f) { break; }
      yield return null;
    }
    // Setting the end pose directly clears any jitter left from the last frame.
    transform.position = toPos;
    transform.rotation = toRot;

    if (effect != null) {
      // The effect stops emitting, including its children, and is removed 2 seconds later so
      // particles already out can finish.
      effect.Stop(true);
      Destroy(effect.gameObject, 2f);
    }

    if (audioSource != null) {
        while (audioSource.isPlaying) {
            yield return null;
        }
        Destroy(audioSource);
    }
  }
}

/*
 * Throws a grenade along a quadratic Bézier arc from the point where it leaves the hand to a
 * random anchor on the target, tumbling toward a random rotation, and explodes once the curve
 * parameter passes 1. The explosion sound plays on a separate object so it can outlive the
 * grenade, and the grenade object itself is destroyed directly.
 */
using UnityEngine;
using System.Collections;

public sealed class GrenadeMotor : Motor
{
    public float speedModifier;

    // explosion
    public AudioClip explosionSoundEffect;
    public float explosionSoundDelay;

    public float holdInHandDelay;
    
    public override IEnumerator Run()
    {
        yield return new WaitForSeconds(holdInHandDelay);

        // Detaching from the muzzle that BlasterAttack parented it to lets the arc run in world
        // space.
        transform.parent = null;

        Vector3 anchorPoint1 = transform.position;

        Vector3 anchorPoint2 = target.anchorRandom.position;

        float dist = (anchorPoint2 - anchorPoint1).magnitude;

        Vector3 controlPoint = Vector3.Lerp(anchorPoint1, anchorPoint2, 0.5f);
        // Raising the midpoint by the full distance gives a high lob; a target 6 units away puts
        // the control point 6 units up.
        controlPoint.y += dist;

        // Scales the rate by distance so longer throws take longer: 6 units with speedModifier 3
        // gives 0.5 per second, about two seconds of flight.
        float speed = 1.0f / dist * speedModifier;

        float timeCurve = 0f;

        Quaternion fromRot = transform.rotation;
        Quaternion toRot = Random.rotation;

        while (!Finished)
        {
            yield return null;

            if (timeCurve > 1.0f)
            {
                ExplodeAndFinish();
                break;
            }

            timeCurve += speed * Time.deltaTime;

            Vector3 point = (Mathf.Pow(1-timeCurve, 2.0f)) * anchorPoint1 + 2.0f * (1.0f-timeCurve)*timeCurve * controlPoint + Mathf.Pow(timeCurve, 2.0f) * anchorPoint2;

            transform.position = point;
            transform.rotation = Quaternion.Lerp(fromRot, toRot, timeCurve);
        }
    }

    private void ExplodeAndFinish()
    {
        if (explosionSoundEffect != null)
        {
            // seperate the explosion sound effect
            GameObject soundEffectObject = new GameObject(name + " (Sound Effect)");
            soundEffectObject.transform.position = transform.position;

            AudioSource audioSource = soundEffectObject.AddComponent<AudioSource>();
            AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.GameExplosion);
            audioSource.clip = explosionSoundEffect;
            audioSource.PlayDelayed(explosionSoundDelay);
            Destroy(soundEffectObject, explosionSoundEffect.length + explosionSoundDelay);
        }

        Destroy(gameObject);
    }
}

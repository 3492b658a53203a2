/*
 * Flies a rocket along a cubic Bézier curve from its spawn point to a random anchor on the target,
 * swinging out to one side and back, and speeding up each frame. When the curve parameter passes 1
 * it detaches and stops the smoke trail, spawns the explosion and a separate sound object, then
 * calls Finish to report the hit.
 */
using UnityEngine;
using System.Collections;

public sealed class RocketMotor : Motor
{
    public GameObject explosionEffect;
    public GameObject smokeTrailEffect;
    public AudioClip explosionSoundEffect;
    
    public override IEnumerator Run()
    {
        Vector3 anchorPoint1 = transform.position;
        Vector3 anchorPoint2 = target.anchorRandom.position;

        Vector3 rightVector = transform.right;
        float dist = Vector3.Distance(anchorPoint1, anchorPoint2);
        // The side is chosen at random, and the two control points use opposite signs, which gives
        // an S-shaped sideways swing.
        float sideSign = (Random.value > 0.5f) ? -1f : 1f;

        Vector3 startOffset = rightVector * Random.Range(5f,15f) * sideSign;
        Vector3 targetOffset = rightVector * Random.Range(5f, 15f) * -sideSign;

        // Both control points sit above the start by half the distance clamped to 3 to 8 units,
        // plus jitter, and a full distance ahead along the launch direction; a target 10 units
        // away gives 5 units up.
        Vector3 controlPoint1 = anchorPoint1 + Vector3.up * Mathf.Clamp(dist*0.5f, 3.0f, 8f) + Vector3.up * Random.Range(-2f, 2f) + transform.forward * dist + startOffset;
        Vector3 controlPoint2 = anchorPoint1 + Vector3.up * Mathf.Clamp(dist*0.5f, 3.0f, 8f) + Vector3.up * Random.Range(-2f, 2f) + transform.forward * dist + targetOffset;

        // Starts at 7 to 10 units of path per second over the straight distance; at 10 units that
        // covers 0.7 to 1.0 of the curve per second before acceleration.
        float speed = (1.0f / dist) * Random.Range(7.0f, 10.0f);
        float acceleration = Random.Range(0.01f, 0.02f);
        float timeCurve = 0f;

        while (!Finished)
        {
            yield return null;

            if (timeCurve > 1.0f)
            {
                ExplodeAndFinish();
                break;
            }

            timeCurve += speed * Time.deltaTime;
            // Acceleration is added per frame rather than per second, so the gain depends on frame
            // rate.
            speed += acceleration;

            // Clamped because timeCurve can overshoot 1 on the last step; the explosion happens on
            // the next frame.
            Vector3 point = CalculatePoint(Mathf.Clamp(timeCurve, 0f, 1f), anchorPoint1, controlPoint1, controlPoint2, anchorPoint2);

            transform.LookAt(point);
            transform.position = point ;
        }
    }

    private Vector3 CalculatePoint(float timeCurve, Vector3 anchor1, Vector3 control1, Vector3 control2, Vector3 anchor2)
    {
        float oneMinusT = 1 - timeCurve;
        float tSquared = timeCurve * timeCurve;
        float oneMinusTSquared = oneMinusT * oneMinusT;
        float oneMinusTCubed = oneMinusTSquared * oneMinusT;
        float tCubed = tSquared * timeCurve;

        Vector3 point = oneMinusTCubed * anchor1;
        point += 3 * oneMinusTSquared * timeCurve * control1;
        point += 3 * oneMinusT * tSquared * control2;
        point += tCubed * anchor2;

        return point;
    }
    
    private void ExplodeAndFinish()
    {
        // seperate the rocket smoke
        smokeTrailEffect.transform.parent = null;
        smokeTrailEffect.GetComponent<ParticleSystem>().Stop();
        Destroy(smokeTrailEffect, 5.0f); 

        if (explosionEffect != null)
        {
            Instantiate(explosionEffect, transform.position, transform.rotation);
        }

        if (explosionSoundEffect != null)
        {
            // seperate the explosion sound effect
            GameObject soundEffectObject = new GameObject(name + " (Sound Effect)");
            soundEffectObject.transform.position = transform.position;

            AudioSource audioSource = soundEffectObject.AddComponent<AudioSource>();
            AudioDefaults.SetAudioSourceDefault(audioSource, AudioDefaults.SoundEffectDefault.GameExplosion);
            audioSource.clip = explosionSoundEffect;
            audioSource.Play();
            Destroy(soundEffectObject, explosionSoundEffect.length);
        }

        Finish();
    }
}

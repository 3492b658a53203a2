/*
 * Fires numberOfBullets bullets in volleys of concurrentShots, waiting delayBetweenBullets after
 * each full volley and cycling through muzzle anchors, muzzle flashes and targets in turn. Each
 * bullet's motor runs on its own, but Run waits for the last bullet's motor, so the attack ends
 * when the final shot lands. Awake puts in the unit's transform when no anchors are set and an
 * empty list when no flashes are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class RepeaterAttack : Attack
{
    public float initialBulletDelay;
    public float delayBetweenBullets;
    public int numberOfBullets;
    public int concurrentShots;

    public List<Transform> muzzleAnchors;
    public List<ParticleSystem> muzzleFlashes;

    protected override void Awake()
    {
        base.Awake();

        if (muzzleAnchors == null || muzzleAnchors.Count == 0)
        {
            Debug.LogWarning("Attacking unit does not have any muzzle anchors attacked, using unit's transform");
            muzzleAnchors = new List<Transform> { transform };
        }

        if (muzzleFlashes == null || muzzleFlashes.Count == 0)
        {
            muzzleFlashes = new List<ParticleSystem>(0);
            Debug.LogWarning("Muzzle Flash effects are not set");
        }
    }

    public override IEnumerator Run()
    {
        audioSource.clip = soundEffect;
        audioSource.PlayDelayed(soundDelay);

        yield return new WaitForSeconds(initialBulletDelay);

        // Counts down once per bullet; with concurrentShots 3 and 7 bullets this fires 3, waits,
        // fires 3, waits, then fires the last one.
        int shotsLeftInVolley = concurrentShots;
        int targetIndex = -1;

        for (int i = 1; i <= numberOfBullets; ++i)
        {
            GameObject bulletObject = (GameObject)Instantiate(bulletPrefab);
            Transform muzzleAnchor = muzzleAnchors[(i-1) % muzzleAnchors.Count];
            
            bulletObject.transform.position = muzzleAnchor.position + bulletOffset;

            Quaternion rot = bulletObject.transform.rotation;
            rot.SetLookRotation(muzzleAnchor.forward);
            bulletObject.transform.rotation = rot;

            Motor motor = bulletObject.GetComponent<Motor>();

            // Round-robin over targets: starting from -1, three targets are hit in the order 0, 1,
            // 2, 0 and so on.
            targetIndex = ++targetIndex % targets.Count;
            motor.target = targets[targetIndex];

            if (muzzleFlashes.Count > 0)
            {
                ParticleSystem muzzleFlash = muzzleFlashes[(i-1) % muzzleFlashes.Count];
                // A flash still playing from an earlier bullet is not restarted.
                if (!muzzleFlash.isPlaying)
                {
                    muzzleFlash.Play();
                }
            }

            if (i == numberOfBullets)
            {
                yield return StartCoroutine(motor.Run());
            }
            else
            {
                StartCoroutine(motor.Run());

                --shotsLeftInVolley;
                if (shotsLeftInVolley == 0)
                {
                    shotsLeftInVolley = concurrentShots;
                    yield return new WaitForSeconds(delayBetweenBullets);
                }
            }
        }
    }
}

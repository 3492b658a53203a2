/*
 * Runs one charged single-shot attack as a coroutine. It starts the sound, spawns a charge effect
 * at the muzzle after chargeDelay, and at bulletDelay spawns one bullet whose Motor is aimed at
 * the first target. Run then waits for that motor's own Run coroutine to end before spawning a hex
 * effect at the target, so the attack lasts until the bullet lands or times out. Awake uses the
 * unit's own transform when no muzzle anchor is set.
 */
using UnityEngine;
using System.Collections;

public sealed class BlasterAttack : Attack
{
    public float bulletDelay;
    public float chargeDelay;

    public GameObject chargePrefab;
    public ParticleSystem hexEffectPrefab;
    public Transform muzzleAnchor;

    protected override void Awake()
    {
        base.Awake();

        if (muzzleAnchor == null)
        {
            Debug.LogWarning("Attacking unit does not have a muzzle anchor set, using unit's transform: " + gameObject);
            muzzleAnchor = transform;
        }

        // Run waits chargeDelay and then bulletDelay minus chargeDelay, so a charge delay larger
        // than the bullet delay would make the second wait negative.
        if (chargeDelay > bulletDelay)
        {
            Debug.LogError("Charge Delay must be less than or equal to Bullet Delay.", gameObject);
        }
    }

    public override IEnumerator Run()
    {
        audioSource.clip = soundEffect;
        audioSource.PlayDelayed(soundDelay);

        yield return new WaitForSeconds(chargeDelay);
        Charge();

        yield return new WaitForSeconds(bulletDelay - chargeDelay);

        GameObject bulletObject = (GameObject)Instantiate(bulletPrefab, muzzleAnchor.position + bulletOffset, muzzleAnchor.rotation);

        Motor motor = bulletObject.GetComponent<Motor>();
        // Grenade bullets are parented to the muzzle so they ride along in the hand until
        // GrenadeMotor unparents them after holdInHandDelay.
        if (motor.GetType() == typeof(GrenadeMotor))
        {
            bulletObject.transform.parent = muzzleAnchor;
            bulletObject.transform.localPosition = new Vector3(0f, -0.1f, 0.2f);
        }

        targets[0].anchorConstantReset();
        motor.target = targets[0];

        if (muzzleFlash != null)
        {
            muzzleFlash.Play();
        }

        yield return StartCoroutine(motor.Run());

        if (hexEffectPrefab)
        {
            ParticleSystem hexEffect = (ParticleSystem)Instantiate(hexEffectPrefab);
            hexEffect.transform.position = targets[0].gameObject.transform.position;
        }
    }

    public void Charge()
    {
        if (chargePrefab != null)
        {
            GameObject charge = (GameObject)Instantiate(chargePrefab);

            charge.transform.parent = muzzleAnchor;
            charge.transform.localPosition = Vector3.zero;
            charge.transform.rotation = muzzleAnchor.rotation;
        }
    }
}

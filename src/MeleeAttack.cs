/*
 * Plays a melee attack: it starts the sound, may spawn an effect after effectDelay in one of three
 * placements, and reports a hit on the first target after attackDelay. The effect runs in its own
 * coroutine, so Run does not wait for it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class MeleeAttack : Attack
{
    public float attackDelay;
    public float effectDelay;

    public Transform meleeAnchor;
    public GameObject effectPrefab;
    public EffectPlayType effectPlayType;

    public enum EffectPlayType
    {
        PlayOnAnchor,
        PlayOnTarget,
        PlayInSpace
    }
    
    protected override void Awake()
    {
        base.Awake();
    }

    public override IEnumerator Run()
    {
        audioSource.PlayDelayed(soundDelay);

        if (effectPrefab)
        {
            StartCoroutine(PlayEffect());
        }

        yield return new WaitForSeconds(attackDelay);
        // The hit is reported with no motor because no projectile is involved.
        targets[0].WasHit(null);
    }

    IEnumerator PlayEffect()
    {
        yield return new WaitForSeconds(effectDelay);

        switch (effectPlayType)
        {
            case EffectPlayType.PlayOnAnchor:
                // Spawned at the origin, then parented and zeroed, so it sits on the anchor and
                // follows it; PlayInSpace spawns at the anchor but stays put.
                GameObject effect = (GameObject)Instantiate(effectPrefab, Vector3.zero, meleeAnchor.rotation);
                effect.transform.parent = meleeAnchor.transform;
                effect.transform.localPosition = Vector3.zero;
                break;
            case EffectPlayType.PlayOnTarget:
                Instantiate(effectPrefab, targets[0].transform.position, Quaternion.identity);
                break;
            case EffectPlayType.PlayInSpace:
                Instantiate(effectPrefab, meleeAnchor.transform.position, meleeAnchor.rotation);
                break;
        }
    }
}

/*
 * Moves a blaster bullet in a straight line toward its target's constant anchor each frame. Within
 * DELTA of the anchor it may drop a splatter, detaches its trail effects and calls Finish, which
 * reports the hit. With no target the bullet flies forward until the base timeout, if one is set,
 * ends it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class BlasterMotor : Motor
{
    const float DELTA = 0.2f;
    public float speed;
    public GameObject splatterPrefab;
    public List<GameObject> trailEffects;

	// Randomize splatter effect
    public float splatterEffectChance = 0.25f;
    private Vector3 lastPos;
    public bool RandomToggle = true;
    public float destroyTrailEffectsTimer = 5.0f;
    public float speedMultiplier = 1.5f;

    void Awake()
    {
        // Applied once in Awake, so the prefab speed is scaled before Run starts; for example 10
        // becomes 15 with the default multiplier.
        speed *= speedMultiplier;
    }

    public override IEnumerator Run()
    {
        yield return null;
        
        while (!Finished)
        {
            if (target)
            {
                Vector3 pos = target.anchorConstant.position;
                // lastPos keeps the previous frame's position so the non-random splatter can be
                // oriented from the travel direction.
                lastPos = transform.position;
                
                transform.position = Vector3.MoveTowards(transform.position, pos, speed * Time.deltaTime);

                float distanceToTarget = Vector3.Distance(transform.position, pos);
                if (distanceToTarget <= DELTA)
                {
                    if (splatterPrefab && Random.value <= splatterEffectChance)
                    {
                    	Quaternion splatterRotation;
                    	if (RandomToggle) {
                    		splatterRotation = Random.rotation;
                    	}
                    	else
                    	{
                    		splatterRotation = Quaternion.LookRotation(Vector3.up, transform.position - lastPos);
                    	}
                        Instantiate(splatterPrefab, transform.position, splatterRotation);
                    }

                    if (trailEffects.Count > 0)
                    {
                        for (int i = 0; i < trailEffects.Count; i++)
                        {
                            // Unparenting keeps the trails alive when Finish destroys the bullet;
                            // each trail is destroyed on its own after destroyTrailEffectsTimer
                            // seconds.
                            trailEffects[i].transform.parent = null;
                            Destroy(trailEffects[i], destroyTrailEffectsTimer);
                        }
                    }

                    // This path does not yield: Finish sets Finished, so the loop exits in the
                    // same frame.
                    Finish(0f);
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                transform.Translate(transform.forward * speed * Time.deltaTime, Space.World);
                yield return null;
            }
        }
    }

    public override string ToString()
    {
        return string.Format("[BlasterMotor] speed:{0}", speed);
    }
}

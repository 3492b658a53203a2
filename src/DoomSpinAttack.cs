/*
 * Fires a spinning volley. After an effect and an initial delay, Run starts one Shoot coroutine
 * every delayBetweenBullets seconds until numberOfBullets have been started. Each Shoot raycasts
 * from concurrentShots muzzle anchors, picked in rotation by bullet number, to find a unit in
 * front, and spawns bullets only when the first hit is a non-friendly target not yet shot or when
 * the bullet number is a multiple of ten. alreadyShot is rebuilt at the start of each Run and
 * shared by its Shoot calls, so a given target normally draws a volley only once per run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class DoomSpinAttack : Attack
{
	public float initialBulletDelay;
	public float delayBetweenBullets;
    public int numberOfBullets;
    public int concurrentShots;

    public GameObject doomSpinEffectPrefab;
    public List<Transform> muzzleAnchors;
    public List<ParticleSystem> muzzleFlashes;

    private List<Target> alreadyShot;
    [HideInInspector]public int playerID = -1;
    /// <summary>
    /// Accumulates frame time between shots in Run; a shot fires once it reaches
    /// delayBetweenBullets, so a 0.1 s delay at 60 fps takes about six frames.
    /// </summary>
    private float timer;

    public override IEnumerator Run()
    {
        alreadyShot = new List<Target>(targets.Count);

        audioSource.clip = soundEffect;
        audioSource.PlayDelayed(soundDelay);

        Instantiate(doomSpinEffectPrefab, transform.position, Quaternion.identity);

        yield return new WaitForSeconds(initialBulletDelay);

        // Starts doing the bullets!
        int numBullets = numberOfBullets;
        int i = 0;

        while (numBullets > 0)
        {
            if (timer / delayBetweenBullets >= 1)
            {
                StartCoroutine(Shoot(i++));
                timer = 0;
                numBullets--;
            }
            timer += Time.deltaTime;
            yield return null;
        }
    }

    IEnumerator Shoot(int bulletNum)
    {
        List<Motor> motors = new List<Motor>();
        List<Target> hitTargets = new List<Target>();
        Vector3 shotDirection = Vector3.zero;
        UnitEntity unitEnt = GetComponent<UnitEntity>();
        int layerMask = 1 << LayerMask.NameToLayer("Unit");

		for (int i = 0; i < concurrentShots; i++)
		{
			// The muzzle index rotates with the bullet number; with 4 anchors, bullet 5 shot 1
			// uses anchor (5+1)%4 = 2.
			Transform muzzleAnchor = muzzleAnchors[(bulletNum + i) % muzzleAnchors.Count];

            // Units whose display name contains Mech aim along the unit's forward direction
            // instead of the muzzle's.
            if(unitEnt.Unit.displayName.Contains("Mech")) //Cover mech scenario
            {
                shotDirection = transform.forward;
            }
            else
            {
                shotDirection = muzzleAnchor.forward;
            }
            
            RaycastHit rayHit = new RaycastHit();
			Debug.DrawRay(muzzleAnchor.position, shotDirection.normalized * 10.0f, Color.green, 1f);

			// Only colliders on the Unit layer within 10 units are tested. shotDirection keeps the
			// value from the last muzzle checked and is reused for every bullet spawned below.
			if (Physics.Raycast(muzzleAnchor.position, shotDirection, out rayHit, 10, layerMask))
			{
				Target shotTarget = rayHit.transform.gameObject.GetComponent<Target>();

				if (shotTarget)
				{
					hitTargets.Add (shotTarget);
				}
			}
		}

        Target target = null;

        if (hitTargets.Count > 0)
        {
            // Only the first hit counts; hits from later muzzles are ignored.
            target = hitTargets[0];
        }

        // Magic bullet attack! It punishes the player who hides behind other units (Which are not allies)
        if (bulletNum % 10 == 0 || (target && !IsFriendly(target, playerID) && !alreadyShot.Contains(target)))
        {
            // Bullet numbers 0, 10, 20 and so on fire even without a valid target; in that case a
            // null entry is added here and the spawned motors get no target.
            alreadyShot.Add(target);

            for (int i = 0; i < concurrentShots; i++)
            {
            	Transform muzzleAnchor = muzzleAnchors[(bulletNum + i) % muzzleAnchors.Count];
                GameObject bulletObject = (GameObject)Instantiate(bulletPrefab);
            	bulletObject.transform.position = muzzleAnchor.position;
                Quaternion rot = bulletObject.transform.rotation;
                rot.SetLookRotation(shotDirection);
                bulletObject.transform.rotation = rot;

                Motor motor = bulletObject.GetComponent<Motor>();

                motors.Add(motor);

                if (target)
                {
                    motor.target = target;
                }

                ParticleSystem muzzleFlash = muzzleFlashes[(bulletNum + i) % muzzleFlashes.Count];
                if (muzzleFlash)
                {
                    muzzleFlash.Play();
                }
            }

            for (int i = 0; i < concurrentShots; i++)
            {
                if (bulletNum == numberOfBullets - 1 && i == concurrentShots && target)
                {
                    yield return StartCoroutine(motors[i].Run());
                }
                else
                {
                    StartCoroutine(motors[i].Run());
                }
            }
        }
	}

    /// <summary>
    /// A target counts as friendly only when a UnitEntity on it or its children has the same
    /// playerID as the one given; targets without a UnitEntity are treated as hostile.
    /// </summary>
    private bool IsFriendly(Target target, int playerID)
    {
        UnitEntity targetEntity = target.GetComponentInChildren<UnitEntity>();
        if (targetEntity)
        {
            return targetEntity.Unit.playerID == playerID;
        }

        return false;
    }
}

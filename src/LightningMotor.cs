/*
 * Drives a lightning bolt toward its target's constant anchor while jittering child trail
 * transforms around the path. The jitter size comes from lightningShape, and a sideways bow comes
 * from a curve that peaks mid-flight. Progress is the share of the starting distance already
 * covered and feeds both curves; the bolt finishes within DELTA of the anchor.
 */
using UnityEngine;
using System.Collections;

public sealed class LightningMotor : Motor
{
    const float DELTA = 0.2f;
    public float speed;
    public AnimationCurve lightningShape;
    public Transform[] lightningTrails;
    public GameObject splatterPrefab;

    private Vector3 sourcePos;
    private Vector3 targetPos;

    private float totalDistance = 0.0f;
    private float percentTravelled = 0.0f;

    private AnimationCurve shotCurve;
    public float curveAmount;

    private void Awake()
    {
        // Built in Awake from curveAmount, so the bow is fixed at spawn: 0 at both ends and
        // curveAmount at halfway.
        shotCurve = new AnimationCurve
        (
            new Keyframe(0.0f, 0.0f, 1.0f, 1.0f),
            new Keyframe(0.5f, 1.0f * curveAmount),
            new Keyframe(1.0f, 0.0f, -1.0f, -1.0f)
        );
    }

    public override IEnumerator Run()
    {
        // The start point and total distance are recorded only while targetPos is still zero, so a
        // later Run does not overwrite them.
        if (target != null && targetPos == Vector3.zero)
        {
            sourcePos = transform.position;
            targetPos = target.anchorConstant.position;

            totalDistance = System.Math.Abs(Vector3.Distance(sourcePos, targetPos));
        }

        yield return new WaitForFixedUpdate();

        while (!Finished)
        {
            float remainingDistance = System.Math.Abs(Vector3.Distance(transform.position, targetPos));
            // For example, 10 units total with 4 left gives 0.6. This uses the previous frame's
            // target position, because targetPos is refreshed only afterwards.
            percentTravelled = (totalDistance - remainingDistance) / totalDistance;

            targetPos = target.anchorConstant.position;
            transform.LookAt(targetPos);
            transform.position = Vector3.MoveTowards(transform.position, targetPos, speed * Time.deltaTime);

            foreach (Transform trail in lightningTrails)
            {
                if (trail)
                {
                    Vector2 newPosition = UnityEngine.Random.insideUnitCircle * lightningShape.Evaluate(percentTravelled);
                    trail.localPosition = new Vector3(newPosition.x, newPosition.y + shotCurve.Evaluate(percentTravelled), 0.0f);
                }
            }

            if (remainingDistance <= DELTA)
            {
                if (splatterPrefab != null)
                {
                    Instantiate(splatterPrefab, transform.position, UnityEngine.Random.rotation);
                }

                Finish(0f);
            }
            else
            {
                yield return new WaitForFixedUpdate();
            }
        }
    }
}

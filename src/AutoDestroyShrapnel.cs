using UnityEngine;
using System.Collections;

public class AutoDestroyShrapnel : MonoBehaviour
{
    public float delay = 5.0f;
    public float fuzz = 2.0f;

    IEnumerator Start()
    {
        // Waits for the shrapnel to touch the ground before counting against delay
        while (rigidbody.velocity != Vector3.zero)
        {
            yield return new WaitForFixedUpdate();
        }

        // Lifetime is spread evenly around delay; with delay 5 and fuzz 2 the wait falls between 3
        // and 7 seconds.
        float wait = Random.Range(delay - fuzz, delay + fuzz);
        yield return new WaitForSeconds(wait);

        // Colliders are switched off before the object is destroyed so the lingering pieces stop
        // blocking or being hit.
        foreach (Collider collider in GetComponentsInChildren<Collider>())
        {
            collider.enabled = false;
        }

        // Destroys this destruction unit after 10 seconds
        Destroy(gameObject, 10.0f);
    }
}

/*
 * Throws a splatter blob horizontally at a random speed. On its first collision it spawns a random
 * decal with a random yaw just above the hit object's origin and removes the blob; if it hits
 * nothing, it is removed after timeout.
 */
using UnityEngine;
using System.Collections.Generic;

public class SplatterEffect : MonoBehaviour
{
    public List<GameObject> decalObjects;

    public float timeout;
    public float velocity;
    public float decalTimeToLive;
    public float decalFadeOutTime;

    void Start()
    {
        Vector3 scatterVelocity = new Vector3();
        scatterVelocity.x = Random.Range(-velocity, velocity);
        scatterVelocity.y = 0f;
        scatterVelocity.z = Random.Range(-velocity, velocity);

        rigidbody.velocity = scatterVelocity;

        Destroy(gameObject, timeout);
    }

    void OnCollisionEnter(Collision collision)
    {
        Quaternion randomYaw = Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0));

        Vector3 position = transform.position;
        // The decal height comes from the hit object's pivot plus 0.1, not from the contact point.
        position.y = (collision.transform.position.y + 0.1f);

        // random decal chosen
        int chosenDecal = Random.Range(0, decalObjects.Count);

        // instantiate
        Instantiate(decalObjects[chosenDecal], position, randomYaw);

        // destorys
        Destroy(gameObject);
    }
}

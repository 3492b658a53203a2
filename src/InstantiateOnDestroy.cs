/*
 * Spawns the prefab at this object's pose when destroyed, except after the application starts
 * quitting.
 */
using UnityEngine;

public class InstantiateOnDestroy : MonoBehaviour {
    public GameObject prefab;
    bool instantiate = true;

    void OnApplicationQuit() {
        instantiate = false;
    }

    void OnDestroy() {
        if (instantiate) {
            Instantiate( prefab, transform.position, transform.rotation );
        }
    }
}

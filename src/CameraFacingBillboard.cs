/*
 * Each LateUpdate, points this object's forward opposite the main camera's and its up along the
 * camera's up.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour {
    void LateUpdate() {
        transform.LookAt( transform.position + Camera.main.transform.rotation * -Vector3.forward,
                          Camera.main.transform.rotation * Vector3.up );
	}
}

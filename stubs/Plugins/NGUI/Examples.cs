// Stand-in for two of NGUI 2.x's example scripts (Tasharen Entertainment's UI kit): Spin and the
// HUD example's UnitHUD.
using UnityEngine;

/// <summary>
/// Turns its object by rotationsPerSecond (full turns per second about each axis).
/// </summary>
public class Spin : MonoBehaviour
{
	public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);

	void Update()
	{
		transform.rotation = transform.rotation * Quaternion.Euler(rotationsPerSecond * (360f * Time.deltaTime));
	}
}

/// <summary>
/// A HUD widget that stays over its 3D target: each frame its local position under the UI camera
/// (in pixels from the screen centre) is set to where the main camera shows the target.
/// </summary>
public class UnitHUD : MonoBehaviour
{
	public Transform target;

	void LateUpdate()
	{
		Camera cam = Camera.main;
		if (target == null || cam == null) return;
		Vector3 p = cam.WorldToScreenPoint(target.position);
		transform.localPosition = new Vector3(p.x - Screen.width * 0.5f, p.y - Screen.height * 0.5f, 0f);
	}
}

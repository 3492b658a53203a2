using UnityEngine;

/// <summary>
/// Turns to face the camera only around the vertical axis, then applies rotationOffset to line up
/// the quad.
/// </summary>
public class Billboard : MonoBehaviour {

	private Camera mainCamera;
	public Vector3 rotationOffset = new Vector3 (90, 0, 180);
	
	// Use this for initialization
	void Start () {
		mainCamera = Camera.main;
	}
	
	// Update is called once per frame
	void Update ()
	{
		var vector = mainCamera.transform.position - transform.position;
		// Only the height difference is kept. Taking it off the camera position gives a look point
		// level with this object.
		vector.x = 0f;
		vector.z = 0f;
			
		transform.LookAt(mainCamera.transform.position - vector);
		transform.Rotate(rotationOffset);
	}
}

using UnityEngine;

public class CycleUV : MonoBehaviour
{
	/// <summary>
	/// The scroll speed.
	/// </summary>
	/// <remarks>This is a scroll in the y axis speed, you can change this to scroll in the x axis speed</remarks>
	private float scrollSpeed = 0.05f;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The offset keeps growing with time. Textures that wrap make it loop every 20 s at 0.05
		// per second.
		var offset = Time.time * scrollSpeed;
	    renderer.material.SetTextureOffset ("_MainTex", new Vector2(0, offset));
	}
}

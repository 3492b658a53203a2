using UnityEngine;
using System.Collections.Generic;

// Scales object up to compensate for retina display automatically
public sealed class AutoEnableRetina : MonoBehaviour
{
	// A list of the platforms that we want to auto-enable retina on
	public List<RuntimePlatform> platforms = new List<RuntimePlatform> {RuntimePlatform.IPhonePlayer, RuntimePlatform.Android};
	
	// The regular DPI of the device
	public float baselineRetinaDPI = 264.0f;
	
	/// <summary>
	/// Scale equals the device dpi divided by the baseline. For example, 326 dpi / 264 gives about
	/// 1.23. On any platform not in the list the component removes itself.
	/// </summary>
	void OnEnable()
	{
		// If this platform is included
		if(platforms.Contains(Application.platform))
		{	
			// Get the dpi ratio
			float retinaMultiplier = Screen.dpi / baselineRetinaDPI;
			
			// Set the local scale
			Vector3 scale = Vector3.one * retinaMultiplier;
			transform.localScale = scale;
		}
		else
			// Destroy this component
			Destroy(this);
	}
}

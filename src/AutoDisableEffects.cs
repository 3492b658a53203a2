using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On the listed platforms, destroys the toRemove objects. On every platform it then removes
/// itself.
/// </summary>
public sealed class AutoDisableEffects : MonoBehaviour
{
	/// <summary>
	/// A list of GameObjects to remove if we match one of our predefined platforms.
	/// </summary>
	public List<Object> toRemove;
	
	/// <summary>
	/// A list of platforms on which the effects are removed.
	/// </summary>
	public List<RuntimePlatform> platforms = new List<RuntimePlatform>{RuntimePlatform.IPhonePlayer, RuntimePlatform.Android};
	
	void Awake()
	{
		var platform = Application.platform; //Accesses a persistant singleton
		
		if(platforms.Contains(platform))
		{
			foreach(var o in toRemove)
			{
				GameObject.Destroy(o);
			}
		}
		
		//ALWAYS Destroy the script itself
		//Must wait a frame to destroy or it will report a null effect in that frame. This is fine, because it'll save performance
		GameObject.Destroy(this);
	}
}

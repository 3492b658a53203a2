using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Example on how to use the WWWForm
/// </summary>
public class WWWFormTest : MonoBehaviour 
{
	string url = "http://gameserver.example:8080/";
	
	private IEnumerator Start()
	{
		var form = new WWWForm();
		form.AddField("hello", "world");
		var r = new HTTP.Request(url, form);
		r.Send();
		// This yields one frame at a time until the request finishes.
		while (!r.isDone)
			yield return null;
	}
}

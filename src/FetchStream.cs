using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Example on How to Fetch a Stream
/// </summary>
public class FetchStream : MonoBehaviour 
{
	private string url = "http://nodes.streamhost.example:1337/";
	
	private IEnumerator Start()
	{
		/// Prefetch policy
		UnityEngine.Security.PrefetchSocketPolicy("www.streamhost.example", 843);
		
		var request = new HTTP.Request("GET", url);
		request.Send();
		
		// This polls once per frame and stops only when the request records an exception.
		while (true)
			{
			if (request.exception != null)
				break;
			yield return new WaitForEndOfFrame();
			}
	}
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Example on how to use HTTP Connections
/// </summary>
public class KeepAlive : MonoBehaviour 
{
	private string url = "http://devhost.example:1337/";
	public int count = 30;
	
	private IEnumerator Start()
	{
		/// Keeps all requests in so we can monitor how they do
		var requests = new List<HTTP.Request>();
		
		/// Sends a ton of requests in bulk
		while (count > 0)
		{
			count--;
			var r = new HTTP.Request("GET", url);
			r.Send();
			requests.Add(r);
		}
		
		/// Waits for requests to be done
		while (true)
		{
			var done = true;
			foreach (var r in requests)
				{
				done &= r.isDone;
				}
				
			// The one-second wait runs before the break check, so the coroutine always sleeps at
			// least once, even if every request has already finished.
			yield return new WaitForSeconds(1.0f);
			if (done) break;
		}
	}
}

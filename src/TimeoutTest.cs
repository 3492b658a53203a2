using System.Collections;
using UnityEngine;

/// <summary>
/// Example on how to set options for a request - Sets a timeout value...
/// </summary>
public class TimeoutTest : MonoBehaviour
{
	private IEnumerator Start()
	{
		/// We are only concerned about time
		var initialTime = Time.realtimeSinceStartup;
		
		/// Select a huge file URL that will take a little while to receive
		/// We also set the timeout option to three seconds so we stop waiting ~after that time
		var webRequest = new HTTP.Request("GET", "http://imagehost.example/wp-content/uploads/2011/09/earth-huge.png");
		// Gzip and caching are turned off so the full file is fetched every run and the timeout
		// can take effect.
		webRequest.acceptGzip = false;
		webRequest.useCache = false;
		webRequest.timeout = 3.0f;
		webRequest.Send();
		
		/// Wait until the request is completed
		while (!webRequest.isDone)
			yield return new WaitForEndOfFrame();
		
		/// Data got, now we just handle the output
		Debug.Log("Time: " + (Time.realtimeSinceStartup - initialTime)+"s");
		
		/// Testing for null response first
		if (webRequest.response == null)
		{
			Debug.Log("Request timeout");
		}
		else
		if (webRequest.exception != null)
		{
			/// There were an exception during the request
			Debug.Log("Exception: " + webRequest.exception);
		}
		else
		{
			/// Request completed and we have a valid response	
			Debug.Log("Success");
			Debug.Log(webRequest.response.Text);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}

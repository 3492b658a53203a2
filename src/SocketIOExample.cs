/*
 * Waits for the SocketIOConnection on the same object to report ready, checking every two seconds,
 * then emits a "boo" event; the connect and event callbacks do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using HTTP;
using UnityEngine;

/// <summary>
/// Example on how to use SocketIO
/// </summary>
[RequireComponent(typeof(SocketIOConnection))]
public class SocketIOExample : MonoBehaviour
{
	private SocketIOConnection conn;
	
	private IEnumerator Start()
	{
		conn = GetComponent<SocketIOConnection>();
		// The handlers are attached before the wait loop, so a connect that arrives during polling
		// still reaches OnConnect.
		conn.handler.OnConnect += OnConnect;
		conn.handler.OnEvent += OnEvent;
		
		while (true)
			{
			if (conn.Ready == true)
				break;
			yield return new WaitForSeconds(2.0f);
			}
		conn.Emit("boo");
	}
	
	private void OnConnect(SocketIOMessage msg)
	{
	}
	
	private void OnEvent(SocketIOMessage msg, string name, System.Collections.ArrayList args)
	{
	}
}

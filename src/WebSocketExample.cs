/*
 * Waits one frame, starts the socket's dispatcher coroutine, connects to an echo server, and sends
 * three text messages.
 */
using System.Collections;
using HTTP;
using UnityEngine;

public class WebSocketExample : MonoBehaviour 
{
	private IEnumerator Start()
	{
		yield return null;
		var ws = new WebSocket();
		StartCoroutine(ws.Dispatcher());
		ws.Connect("http://echo.websocket.org");
		ws.OnTextMessageRecv += delegate(string e) {
			};
		ws.Send ("Hello");
		ws.Send ("Hello again!");
		ws.Send ("Goodbye");
	}
}

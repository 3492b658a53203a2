// Stand-in for the UniWeb HTTP library's Socket.IO client (SocketIOConnection, SocketIOHandler,
// SocketIOMessage): Socket.IO 0.9 framing ("type:id:endpoint:data") over HTTP.WebSocket, after the
// protocol's HTTP handshake. Enough to connect, emit events and receive connect/event messages.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using HTTP;
using UnityEngine;

/// <summary>One Socket.IO frame.</summary>
public class SocketIOMessage
{
	/// <summary>The frame types this client acts on, by their wire numbers.</summary>
	public enum FrameType { CONNECT = 1, HEARTBEAT = 2, EVENT = 5 }

	public FrameType type;
	public string id = "", endpoint = "", data;

	public static SocketIOMessage FromString(string s)
	{
		var p = s.Split(new[] { ':' }, 4);
		return new SocketIOMessage { type = (FrameType)int.Parse(p[0]), id = p.Length > 1 ? p[1] : "",
			endpoint = p.Length > 2 ? p[2] : "", data = p.Length > 3 ? p[3] : null };
	}

	public override string ToString()
	{
		return (int)type + ":" + id + ":" + endpoint + (data != null ? ":" + data : "");
	}
}

/// <summary>The events a SocketIOConnection raises (on the main thread).</summary>
public class SocketIOHandler
{
	public delegate void OnConnectHandler(SocketIOMessage msg);
	public delegate void OnEventHandler(SocketIOMessage msg, string name, ArrayList args);

	public event OnConnectHandler OnConnect;
	public event OnEventHandler OnEvent;

	internal void Handle(SocketIOMessage msg)
	{
		if (msg.type == SocketIOMessage.FrameType.CONNECT && OnConnect != null)
			OnConnect(msg);
		if (msg.type != SocketIOMessage.FrameType.EVENT || OnEvent == null)
			return;
		var root = JsonDocument.Parse(msg.data).RootElement;
		var args = new ArrayList();
		JsonElement a;
		if (root.TryGetProperty("args", out a))
			foreach (var e in a.EnumerateArray())
				args.Add(e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Number ? e.GetDouble()
					: e.ValueKind == JsonValueKind.True ? true : e.ValueKind == JsonValueKind.False ? false
					: e.ValueKind == JsonValueKind.Null ? null : (object)e.GetRawText());
		OnEvent(msg, root.GetProperty("name").GetString(), args);
	}
}

/// <summary>A Socket.IO connection component: handshakes with url on Start, then keeps a WebSocket open.</summary>
public class SocketIOConnection : MonoBehaviour
{
	public string url = "http://127.0.0.1:8080/";
	public SocketIOHandler handler = new SocketIOHandler();
	public bool Ready;

	WebSocket socket;

	IEnumerator Start()
	{
		var r = new Request("GET", url.TrimEnd('/') + "/socket.io/1/");
		r.Send();
		while (!r.isDone)
			yield return null;
		if (r.exception != null || r.response.status != 200)
		{
			Debug.LogWarning("Socket.IO handshake failed: " + (r.exception != null ? r.exception.Message : r.response.status.ToString()));
			yield break;
		}
		socket = new WebSocket();
		socket.OnTextMessageRecv += OnText;
		socket.Connect(url.TrimEnd('/') + "/socket.io/1/websocket/" + r.response.Text.Split(':')[0]);
		StartCoroutine(socket.Dispatcher());
	}

	void OnText(string text)
	{
		var msg = SocketIOMessage.FromString(text);
		if (msg.type == SocketIOMessage.FrameType.HEARTBEAT)
			socket.Send("2::");
		if (msg.type == SocketIOMessage.FrameType.CONNECT)
			Ready = true;
		handler.Handle(msg);
	}

	/// <summary>Sends an event frame: 5:::{"name":name,"args":[...]}.</summary>
	public void Emit(string name, params object[] args)
	{
		socket.Send(new SocketIOMessage { type = SocketIOMessage.FrameType.EVENT,
			data = JsonSerializer.Serialize(new Dictionary<string, object> { { "name", name }, { "args", args } }) }.ToString());
	}
}

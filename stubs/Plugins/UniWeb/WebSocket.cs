// Stand-in for the UniWeb HTTP library (HTTP.WebSocket): a text-frame client over ClientWebSocket.
// Messages sent before the connection is open are queued; received messages are raised on the main
// thread by the Dispatcher() coroutine.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public delegate void OnTextMessageHandler(string message);

	public class WebSocket
	{
		public event OnTextMessageHandler OnTextMessageRecv;

		readonly ClientWebSocket socket = new ClientWebSocket();
		readonly Channel<string> outgoing = Channel.CreateUnbounded<string>();
		readonly ConcurrentQueue<string> incoming = new ConcurrentQueue<string>();
		Exception error;
		volatile bool closed;

		/// <summary>Connects in the background; an http(s) address is taken as ws(s).</summary>
		public void Connect(string uri)
		{
			var b = new UriBuilder(uri);
			b.Scheme = b.Scheme == "https" || b.Scheme == "wss" ? "wss" : "ws";
			Task.Run(() => Run(b.Uri));
		}

		public void Send(string data)
		{
			outgoing.Writer.TryWrite(data);
		}

		/// <summary>Raises OnTextMessageRecv for received messages each frame until the socket closes.</summary>
		public IEnumerator Dispatcher()
		{
			while (true)
			{
				string m;
				while (incoming.TryDequeue(out m))
					if (OnTextMessageRecv != null)
						OnTextMessageRecv(m);
				if (closed && incoming.IsEmpty)
					break;
				yield return null;
			}
			if (error != null)
				Debug.LogWarning("WebSocket closed: " + error.Message);
		}

		async Task Run(Uri uri)
		{
			try
			{
				await socket.ConnectAsync(uri, CancellationToken.None);
				_ = SendLoop();
				var buf = new byte[8192];
				var message = new MemoryStream();
				while (socket.State == WebSocketState.Open)
				{
					var r = await socket.ReceiveAsync(new ArraySegment<byte>(buf), CancellationToken.None);
					if (r.MessageType == WebSocketMessageType.Close)
						break;
					message.Write(buf, 0, r.Count);
					if (!r.EndOfMessage)
						continue;
					if (r.MessageType == WebSocketMessageType.Text)
						incoming.Enqueue(Encoding.UTF8.GetString(message.ToArray()));
					message.SetLength(0);
				}
			}
			catch (Exception e)
			{
				error = e;
			}
			closed = true;
			outgoing.Writer.TryComplete();
		}

		async Task SendLoop()
		{
			try
			{
				await foreach (var s in outgoing.Reader.ReadAllAsync())
					await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(s)), WebSocketMessageType.Text, true, CancellationToken.None);
			}
			catch (Exception e)
			{
				error = e;
			}
		}
	}
}

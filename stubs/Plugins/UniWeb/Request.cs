// Stand-in for the UniWeb HTTP library (HTTP.Request): a small client over System.Net.Http. Send() runs
// the request on the thread pool and sets isDone; Send(callback) runs the callback from the player loop.
// The library's HTTP.Headers is the project's own (src/HTTP/Headers.cs).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		/// <summary>Line end of the HTTP wire format (Headers.Write uses it).</summary>
		public static byte[] EOL = { (byte)'\r', (byte)'\n' };

		public string method = "GET";
		public Uri uri;
		public Headers headers = new Headers();
		public byte[] bytes;
		/// <summary>Seconds; 0 or less waits without limit.</summary>
		public float timeout;
		public int maximumRedirects = 8;
		public bool acceptGzip = true;
		/// <summary>Kept as set; this stand-in has no response cache, every request reaches the server.</summary>
		public bool useCache;
		public bool isDone;
		public Exception exception;
		public Response response;

		Action<Response> completedCallback;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = new Uri(uri);
		}

		/// <summary>A POST of the form's encoded fields, with the form's headers (its Content-Type).</summary>
		public Request(string uri, WWWForm form) : this("POST", uri)
		{
			bytes = form.data;
			foreach (DictionaryEntry e in form.headers)
				headers.Add((string)e.Key, (string)e.Value);
		}

		/// <summary>Sends and returns at once; callback runs on the main thread (from the player loop) when done.</summary>
		public void Send(Action<Response> callback)
		{
			completedCallback = callback;
			ResponseCallbackDispatcher.Init();
			Send();
		}

		public void Send()
		{
			isDone = false;
			Task.Run(Run);
		}

		async Task Run()
		{
			var handler = new SocketsHttpHandler {
				AllowAutoRedirect = maximumRedirects > 0,
				MaxAutomaticRedirections = Math.Max(1, maximumRedirects),
				AutomaticDecompression = acceptGzip ? DecompressionMethods.GZip | DecompressionMethods.Deflate : DecompressionMethods.None,
				UseCookies = false };
			var res = new Response();
			try
			{
				using (var client = new HttpClient(handler))
				using (var msg = new HttpRequestMessage(new HttpMethod(method), uri))
				{
					client.Timeout = timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan;
					if (bytes != null)
						msg.Content = new ByteArrayContent(bytes);
					foreach (var name in headers.Keys)
						foreach (var value in headers.GetAll(name))
							if (!msg.Headers.TryAddWithoutValidation(name, value) && msg.Content != null)
								msg.Content.Headers.TryAddWithoutValidation(name, value);
					using (var r = await client.SendAsync(msg))
					{
						res.status = (int)r.StatusCode;
						foreach (var h in r.Headers)
							foreach (var v in h.Value)
								res.headers.Add(h.Key, v);
						foreach (var h in r.Content.Headers)
							foreach (var v in h.Value)
								res.headers.Add(h.Key, v);
						res.bytes = await r.Content.ReadAsByteArrayAsync();
					}
				}
			}
			catch (Exception e)
			{
				res.exception = exception = Unwrap(e);
			}
			response = res;
			Volatile.Write(ref isDone, true);
			if (completedCallback != null)
				ResponseCallbackDispatcher.queue.Enqueue(() => completedCallback(res));
		}

		/// <summary>
		/// The socket, timeout or IO error inside HttpClient's wrapper exceptions (a refused connection
		/// is an HttpRequestException around a SocketException; a timeout a TaskCanceledException around
		/// a TimeoutException), as the library's own socket code would throw them.
		/// </summary>
		static Exception Unwrap(Exception e)
		{
			for (var x = e; x != null; x = x.InnerException)
				if (x is SocketException)
					return x;
				else if (x is TimeoutException)
					return new TimeoutException(e.Message, x);
			for (var x = e; x != null; x = x.InnerException)
				if (x is IOException)
					return x;
			return e;
		}
	}

	/// <summary>Hidden object that runs finished requests' callbacks in Update, on the main thread.</summary>
	public class ResponseCallbackDispatcher : MonoBehaviour
	{
		internal static readonly ConcurrentQueue<System.Action> queue = new ConcurrentQueue<System.Action>();
		static ResponseCallbackDispatcher instance;

		internal static void Init()
		{
			if (instance != null)
				return;
			var go = new GameObject("ResponseCallbackDispatcher");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			instance = go.AddComponent<ResponseCallbackDispatcher>();
		}

		void Update()
		{
			System.Action a;
			while (queue.TryDequeue(out a))
				a();
		}
	}
}

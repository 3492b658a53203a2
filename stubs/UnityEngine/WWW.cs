// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm. A WWW really fetches its URL in the
// background (System.Net.Http for http/https, the file for file://); a coroutine that yields it
// resumes once it is done. Images and movies are not decoded: texture and movie are blank
// placeholders named after the URL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Task<byte[]> task;
		readonly string url;
		MovieTexture movieTexture;

		public WWW(string url)
		{
			this.url = url;
			task = Fetch(url, cancel.Token);
		}

		static async Task<byte[]> Fetch(string url, CancellationToken token)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				return await File.ReadAllBytesAsync(new Uri(url).LocalPath, token);
			if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				throw new NotSupportedException("unsupported URL " + url);
			using (HttpResponseMessage resp = await client.GetAsync(url, token))
			{
				if (!resp.IsSuccessStatusCode)
					throw new HttpRequestException((int)resp.StatusCode + " " + resp.ReasonPhrase);
				return await resp.Content.ReadAsByteArrayAsync(token);
			}
		}

		public bool isDone { get { return task.IsCompleted; } }

		/// <summary>Null while running or on success; the failure's message otherwise.</summary>
		public string error
		{
			get
			{
				if (!task.IsCompleted)
					return null;
				if (task.IsCanceled)
					return "aborted";
				return task.IsFaulted ? task.Exception.GetBaseException().Message : null;
			}
		}

		/// <summary>The downloaded data; reading it waits for the download.</summary>
		public byte[] bytes
		{
			get
			{
				((IAsyncResult)task).AsyncWaitHandle.WaitOne();
				return task.IsCompletedSuccessfully ? task.Result : new byte[0];
			}
		}

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture { get { return new Texture2D { name = Path.GetFileName(url) }; } }

		public MovieTexture movie
		{
			get { return movieTexture ?? (movieTexture = new MovieTexture { name = Path.GetFileName(url) }); }
		}

		public void Dispose() { cancel.Cancel(); }
	}

	/// <summary>Form fields, sent url-encoded as Unity's WWWForm does.</summary>
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		public Hashtable headers
		{
			get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		public byte[] data
		{
			get
			{
				List<string> parts = new List<string>();
				foreach (KeyValuePair<string, string> f in fields)
					parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}
	}
}

// Stand-in for the UniWeb HTTP library (HTTP.Response): what a finished HTTP.Request received.
using System;
using System.Text;

namespace HTTP
{
	public class Response
	{
		/// <summary>HTTP status code; 0 when the request failed before a response arrived.</summary>
		public int status;
		public Headers headers = new Headers();
		public byte[] bytes;
		/// <summary>Set when the request failed (SocketException, TimeoutException, IOException, ...).</summary>
		public Exception exception;

		/// <summary>The body decoded as UTF-8.</summary>
		public string Text
		{
			get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); }
		}
	}
}

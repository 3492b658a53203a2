using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>HTTP.Request (the UniWeb stand-in) against local listeners.</summary>
public class HttpTests
{
	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		var port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	[Fact]
	public void PostReachesServerAndResponseComesBack()
	{
		var url = "http://127.0.0.1:" + FreePort() + "/";
		using var server = new HttpListener();
		server.Prefixes.Add(url);
		server.Start();
		string method = null, body = null, platform = null, type = null;
		var serve = Task.Run(() => {
			var c = server.GetContext();
			method = c.Request.HttpMethod;
			platform = c.Request.Headers["Platform"];
			type = c.Request.ContentType;
			body = new StreamReader(c.Request.InputStream).ReadToEnd();
			c.Response.StatusCode = 201;
			c.Response.ContentType = "application/json";
			c.Response.Headers["X-Authorization-Token"] = "tok";
			var b = Encoding.UTF8.GetBytes("{\"ok\":true}");
			c.Response.OutputStream.Write(b, 0, b.Length);
			c.Response.Close();
		});
		var r = new HTTP.Request("POST", url + "account/login");
		r.headers.Add("Content-Type", "application/json");
		r.headers.Add("Platform", "LinuxPlayer");
		r.bytes = Encoding.UTF8.GetBytes("{\"user\":\"a\"}");
		r.Send();
		Assert.True(SpinWait.SpinUntil(() => r.isDone, 10000));
		Assert.Null(r.exception);
		Assert.Equal(("POST", "{\"user\":\"a\"}", "LinuxPlayer", "application/json"), (method, body, platform, type));
		Assert.Equal(201, r.response.status);
		Assert.Equal("tok", r.response.headers.Get("X-Authorization-Token"));
		Assert.Equal("application/json", r.response.headers.Get("Content-Type"));
		Assert.Equal("{\"ok\":true}", r.response.Text);
	}

	/// <summary>Callback form: a refused connection reaches the callback on the main thread, from the loop, as the
	/// SocketException DataService maps to ERROR_NO_CONN.</summary>
	[Fact]
	public void RefusedConnectionReachesCallbackOnMainThread()
	{
		EngineHost.Reset();
		HTTP.Response res = null;
		int thread = -1;
		var r = new HTTP.Request("GET", "http://127.0.0.1:" + FreePort() + "/ping");
		r.Send(x => { res = x; thread = Environment.CurrentManagedThreadId; });
		for (var end = DateTime.Now.AddSeconds(10); res == null && DateTime.Now < end; Thread.Sleep(5))
			EngineHost.Frame();
		Assert.Equal(Environment.CurrentManagedThreadId, thread);
		Assert.IsType<SocketException>(res.exception);
	}
}

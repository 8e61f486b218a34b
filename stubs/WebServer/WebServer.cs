// Stand-in for the game's web server (the real one can't be had here): the crash log service that
// CrashReport posts to ("ServerUrl" pref + "/crashlogs/") and the information server that
// CrashReportUpload posts engine crash reports to (InformationServer + "/post_crash.jsp"), where
// DriftClubManager also posts chat reports (InformationServer + "/post_report.jsp").
// A loopback HTTP listener that records each posted form and answers as the game expects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class GameWebServer
{
	/// <summary>One form posted to the server: the request path and its decoded fields.</summary>
	public class Post
	{
		public string Path;
		public Dictionary<string, string> Fields = new Dictionary<string, string>();
	}

	static HttpListener listener;
	static readonly List<Post> posts = new List<Post>();

	/// <summary>While set, every request is answered with HTTP 500 and nothing is recorded.</summary>
	public static volatile bool Fail;

	/// <summary>Copy of the forms recorded so far, oldest first.</summary>
	public static List<Post> Posts
	{
		get { lock (posts) return new List<Post>(posts); }
	}

	/// <summary>Starts on the port from the GAME_WEB_PORT environment variable, 8087 when unset.</summary>
	public static string Start()
	{
		string s = Environment.GetEnvironmentVariable("GAME_WEB_PORT");
		return Start(string.IsNullOrEmpty(s) ? 8087 : int.Parse(s));
	}

	/// <summary>
	/// Starts listening on 127.0.0.1 (restarting if running; port 0 picks a free one), clears the records
	/// and Fail; returns "http://127.0.0.1:PORT" (no trailing slash).
	/// </summary>
	public static string Start(int port)
	{
		Stop();
		lock (posts) posts.Clear();
		Fail = false;
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		HttpListener l = new HttpListener();
		l.Prefixes.Add("http://127.0.0.1:" + port + "/");
		l.Start();
		listener = l;
		Thread t = new Thread(() => Serve(l));
		t.IsBackground = true;
		t.Start();
		return "http://127.0.0.1:" + port;
	}

	public static void Stop()
	{
		if (listener == null) return;
		listener.Close();
		listener = null;
	}

	static void Serve(HttpListener l)
	{
		while (true)
		{
			HttpListenerContext ctx;
			try { ctx = l.GetContext(); }
			catch (Exception) { return; } // closed by Stop
			try { Answer(ctx); }
			catch (Exception) { } // the client went away
		}
	}

	static void Answer(HttpListenerContext ctx)
	{
		string path = ctx.Request.Url.AbsolutePath;
		string body;
		using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
		int status = 200;
		string reply;
		if (Fail) { status = 500; reply = "Internal Server Error"; }
		else if (ctx.Request.HttpMethod != "POST" || (path != "/crashlogs/" && path != "/post_crash.jsp" && path != "/post_report.jsp")) { status = 404; reply = "Not Found"; }
		else
		{
			Post p = new Post { Path = path };
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
				p.Fields[key] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
			}
			lock (posts) posts.Add(p);
			reply = path != "/post_crash.jsp" ? "OK" : "{\"Error\":\"\",\"Message\":\"crash report received\"}";
		}
		byte[] bytes = Encoding.UTF8.GetBytes(reply);
		ctx.Response.StatusCode = status;
		ctx.Response.ContentType = path == "/post_crash.jsp" && status == 200 ? "application/json" : "text/plain";
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}
}

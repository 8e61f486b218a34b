// Stand-in for the Unity engine's WWW, WWWForm and AssetBundle (the engine can't be had here). An
// http(s) address must be on this machine (loopback): the request runs in the background, a GET, or a
// POST of the form as application/x-www-form-urlencoded. A file:// address is read at once. An asset
// bundle here is a text file naming the Resources path of its main asset. As in the engine, isDone turns
// true on the frame loop: at the start of the first Host.Frame after the request ended (or when a
// coroutine waiting on it resumes), never in the frame that made it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();

		public void AddField (string fieldName, string value)
		{
			fields.Add (new KeyValuePair<string, string> (fieldName, value));
		}
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds (20) };
		static readonly List<WWW> pending = new List<WWW> ();

		readonly Task task;
		volatile bool finished;
		bool done;
		byte[] m_Bytes;
		string m_Error;
		AssetBundle bundle;

		public WWW (string url) : this (url, null)
		{
		}

		public WWW (string url, WWWForm form)
		{
			Uri uri;
			if (url != null && url.StartsWith ("file://")) {
				string path = url.Substring (7);
				try {
					m_Bytes = File.ReadAllBytes (path);
				} catch (Exception) {
					m_Error = "Couldn't open file " + path;
				}
				finished = true;
			} else if (url == null || !Uri.TryCreate (url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")) {
				m_Error = "<url> malformed";
				finished = true;
			} else if (!uri.IsLoopback) {
				m_Error = "Cannot connect to destination host";
				finished = true;
			} else
				task = Task.Run (() => Fetch (uri, form));
			lock (pending)
				pending.Add (this);
		}

		async Task Fetch (Uri uri, WWWForm form)
		{
			try {
				HttpResponseMessage r = form == null
					? await client.GetAsync (uri)
					: await client.PostAsync (uri, new FormUrlEncodedContent (form.fields));
				m_Bytes = await r.Content.ReadAsByteArrayAsync ();
				if (!r.IsSuccessStatusCode)
					m_Error = (int) r.StatusCode + " " + r.ReasonPhrase;
			} catch (Exception e) {
				m_Error = e.Message;
			} finally {
				finished = true;
			}
		}

		// A coroutine that yields this waits for it: the frame blocks until the request ends (at most
		// 25 s at a time) so that runs do not depend on timing.
		internal bool WaitDone ()
		{
			if (!finished && task != null)
				task.Wait (TimeSpan.FromSeconds (25));
			if (finished && !done) {
				done = true;
				lock (pending)
					pending.Remove (this);
			}
			return done;
		}

		// Start of a frame: requests that have ended are done.
		internal static void Poll ()
		{
			WWW[] all;
			lock (pending)
				all = pending.ToArray ();
			foreach (WWW w in all)
				if (w.finished)
					w.WaitDone ();
		}

		internal static void Clear ()
		{
			lock (pending)
				pending.Clear ();
		}

		public bool isDone {
			get { return done; }
		}

		// null on success.
		public string error {
			get { return done ? m_Error : null; }
		}

		public string text {
			get { return done && m_Bytes != null ? Encoding.UTF8.GetString (m_Bytes) : ""; }
		}

		// The bundle in the downloaded file, or null before it is done or after an error.
		public AssetBundle assetBundle {
			get {
				if (!done || m_Error != null)
					return null;
				if (bundle == null)
					bundle = new AssetBundle (Resources.Load (text.Trim ()));
				return bundle;
			}
		}
	}

	public class AssetBundle : Object
	{
		Object main;

		internal AssetBundle (Object mainAsset)
		{
			main = mainAsset;
		}

		public Object mainAsset {
			get { return main; }
		}
	}
}

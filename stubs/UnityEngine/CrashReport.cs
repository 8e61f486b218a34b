// Stand-in for the Unity engine's CrashReport (the engine can't be had here): the reports of earlier
// crashes the engine keeps on the device; the host adds them with Host.QueueCrashReport.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class CrashReport
	{
		static readonly List<CrashReport> list = new List<CrashReport> ();

		public readonly DateTime time;
		public readonly string text;

		internal CrashReport (DateTime time, string text)
		{
			this.time = time;
			this.text = text;
		}

		internal static void Add (CrashReport r)
		{
			lock (list)
				list.Add (r);
		}

		public static CrashReport[] reports {
			get {
				lock (list)
					return list.ToArray ();
			}
		}

		public void Remove ()
		{
			lock (list)
				list.Remove (this);
		}

		public static void RemoveAll ()
		{
			lock (list)
				list.Clear ();
		}
	}
}

// Stand-in for the Unity engine's PlayerPrefs (the engine can't be had here): values by key in memory.
// Save keeps the current set as the one the next start finds (Host.Reset(true)).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object gate = new object ();
		static Dictionary<string, object> values = new Dictionary<string, object> ();
		static Dictionary<string, object> saved = new Dictionary<string, object> ();

		// A key holding another type gives the default.
		static T Get<T> (string key, T defaultValue)
		{
			lock (gate) {
				object v;
				return values.TryGetValue (key, out v) && v is T ? (T) v : defaultValue;
			}
		}

		static void Set (string key, object value)
		{
			lock (gate)
				values[key] = value;
		}

		public static string GetString (string key, string defaultValue = "") { return Get (key, defaultValue); }
		public static int GetInt (string key, int defaultValue = 0) { return Get (key, defaultValue); }
		public static float GetFloat (string key, float defaultValue = 0f) { return Get (key, defaultValue); }
		public static void SetString (string key, string value) { Set (key, value); }
		public static void SetInt (string key, int value) { Set (key, value); }
		public static void SetFloat (string key, float value) { Set (key, value); }

		public static bool HasKey (string key)
		{
			lock (gate)
				return values.ContainsKey (key);
		}

		public static void Save ()
		{
			lock (gate)
				saved = new Dictionary<string, object> (values);
		}

		internal static void Reset (bool keepSaved)
		{
			lock (gate) {
				if (!keepSaved)
					saved = new Dictionary<string, object> ();
				values = new Dictionary<string, object> (saved);
			}
		}
	}
}

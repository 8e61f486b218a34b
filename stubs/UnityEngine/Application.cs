// Stand-in for the Unity engine's Application, SystemInfo and Social (the engine can't be had here).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		public delegate void LogCallback (string condition, string stackTrace, LogType type);

		static readonly List<LogCallback> handlers = new List<LogCallback> ();
		internal static string levelName = "";

		public static string loadedLevelName {
			get { return levelName; }
		}

		// Same as Host.LoadLevel: at once.
		public static void LoadLevel (string name)
		{
			Host.LoadLevel (name);
		}

		// The system this runs on.
		public static RuntimePlatform platform {
			get {
				if (RuntimeInformation.IsOSPlatform (OSPlatform.Windows))
					return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform (OSPlatform.OSX))
					return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static bool isEditor {
			get { return Host.Editor; }
		}

		public static string dataPath {
			get { return Host.DataPath; }
		}

		// The engine version whose API this stand-in follows.
		public static string unityVersion {
			get { return "4.6.9f1"; }
		}

		public static bool runInBackground { get; set; }

		// Adds a handler for every log line (a handler given twice is held once); null removes them all.
		public static void RegisterLogCallback (LogCallback handler)
		{
			lock (handlers) {
				if (handler == null)
					handlers.Clear ();
				else if (!handlers.Contains (handler))
					handlers.Add (handler);
			}
		}

		internal static LogCallback[] Handlers ()
		{
			lock (handlers)
				return handlers.ToArray ();
		}

		internal static void Reset ()
		{
			RegisterLogCallback (null);
			levelName = "";
			runInBackground = false;
		}
	}

	public enum DeviceType
	{
		Desktop = 3
	}

	// The machine this runs on.
	public static class SystemInfo
	{
		public static string deviceModel {
			get { return RuntimeInformation.OSDescription + " " + RuntimeInformation.OSArchitecture; }
		}

		public static string deviceName {
			get { return Environment.MachineName; }
		}

		public static DeviceType deviceType {
			get { return DeviceType.Desktop; }
		}
	}

	// The platform's signed-in player; the host sets it (Social.localUser.authenticated / userName).
	public static class Social
	{
		static SocialPlatforms.LocalUser user = new SocialPlatforms.LocalUser ();

		public static SocialPlatforms.LocalUser localUser {
			get { return user; }
		}

		internal static void Reset ()
		{
			user = new SocialPlatforms.LocalUser ();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public class LocalUser
	{
		public bool authenticated;
		public string userName = "";
	}
}

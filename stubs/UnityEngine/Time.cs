// Stand-in for the Unity engine's Time (the engine can't be had here). Game time advances with
// Host.Frame; inside FixedUpdate deltaTime and time are the fixed step's, as in the engine.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now, fixedNow, levelStart;
		internal static float delta;
		internal static bool inFixed;
		internal static int frames;
		static Stopwatch clock = Stopwatch.StartNew ();

		public static float deltaTime {
			get { return inFixed ? fixedDeltaTime : delta; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		static double Now {
			get { return inFixed ? fixedNow : now; }
		}

		public static float time {
			get { return (float) Now; }
		}

		public static float timeSinceLevelLoad {
			get { return (float) (Now - levelStart); }
		}

		// Real seconds since the start (or the last Host.Reset).
		public static float realtimeSinceStartup {
			get { return (float) clock.Elapsed.TotalSeconds; }
		}

		public static float timeScale { get; set; } = 1f;

		internal static void Reset ()
		{
			now = fixedNow = levelStart = 0;
			delta = 0;
			inFixed = false;
			frames = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			clock = Stopwatch.StartNew ();
		}
	}
}

// Not part of the engine: the side of the engine stand-in that a host program (the example, the tests)
// drives in place of the engine's player loop.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public static class Host
	{
		// Echo every log line to stderr.
		public static bool Echo;

		static string DefaultDataPath ()
		{
			return AppContext.BaseDirectory.TrimEnd ('/', '\\');
		}

		// What Application.dataPath returns.
		public static string DataPath = DefaultDataPath ();

		// What Application.isEditor returns: false, as in a player, unless the host sets it.
		public static bool Editor;

		// One frame: Time advances by dt (times timeScale); then Start for scripts that have not had
		// it, FixedUpdate and a rigidbody step for every fixedDeltaTime of game time passed, Update,
		// due Invokes, coroutines, LateUpdate. Log lines written on other threads since the last frame
		// reach the log callbacks first, and web requests that have ended are done. A mouse press set
		// with SetMouse is seen in this frame only; after Start it sends OnMouseDown to the object whose
		// collider the main camera's ray through the mouse hits.
		public static void Frame (float dt = 0.02f)
		{
			Engine.mainThread = Thread.CurrentThread.ManagedThreadId;
			Debug.Flush ();
			WWW.Poll ();
			Time.frames++;
			Time.delta = dt * Time.timeScale;
			Time.now += Time.delta;
			Input.BeginFrame ();
			Engine.RunStarts ();
			RaycastHit hit;
			if (Input.GetMouseButtonDown (0) && Camera.main != null && Physics.Raycast (Camera.main.ScreenPointToRay (Input.mousePosition), out hit, float.PositiveInfinity))
				hit.collider.gameObject.SendMessage ("OnMouseDown", SendMessageOptions.DontRequireReceiver);
			while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6) {
				Time.fixedNow += Time.fixedDeltaTime;
				Time.inFixed = true;
				try {
					Engine.Broadcast ("FixedUpdate");
					Engine.StepBodies (Time.fixedDeltaTime);
				} finally {
					Time.inFixed = false;
				}
			}
			Engine.Broadcast ("Update");
			Engine.RunInvokes ();
			Engine.RunRoutines ();
			Engine.Broadcast ("LateUpdate");
			Input.EndFrame ();
		}

		// Frames of 0.02 s until that much time has passed.
		public static void Run (float seconds)
		{
			int n = (int) Math.Ceiling (seconds / 0.02 - 1e-4);
			for (int i = 0; i < n; i++)
				Frame (0.02f);
		}

		// At once: destroys every root object not kept with DontDestroyOnLoad, sets
		// Application.loadedLevelName, restarts timeSinceLevelLoad and sends OnLevelWasLoaded(level) to
		// the scripts left (levels are numbered in the order first loaded, from 0).
		public static void LoadLevel (string name)
		{
			foreach (GameObject g in Engine.objects.ToArray ())
				if (!g.destroyed && g.transform.par == null && !g.keepOnLoad && !g.isAsset)
					Object.Destroy (g);
			int level = Engine.levels.IndexOf (name);
			if (level < 0) {
				Engine.levels.Add (name);
				level = Engine.levels.Count - 1;
			}
			Application.levelName = name;
			Time.levelStart = Time.now;
			foreach (Component c in Engine.components.ToArray ())
				if (c is MonoBehaviour && !c.destroyed && c.go.Live)
					Messages.Call (c, "OnLevelWasLoaded", level, true, true);
		}

		// What Resources.Load(path) returns; it replaces only an asset of its own type stored under that
		// path, as the engine keeps a material and a texture of one name side by side. A GameObject
		// stored here (or a component's GameObject) leaves the scene and becomes a prefab: no messages,
		// not found by Find; Instantiate copies it into the scene.
		public static void StoreAsset (string path, Object o)
		{
			List<Object> stored;
			if (!Resources.assets.TryGetValue (path, out stored))
				Resources.assets[path] = stored = new List<Object> ();
			int same = stored.FindIndex (a => a.GetType () == o.GetType ());
			if (same < 0)
				stored.Add (o);
			else
				stored[same] = o;
			GameObject go = Engine.GameObjectOf (o);
			if (go != null) {
				go.isAsset = true;
				Engine.RefreshTree (go);
			}
		}

		// Adds an engine crash report (UnityEngine.CrashReport.reports), dated now.
		public static void QueueCrashReport (string text)
		{
			CrashReport.Add (new CrashReport (DateTime.Now, text));
		}

		// Input.mousePosition; pressing the left button (leftDown after it was up) makes
		// Input.GetMouseButtonDown(0) true during the next frame.
		public static void SetMouse (Vector3 pos, bool leftDown)
		{
			Input.Set (pos, leftDown);
		}

		// SendMessage(method[, arg], DontRequireReceiver) to every active GameObject of the scene.
		public static void Broadcast (string method, object arg = null)
		{
			foreach (GameObject g in Engine.objects.ToArray ())
				if (g.InScene ())
					g.Deliver (method, arg, arg != null);
		}

		// Clears the scene (no messages are sent; every object left compares equal to null), coroutines,
		// Invokes, Time, stored assets, shaders, layers, prefs (keepSavedPrefs: back to what
		// PlayerPrefs.Save stored, as after a restart), log callbacks, crash reports, mouse,
		// Social.localUser, level name, DataPath and Editor.
		public static void Reset (bool keepSavedPrefs = false)
		{
			Engine.mainThread = Thread.CurrentThread.ManagedThreadId;
			Engine.Clear ();
			WWW.Clear ();
			Time.Reset ();
			Resources.assets.Clear ();
			Shader.Clear ();
			LayerMask.Clear ();
			PlayerPrefs.Reset (keepSavedPrefs);
			Debug.Clear ();
			Application.Reset ();
			CrashReport.RemoveAll ();
			Input.Reset ();
			Social.Reset ();
			DataPath = DefaultDataPath ();
			Editor = false;
		}
	}
}

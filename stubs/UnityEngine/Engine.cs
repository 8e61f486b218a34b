// Stand-in for the Unity engine's scene and script runtime (the engine can't be had here): the objects
// of the scene, the messages sent to scripts, coroutines and delayed calls. Host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	internal static class Engine
	{
		internal sealed class Invocation
		{
			internal readonly MonoBehaviour owner;
			internal readonly string method;
			internal readonly double at;
			internal readonly int frame;

			internal Invocation (MonoBehaviour owner, string method, double at, int frame)
			{
				this.owner = owner;
				this.method = method;
				this.at = at;
				this.frame = frame;
			}
		}

		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Component> components = new List<Component> ();
		internal static readonly List<Coroutine> routines = new List<Coroutine> ();
		internal static readonly List<Invocation> invokes = new List<Invocation> ();
		internal static readonly List<string> levels = new List<string> ();
		internal static int mainThread = Thread.CurrentThread.ManagedThreadId;

		internal static GameObject GameObjectOf (Object o)
		{
			GameObject go = o as GameObject;
			if ((object) go != null)
				return go;
			Component c = o as Component;
			return (object) c != null ? c.gameObject : null;
		}

		// The object and all its descendants, depth first.
		internal static List<GameObject> Tree (GameObject root)
		{
			List<GameObject> list = new List<GameObject> ();
			Collect (root.transform, list);
			return list;
		}

		static void Collect (Transform t, List<GameObject> list)
		{
			list.Add (t.gameObject);
			foreach (Transform k in t.kids)
				Collect (k, list);
		}

		// Sends what a change of activity calls for: Awake the first time the object is active in the
		// scene, OnEnable / OnDisable when a behaviour starts or stops being enabled and active, and
		// ends the coroutines of an inactive script.
		internal static void Refresh (Component c)
		{
			if (c.destroyed || c.dying || c.go == null)
				return;
			bool active = c.go.Live;
			if (active && !c.awoken) {
				c.awoken = true;
				Messages.Send (c, "Awake");
				if (c.destroyed || c.dying)
					return;
				active = c.go.Live;
			}
			Behaviour b = c as Behaviour;
			if (b != null) {
				bool live = active && b.m_Enabled;
				if (live != b.live) {
					b.live = live;
					Messages.Send (b, live ? "OnEnable" : "OnDisable");
				}
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (!active && (object) mb != null)
				StopRoutines (mb);
		}

		internal static void RefreshTree (GameObject root)
		{
			List<Component> list = new List<Component> ();
			foreach (GameObject g in Tree (root))
				list.AddRange (g.comps);
			foreach (Component c in list)
				Refresh (c);
		}

		internal static void Destroy (Object obj)
		{
			if (obj == null || obj.dying)
				return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go == null && comp == null) {
				obj.destroyed = true;
				return;
			}
			if (comp is Transform) {
				Debug.LogError ("Can't destroy Transform component of '" + comp.name + "'.", comp);
				return;
			}
			List<GameObject> tree = go != null ? Tree (go) : new List<GameObject> ();
			List<Component> list = new List<Component> ();
			if (go != null) {
				foreach (GameObject g in tree) {
					g.dying = true;
					list.AddRange (g.comps);
				}
			} else
				list.Add (comp);
			foreach (Component c in list)
				c.dying = true;
			foreach (Component c in list) {
				Behaviour b = c as Behaviour;
				if (b != null && b.live) {
					b.live = false;
					Messages.Send (b, "OnDisable");
				}
			}
			foreach (Component c in list)
				if (c.awoken)
					Messages.Send (c, "OnDestroy");
			foreach (Component c in list) {
				c.destroyed = true;
				components.Remove (c);
				c.go.comps.Remove (c);
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object) mb != null)
					StopRoutines (mb);
			}
			foreach (GameObject g in tree) {
				g.destroyed = true;
				objects.Remove (g);
			}
			if ((object) go != null && go.transform.par != null) {
				go.transform.par.kids.Remove (go.transform);
				go.transform.par = null;
			}
		}

		internal static Object FindObjectOfType (Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType (c) && c.go.Live)
					return c;
			return null;
		}

		internal static GameObject Find (string path)
		{
			bool rooted = path.StartsWith ("/");
			string[] parts = path.TrimStart ('/').Split ('/');
			foreach (GameObject g in objects) {
				if (!g.Live)
					continue;
				Transform t = g.transform;
				bool ok = true;
				for (int i = parts.Length - 1; i >= 0 && ok; i--) {
					ok = t != null && t.gameObject.name == parts[i];
					if (ok && i > 0)
						t = t.par;
				}
				if (ok && (!rooted || t.par == null))
					return g;
			}
			return null;
		}

		static bool Alive (MonoBehaviour mb)
		{
			return !mb.destroyed && mb.go != null && mb.go.Live;
		}

		internal static Coroutine StartRoutine (MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null)
				return null;
			if (!Alive (owner)) {
				Debug.LogError ("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!", owner);
				return null;
			}
			Coroutine co = new Coroutine ();
			co.owner = owner;
			co.routine = routine;
			co.method = method;
			routines.Add (co);
			Step (co);
			return co;
		}

		static void Step (Coroutine co)
		{
			bool more;
			try {
				more = co.routine.MoveNext ();
			} catch (Exception e) {
				co.done = true;
				Debug.LogException (e);
				return;
			}
			if (!more) {
				co.done = true;
				return;
			}
			object y = co.routine.Current;
			co.waitFrame = Time.frames;
			co.waitUntil = 0;
			co.waitOn = null;
			if (y is WaitForSeconds)
				co.waitUntil = Time.now + ((WaitForSeconds) y).seconds;
			else if (y is Coroutine || y is WWW)
				co.waitOn = y;
			else if (y is IEnumerator)
				co.waitOn = StartRoutine (co.owner, (IEnumerator) y, null);
		}

		// A later frame than the one given, and that game time reached.
		static bool Due (int frame, double at)
		{
			return Time.frames > frame && Time.now + 1e-6 >= at;
		}

		static bool Ready (Coroutine co)
		{
			if (!Due (co.waitFrame, co.waitUntil))
				return false;
			Coroutine inner = co.waitOn as Coroutine;
			if (inner != null)
				return inner.done;
			WWW www = co.waitOn as WWW;
			if (www != null)
				return www.WaitDone ();
			return true;
		}

		// The script's coroutines, or those of them that match.
		internal static void StopRoutines (MonoBehaviour mb, Func<Coroutine, bool> match = null)
		{
			foreach (Coroutine c in routines)
				if (c.owner == (object) mb && (match == null || match (c)))
					c.done = true;
		}

		internal static void RunRoutines ()
		{
			foreach (Coroutine co in routines.ToArray ()) {
				if (co.done)
					continue;
				if (!Alive (co.owner)) {
					co.done = true;
					continue;
				}
				if (Ready (co))
					Step (co);
			}
			routines.RemoveAll (c => c.done);
		}

		internal static void RunInvokes ()
		{
			foreach (Invocation inv in invokes.ToArray ()) {
				if (!Due (inv.frame, inv.at))
					continue;
				invokes.Remove (inv);
				if (inv.owner.destroyed)
					continue;
				if (!Messages.Call (inv.owner, inv.method, null, false, true))
					Debug.LogError ("Trying to Invoke method: " + inv.owner.GetType ().Name + "." + inv.method + " couldn't be called.", inv.owner);
			}
		}

		// Start, once, for every enabled script of an active object that has not had it.
		internal static void RunStarts ()
		{
			foreach (Component c in components.ToArray ()) {
				MonoBehaviour b = c as MonoBehaviour;
				if ((object) b == null || b.started || !b.live || b.destroyed)
					continue;
				b.started = true;
				Messages.Send (b, "Start");
			}
		}

		// Update, FixedUpdate, LateUpdate: every started, enabled script of an active object.
		internal static void Broadcast (string message)
		{
			foreach (Component c in components.ToArray ()) {
				MonoBehaviour b = c as MonoBehaviour;
				if ((object) b != null && b.started && b.live && !b.destroyed)
					Messages.Send (b, message);
			}
		}

		internal static void StepBodies (float dt)
		{
			foreach (Component c in components.ToArray ()) {
				Rigidbody rb = c as Rigidbody;
				if ((object) rb != null && !rb.destroyed && rb.go.Live)
					rb.Step (dt);
			}
		}

		internal static void Clear ()
		{
			foreach (GameObject g in objects)
				g.destroyed = true;
			foreach (Component c in components)
				c.destroyed = true;
			foreach (Coroutine c in routines)
				c.done = true;
			objects.Clear ();
			components.Clear ();
			routines.Clear ();
			invokes.Clear ();
			levels.Clear ();
		}
	}

	// Finds and calls script methods by name, as the engine's messages do: any visibility, declared in
	// the class or a base class. An exception thrown by the method is logged (LogType.Exception) and
	// goes no further; a method returning IEnumerator is started as a coroutine.
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, List<MethodInfo>>> cache = new Dictionary<Type, Dictionary<string, List<MethodInfo>>> ();

		static List<MethodInfo> Methods (Type type, string name)
		{
			Dictionary<string, List<MethodInfo>> byName;
			lock (cache) {
				if (!cache.TryGetValue (type, out byName)) {
					byName = new Dictionary<string, List<MethodInfo>> ();
					for (Type t = type; t != null && t != typeof (object); t = t.BaseType)
						foreach (MethodInfo m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
							if (m.IsGenericMethodDefinition || m.GetParameters ().Length > 1)
								continue;
							List<MethodInfo> list;
							if (!byName.TryGetValue (m.Name, out list))
								byName[m.Name] = list = new List<MethodInfo> ();
							list.Add (m);
						}
					cache[type] = byName;
				}
			}
			List<MethodInfo> found;
			return byName.TryGetValue (name, out found) ? found : null;
		}

		// The most derived method of that name with that many parameters (0 or 1), or null.
		internal static MethodInfo Find (Type type, string name, int parameters)
		{
			List<MethodInfo> list = Methods (type, name);
			if (list != null)
				foreach (MethodInfo m in list)
					if (m.GetParameters ().Length == parameters)
						return m;
			return null;
		}

		internal static void Send (Component target, string name)
		{
			Call (target, name, null, false, true);
		}

		// exact: only a method taking the argument (or none, without one) is called; otherwise one with
		// the other count will do (an argument is dropped, a missing one is passed as null / default).
		internal static bool Call (Component target, string name, object arg, bool hasArg, bool exact)
		{
			MethodInfo m = Find (target.GetType (), name, hasArg ? 1 : 0);
			if (m == null && !exact)
				m = Find (target.GetType (), name, hasArg ? 0 : 1);
			if (m == null)
				return false;
			object[] args = null;
			ParameterInfo[] ps = m.GetParameters ();
			if (ps.Length == 1) {
				Type pt = ps[0].ParameterType;
				args = new object[] { arg == null && pt.IsValueType ? Activator.CreateInstance (pt) : arg };
			}
			try {
				IEnumerator routine = m.Invoke (target, args) as IEnumerator;
				MonoBehaviour mb = target as MonoBehaviour;
				if (routine != null && (object) mb != null)
					mb.StartCoroutine (routine);
			} catch (TargetInvocationException e) {
				Debug.LogException (e.InnerException ?? e);
			} catch (Exception e) {
				Debug.LogException (e);
			}
			return true;
		}
	}
}

// Stand-in for the Unity engine's GameObject (the engine can't be had here): a named node of the scene
// holding a Transform and other components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component> ();
		readonly Transform m_Transform;
		internal bool m_Active = true;
		internal bool isAsset;     // stored with Host.StoreAsset: a prefab, not part of the scene
		internal bool keepOnLoad;  // DontDestroyOnLoad

		public int layer;

		public GameObject (string name)
		{
			this.name = name;
			m_Transform = new Transform ();
			Attach (m_Transform);
			Engine.objects.Add (this);
		}

		public Transform transform {
			get { return m_Transform; }
		}

		public GameObject gameObject {
			get { return this; }
		}

		internal void Attach (Component c)
		{
			c.go = this;
			comps.Add (c);
			Engine.components.Add (c);
		}

		// In the scene: neither destroyed nor under a stored asset.
		internal bool InScene ()
		{
			if (destroyed)
				return false;
			for (Transform t = m_Transform; t != null; t = t.par)
				if (t.gameObject.isAsset)
					return false;
			return true;
		}

		public bool activeSelf {
			get { return m_Active; }
		}

		public bool activeInHierarchy {
			get { return m_Active && (m_Transform.par == null || m_Transform.par.gameObject.activeInHierarchy); }
		}

		// Active and in the scene: what gets messages, runs and is found.
		internal bool Live {
			get { return activeInHierarchy && InScene (); }
		}

		public void SetActive (bool value)
		{
			if (m_Active == value)
				return;
			m_Active = value;
			Engine.RefreshTree (this);
		}

		public void SetActiveRecursively (bool state)
		{
			foreach (GameObject g in Engine.Tree (this))
				g.m_Active = state;
			Engine.RefreshTree (this);
		}

		public T AddComponent<T> () where T : Component
		{
			return (T) AddComponent (typeof (T));
		}

		// Adds the components its RequireComponent attributes name first; Awake (and OnEnable) run before
		// this returns when the object is active; on an inactive object they wait for its activation.
		public Component AddComponent (Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes (typeof (RequireComponent), true))
				if (GetComponent (rc.required) == null)
					AddComponent (rc.required);
			Component c = (Component) Activator.CreateInstance (componentType, true);
			Attach (c);
			Engine.Refresh (c);
			return c;
		}

		// Subclasses and interfaces match too.
		public Component GetComponent (Type type)
		{
			foreach (Component c in comps)
				if (!c.destroyed && type.IsInstanceOfType (c))
					return c;
			return null;
		}

		public T GetComponent<T> ()
		{
			return (T) (object) GetComponent (typeof (T));
		}

		// By class name (or the name of a base class).
		public Component GetComponent (string type)
		{
			foreach (Component c in comps)
				for (Type t = c.GetType (); t != null && !c.destroyed; t = t.BaseType)
					if (t.Name == type)
						return c;
			return null;
		}

		public T[] GetComponents<T> ()
		{
			List<T> list = new List<T> ();
			foreach (Component c in comps)
				if (!c.destroyed && c is T)
					list.Add ((T) (object) c);
			return list.ToArray ();
		}

		// Depth first from this object; only active objects are searched.
		public T GetComponentInChildren<T> ()
		{
			foreach (GameObject g in Engine.Tree (this))
				if (g.activeInHierarchy) {
					Component c = g.GetComponent (typeof (T));
					if (c != null)
						return (T) (object) c;
				}
			return default (T);
		}

		public T[] GetComponentsInChildren<T> ()
		{
			List<T> list = new List<T> ();
			foreach (GameObject g in Engine.Tree (this))
				if (g.activeInHierarchy)
					list.AddRange (g.GetComponents<T> ());
			return list.ToArray ();
		}

		public Collider collider { get { return GetComponent<Collider> (); } }
		public Renderer renderer { get { return GetComponent<Renderer> (); } }

		// Calls the method of that name (any visibility, 0 or 1 parameter) on every script of this
		// object; inactive objects get nothing. Without a receiver an error is logged unless
		// DontRequireReceiver.
		public void SendMessage (string methodName)
		{
			Send (methodName, null, false, SendMessageOptions.RequireReceiver, false);
		}

		public void SendMessage (string methodName, object value)
		{
			Send (methodName, value, true, SendMessageOptions.RequireReceiver, false);
		}

		public void SendMessage (string methodName, object value, SendMessageOptions options)
		{
			Send (methodName, value, true, options, false);
		}

		public void SendMessage (string methodName, SendMessageOptions options)
		{
			Send (methodName, null, false, options, false);
		}

		// upwards: on this object and every ancestor (Component.SendMessageUpwards).
		internal void Send (string methodName, object value, bool hasArg, SendMessageOptions options, bool upwards)
		{
			bool received = false;
			for (Transform t = m_Transform; t != null; t = upwards ? t.par : null)
				received |= t.gameObject.Deliver (methodName, value, hasArg);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!", this);
		}

		internal bool Deliver (string methodName, object value, bool hasArg)
		{
			if (destroyed || !activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in comps.ToArray ())
				if (c is MonoBehaviour && !c.destroyed)
					received |= Messages.Call (c, methodName, value, hasArg, false);
			return received;
		}

		// Any active object of the scene by name, or by a path of names ("a/b" is an object b whose
		// parent is a; "/a" must be a root).
		public static GameObject Find (string name)
		{
			return Engine.Find (name);
		}
	}
}

// Stand-in for the Unity engine's Component and Behaviour (the engine can't be had here).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject {
			get { return go; }
		}

		public Transform transform {
			get { return go != null ? go.transform : null; }
		}

		// The GameObject's name.
		public override string name {
			get { return go != null ? go.name : base.name; }
			set {
				if (go != null)
					go.name = value;
				else
					base.name = value;
			}
		}

		public Component GetComponent (Type type) { return go.GetComponent (type); }
		public T GetComponent<T> () { return go.GetComponent<T> (); }
		public Component GetComponent (string type) { return go.GetComponent (type); }
		public T[] GetComponents<T> () { return go.GetComponents<T> (); }
		public T GetComponentInChildren<T> () { return go.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) { return go.GetComponentsInChildren<T> (includeInactive); }

		public Collider collider { get { return go.collider; } }
		public Renderer renderer { get { return go.renderer; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public AudioSource audio { get { return go.audio; } }
		public Animation animation { get { return go.animation; } }

		public void SendMessage (string methodName) { go.SendMessage (methodName); }
		public void SendMessage (string methodName, object value) { go.SendMessage (methodName, value); }
		public void SendMessage (string methodName, object value, SendMessageOptions options) { go.SendMessage (methodName, value, options); }
		public void SendMessage (string methodName, SendMessageOptions options) { go.SendMessage (methodName, options); }
		public void SendMessageUpwards (string methodName) { go.SendMessageUpwards (methodName); }
		public void SendMessageUpwards (string methodName, object value) { go.SendMessageUpwards (methodName, value); }
		public void SendMessageUpwards (string methodName, object value, SendMessageOptions options) { go.SendMessageUpwards (methodName, value, options); }
		public void SendMessageUpwards (string methodName, SendMessageOptions options) { go.SendMessageUpwards (methodName, options); }
	}

	// A component that can be switched on and off: OnEnable / OnDisable follow enabled and the activity
	// of the object.
	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool live;     // OnEnable sent, OnDisable not yet
		internal bool started;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				Engine.Refresh (this);
			}
		}
	}
}

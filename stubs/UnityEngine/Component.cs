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

		public T GetComponent<T> () { return go.GetComponent<T> (); }
		public Component GetComponent (string type) { return go.GetComponent (type); }
		public T[] GetComponents<T> () { return go.GetComponents<T> (); }
		public T GetComponentInChildren<T> () { return go.GetComponentInChildren<T> (); }
		public T[] GetComponentsInChildren<T> () { return go.GetComponentsInChildren<T> (); }

		public Collider collider { get { return go.GetComponent<Collider> (); } }
		public Renderer renderer { get { return go.GetComponent<Renderer> (); } }
		public Rigidbody rigidbody { get { return go.GetComponent<Rigidbody> (); } }
		public AudioSource audio { get { return go.GetComponent<AudioSource> (); } }
		public Animation animation { get { return go.GetComponent<Animation> (); } }

		public void SendMessage (string methodName) { go.SendMessage (methodName); }
		public void SendMessage (string methodName, object value) { go.SendMessage (methodName, value); }

		// The same on this object and every ancestor.
		public void SendMessageUpwards (string methodName)
		{
			go.Send (methodName, null, false, SendMessageOptions.RequireReceiver, true);
		}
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

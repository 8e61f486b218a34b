// Stand-in for the Unity engine's Object, the base of everything the engine owns (the engine can't be
// had here). A destroyed object compares equal to null and is false as a bool, as in the engine.
using System;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = "";
		internal bool destroyed;
		internal bool dying;

		public virtual string name {
			get { return m_Name; }
			set { m_Name = value; }
		}

		// Takes effect at once: from here on the object compares equal to null, a GameObject leaves its
		// parent, and its scripts get OnDisable and OnDestroy.
		public static void Destroy (Object obj)
		{
			Engine.Destroy (obj);
		}

		// The root of the object's GameObject survives Host.LoadLevel / Application.LoadLevel.
		public static void DontDestroyOnLoad (Object target)
		{
			GameObject go = Engine.GameObjectOf (target);
			if (go != null)
				go.transform.Root ().gameObject.keepOnLoad = true;
		}

		// A GameObject (or a component's GameObject) is copied with all its components and children;
		// fields that pointed into the original hierarchy point at the copies. The copy is a root object
		// named "<name>(Clone)", and its scripts get Awake / OnEnable before this returns.
		public static Object Instantiate (Object original)
		{
			return Cloner.Instantiate (original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate (original, true, position, rotation);
		}

		// The first component of that type on an active GameObject of the scene, or null.
		public static Object FindObjectOfType (Type type)
		{
			return Engine.FindObjectOfType (type);
		}

		public static T FindObjectOfType<T> () where T : Object
		{
			return (T) Engine.FindObjectOfType (typeof (T));
		}

		internal Object ShallowCopy ()
		{
			Object o = (Object) MemberwiseClone ();
			o.destroyed = false;
			o.dying = false;
			return o;
		}

		static bool IsNull (Object o)
		{
			return (object) o == null || o.destroyed;
		}

		public static bool operator == (Object a, Object b)
		{
			bool an = IsNull (a), bn = IsNull (b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool (Object exists)
		{
			return !IsNull (exists);
		}

		public override bool Equals (object other)
		{
			if (other != null && !(other is Object))
				return false;
			return this == (Object) other;
		}

		public override int GetHashCode ()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode (this);
		}

		public override string ToString ()
		{
			return destroyed ? "null" : name + " (" + GetType ().FullName + ")";
		}
	}
}

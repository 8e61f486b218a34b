// Stand-in for the Unity engine's Resources (the engine can't be had here): the assets the host stored
// with Host.StoreAsset, by path. A path nothing was stored under gives null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object> ();

		public static Object Load (string path)
		{
			return Load (path, typeof (Object));
		}

		// The stored object when it is of that type; for a component type, that component of the stored
		// GameObject; for GameObject, the stored component's GameObject.
		public static Object Load (string path, Type systemTypeInstance)
		{
			Object o;
			if (path == null || !assets.TryGetValue (path, out o) || o == null)
				return null;
			if (systemTypeInstance.IsInstanceOfType (o))
				return o;
			GameObject go = Engine.GameObjectOf (o);
			if (go == null)
				return null;
			if (systemTypeInstance == typeof (GameObject))
				return go;
			return typeof (Component).IsAssignableFrom (systemTypeInstance) ? go.GetComponent (systemTypeInstance) : null;
		}

		public static T Load<T> (string path) where T : Object
		{
			return (T) Load (path, typeof (T));
		}
	}
}

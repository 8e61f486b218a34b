// Stand-in for the Unity engine's Resources (the engine can't be had here): the assets the host stored
// with Host.StoreAsset, by path and type. A path nothing was stored under gives null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		// Per path, one asset of each type, in the order they were first stored.
		internal static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>> ();

		public static Object Load (string path)
		{
			return Load (path, typeof (Object));
		}

		// The stored object of that type; else, for a component type, that component of a stored
		// GameObject; for GameObject, a stored component's GameObject.
		public static Object Load (string path, Type systemTypeInstance)
		{
			List<Object> stored;
			if (path == null || !assets.TryGetValue (path, out stored))
				return null;
			Object found = stored.Find (o => systemTypeInstance.IsInstanceOfType (o));
			if (found != null)
				return found;
			foreach (Object o in stored) {
				GameObject go = Engine.GameObjectOf (o);
				if (go == null)
					continue;
				if (systemTypeInstance == typeof (GameObject))
					return go;
				Object c = typeof (Component).IsAssignableFrom (systemTypeInstance) ? go.GetComponent (systemTypeInstance) : null;
				if (c != null)
					return c;
			}
			return null;
		}

		public static T Load<T> (string path) where T : Object
		{
			return (T) Load (path, typeof (T));
		}
	}
}

// Stand-in for the Unity engine's ScriptableObject (the engine can't be had here): a data object that
// lives outside the scene.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance (Type type)
		{
			return (ScriptableObject) Activator.CreateInstance (type, true);
		}
	}
}

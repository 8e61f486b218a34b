// Stand-in for the Unity engine's script attributes (the engine can't be had here).
using System;

namespace UnityEngine
{
	// Only an editor hint.
	[AttributeUsage (AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	// AddComponent adds the named component first when the object lacks it.
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type required;

		public RequireComponent (Type requiredComponent)
		{
			required = requiredComponent;
		}
	}

	// Only an editor menu entry.
	[AttributeUsage (AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu (string menuName)
		{
		}
	}

	// Marks a method the networking layer may call remotely by name.
	[AttributeUsage (AttributeTargets.Method)]
	public sealed class RPC : Attribute
	{
	}
}

// Stand-in for the Unity engine's script attributes (the engine can't be had here).
using System;

namespace UnityEngine
{
	// Only an editor hint.
	[AttributeUsage (AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	// AddComponent adds the named components first when the object lacks them.
	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;
		public Type m_Type2;

		public RequireComponent (Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}

		public RequireComponent (Type requiredComponent, Type requiredComponent2)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
		}

		public RequireComponent (Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
			m_Type2 = requiredComponent3;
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

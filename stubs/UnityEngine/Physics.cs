// Stand-in for the Unity engine's physics (the engine can't be had here): ray casts against box
// colliders, and rigidbodies that move by their velocity each fixed step. No gravity, no contacts.
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal float m_Distance;

		public Collider collider { get { return m_Collider; } }
	}

	public static class Physics
	{
		const int IgnoreRaycastLayer = 2;

		// The nearest enabled collider of an active object, not on the "Ignore Raycast" layer, that the
		// ray enters within distance; a ray starting inside a collider does not hit it.
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit ();
			Vector3 dir = ray.direction; // a unit vector
			bool hit = false;
			foreach (Component c in Engine.components.ToArray ()) {
				Collider col = c as Collider;
				if ((object) col == null || col.destroyed || !col.enabled || !col.go.Live || col.go.layer == IgnoreRaycastLayer)
					continue;
				float d;
				if (col.Raycast (ray.origin, dir, distance, out d) && (!hit || d < hitInfo.m_Distance)) {
					hit = true;
					hitInfo.m_Collider = col;
					hitInfo.m_Distance = d;
				}
			}
			return hit;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;

		// Distance along the unit direction where the ray enters this collider.
		internal virtual bool Raycast (Vector3 origin, Vector3 dir, float max, out float distance)
		{
			distance = 0;
			return false;
		}
	}

	// A unit cube around the object's position, turned and scaled with it.
	public class BoxCollider : Collider
	{
		internal override bool Raycast (Vector3 origin, Vector3 dir, float max, out float distance)
		{
			distance = 0;
			// In the box's own space the ray keeps the same parameter t.
			Vector3 o = transform.InverseTransformPoint (origin);
			Vector3 d = Transform.Div (Quaternion.Inverse (transform.rotation) * dir, transform.lossyScale);
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
			const float h = 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs (ds[i]) < 1e-9f) {
					if (Math.Abs (os[i]) > h)
						return false;
					continue;
				}
				float t1 = (-h - os[i]) / ds[i], t2 = (h - os[i]) / ds[i];
				tmin = Math.Max (tmin, Math.Min (t1, t2));
				tmax = Math.Min (tmax, Math.Max (t1, t2));
			}
			if (tmax < tmin || tmin < 0 || tmin > max)
				return false;
			distance = tmin;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		[NonSerialized] public Vector3 velocity;
		[NonSerialized] public Vector3 angularVelocity; // radians per second, world axes

		public Vector3 position {
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation {
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		// A mass of 1: Force and Acceleration act over one fixed step, Impulse and VelocityChange at once.
		public void AddForce (Vector3 force, ForceMode mode)
		{
			velocity += Scaled (force, mode);
		}

		public void AddTorque (Vector3 torque, ForceMode mode)
		{
			angularVelocity += Scaled (torque, mode);
		}

		static Vector3 Scaled (Vector3 v, ForceMode mode)
		{
			return mode == ForceMode.Force || mode == ForceMode.Acceleration ? v * Time.fixedDeltaTime : v;
		}

		internal void Step (float dt)
		{
			position += velocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0)
				rotation = Quaternion.AngleAxisRad (w * dt, angularVelocity / w) * rotation;
		}
	}

	// The project's layers: the engine's built-in ones, and any other name gets the next free user
	// layer (8..31) the first time it is asked for.
	public struct LayerMask
	{
		static readonly System.Collections.Generic.List<string> layers = new System.Collections.Generic.List<string> ();

		public static int NameToLayer (string layerName)
		{
			switch (layerName) {
			case "Default": return 0;
			case "TransparentFX": return 1;
			case "Ignore Raycast": return 2;
			case "Water": return 4;
			case "UI": return 5;
			}
			lock (layers) {
				int i = layers.IndexOf (layerName);
				if (i < 0) {
					if (layers.Count >= 24)
						return -1;
					layers.Add (layerName);
					i = layers.Count - 1;
				}
				return 8 + i;
			}
		}

		internal static void Clear ()
		{
			lock (layers)
				layers.Clear ();
		}
	}
}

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
		internal Vector3 m_Point;
		internal float m_Distance;

		public Collider collider { get { return m_Collider; } }
		public Vector3 point { get { return m_Point; } }
		public float distance { get { return m_Distance; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast"

		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast (ray, out hitInfo, distance, DefaultRaycastLayers);
		}

		// The nearest enabled collider of an active object on a layer of layerMask that the ray enters
		// within distance; a ray starting inside a collider does not hit it.
		public static bool Raycast (Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit ();
			Vector3 dir = ray.direction.normalized;
			bool hit = false;
			foreach (Component c in Engine.components.ToArray ()) {
				Collider col = c as Collider;
				if ((object) col == null || col.destroyed || !col.enabled || !col.go.activeInHierarchy || !col.go.InScene ())
					continue;
				if ((layerMask & (1 << col.go.layer)) == 0)
					continue;
				float d;
				if (col.Raycast (ray.origin, dir, distance, out d) && (!hit || d < hitInfo.m_Distance)) {
					hit = true;
					hitInfo.m_Collider = col;
					hitInfo.m_Distance = d;
					hitInfo.m_Point = ray.origin + dir * d;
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

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Raycast (Vector3 origin, Vector3 dir, float max, out float distance)
		{
			distance = 0;
			Quaternion inv = Quaternion.Inverse (transform.rotation);
			Vector3 s = transform.lossyScale;
			// In the box's own space the ray keeps the same parameter t.
			Vector3 o = Transform.Div (inv * (origin - transform.position), s) - center;
			Vector3 d = Transform.Div (inv * dir, s);
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { size.x / 2, size.y / 2, size.z / 2 };
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++) {
				if (Math.Abs (ds[i]) < 1e-9f) {
					if (Math.Abs (os[i]) > hs[i])
						return false;
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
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

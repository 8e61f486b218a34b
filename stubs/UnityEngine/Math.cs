// Stand-in for the Unity engine's math types (Vector2, Vector3, Quaternion, Mathf, Color, Color32, Random,
// Ray); the engine can't be had here. Same conventions as the engine: left-handed, degrees, Euler angles
// applied Z, then X, then Y.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2 (0, 0); } }
		public static Vector2 one { get { return new Vector2 (1, 1); } }

		// Multiplies component by component.
		public static Vector2 Scale (Vector2 a, Vector2 b)
		{
			return new Vector2 (a.x * b.x, a.y * b.y);
		}

		public override string ToString ()
		{
			return string.Format (System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public static Vector3 up { get { return new Vector3 (0, 1, 0); } }
		public static Vector3 right { get { return new Vector3 (1, 0, 0); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float) Math.Sqrt (x * x + y * y + z * z); } }

		// A vector shorter than 1e-5 normalizes to zero, as in the engine.
		public Vector3 normalized {
			get {
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public static float Dot (Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01 (t);
			return a + (b - a) * t;
		}

		// Turns the direction of a toward b along the arc and moves the length linearly (the engine's Slerp).
		public static Vector3 Slerp (Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01 (t);
			float ma = a.magnitude, mb = b.magnitude;
			if (ma < 1e-5f || mb < 1e-5f)
				return Lerp (a, b, t);
			Vector3 ua = a / ma, ub = b / mb;
			float dot = Mathf.Clamp (Dot (ua, ub), -1f, 1f);
			float angle = (float) Math.Acos (dot);
			if (angle < 1e-4f)
				return Lerp (a, b, t);
			Vector3 axis = Cross (ua, ub);
			if (axis.sqrMagnitude < 1e-10f) {
				// Opposite directions: any axis square to a will do.
				axis = Cross (ua, Math.Abs (ua.x) < 0.9f ? right : up);
			}
			Vector3 dir = Quaternion.AngleAxisRad (angle * t, axis.normalized) * ua;
			return dir * (ma + (mb - ma) * t);
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3 (-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3 (a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3 (a.x / d, a.y / d, a.z / d); }

		public override bool Equals (object other)
		{
			if (!(other is Vector3))
				return false;
			Vector3 v = (Vector3) other;
			return x.Equals (v.x) && y.Equals (v.y) && z.Equals (v.z);
		}

		public override int GetHashCode ()
		{
			return x.GetHashCode () ^ (y.GetHashCode () << 2) ^ (z.GetHashCode () >> 2);
		}

		public override string ToString ()
		{
			return string.Format (System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion (0, 0, 0, 1); } }

		internal static Quaternion AngleAxisRad (float radians, Vector3 unitAxis)
		{
			float s = (float) Math.Sin (radians * 0.5f);
			return new Quaternion (unitAxis.x * s, unitAxis.y * s, unitAxis.z * s, (float) Math.Cos (radians * 0.5f));
		}

		// Rotates z degrees around z, then x around x, then y around y.
		public static Quaternion Euler (float x, float y, float z)
		{
			float d = Mathf.Deg2Rad;
			Quaternion qx = AngleAxisRad (x * d, new Vector3 (1, 0, 0));
			Quaternion qy = AngleAxisRad (y * d, new Vector3 (0, 1, 0));
			Quaternion qz = AngleAxisRad (z * d, new Vector3 (0, 0, 1));
			return qy * qx * qz;
		}

		public static Quaternion Euler (Vector3 euler)
		{
			return Euler (euler.x, euler.y, euler.z);
		}

		// The angles Euler takes back to this rotation, each in 0..360.
		public Vector3 eulerAngles {
			get {
				Quaternion n = Normalize (this);
				double qx = n.x, qy = n.y, qz = n.z, qw = n.w;
				// Matrix entries of the rotation (row, column).
				double m00 = 1 - 2 * (qy * qy + qz * qz);
				double m01 = 2 * (qx * qy - qw * qz);
				double m02 = 2 * (qx * qz + qw * qy);
				double m10 = 2 * (qx * qy + qw * qz);
				double m11 = 1 - 2 * (qx * qx + qz * qz);
				double m12 = 2 * (qy * qz - qw * qx);
				// The matrix is Ry * Rx * Rz: x from row 1, then z from row 1 (0 when looking straight up
				// or down, where y and z turn about the same axis), then y from what is left of row 0
				// once z and x are undone, so that the three always give this rotation back.
				double cx = Math.Sqrt (m10 * m10 + m11 * m11);
				double ex = Math.Atan2 (-m12, cx);
				double ez = cx > 1e-6 ? Math.Atan2 (m10, m11) : 0;
				double sz = Math.Sin (ez), cz = Math.Cos (ez);
				double a0 = m00 * cz - m01 * sz, a1 = m00 * sz + m01 * cz;
				double ey = Math.Atan2 (a1 * Math.Sin (ex) + m02 * Math.Cos (ex), a0);
				return new Vector3 (Wrap360 (ex), Wrap360 (ey), Wrap360 (ez));
			}
		}

		static float Wrap360 (double radians)
		{
			double deg = radians * (180.0 / Math.PI);
			deg %= 360.0;
			if (deg < 0)
				deg += 360.0;
			float f = (float) deg + 0f; // + 0 turns -0 into 0
			return f >= 360f ? 0f : f;
		}

		static Quaternion Normalize (Quaternion q)
		{
			float m = (float) Math.Sqrt (Dot (q, q));
			if (m < 1e-6f)
				return identity;
			return new Quaternion (q.x / m, q.y / m, q.z / m, q.w / m);
		}

		static float Dot (Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		public static Quaternion Inverse (Quaternion q)
		{
			float n = Dot (q, q);
			if (n < 1e-12f)
				return q;
			return new Quaternion (-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		// Degrees between two rotations.
		public static float Angle (Quaternion a, Quaternion b)
		{
			float dot = Math.Min (Math.Abs (Dot (a, b)), 1f);
			return dot > 0.999999f ? 0f : (float) Math.Acos (dot) * 2f * Mathf.Rad2Deg;
		}

		// Turns along the shorter arc; t is held to 0..1.
		public static Quaternion Slerp (Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01 (t);
			float dot = Dot (a, b);
			if (dot < 0) {
				b = new Quaternion (-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			float wa, wb;
			if (dot > 0.9995f) {
				wa = 1 - t;
				wb = t;
			} else {
				double th = Math.Acos (Math.Min (dot, 1f));
				double s = Math.Sin (th);
				wa = (float) (Math.Sin ((1 - t) * th) / s);
				wb = (float) (Math.Sin (t * th) / s);
			}
			return Normalize (new Quaternion (a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb));
		}

		// The rotation whose z axis is forward and whose y axis is as near to up as it can be.
		public static Quaternion LookRotation (Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			if (f.sqrMagnitude < 0.5f)
				return identity;
			Vector3 r = Vector3.Cross (upwards, f);
			if (r.sqrMagnitude < 1e-10f) // forward along up: pitch straight to it
				r = Vector3.Cross (new Vector3 (0, 0, f.y > 0 ? -1 : 1), f);
			r = r.normalized;
			Vector3 u = Vector3.Cross (f, r);
			// Columns r, u, f of the rotation matrix to a quaternion.
			float m00 = r.x, m01 = u.x, m02 = f.x;
			float m10 = r.y, m11 = u.y, m12 = f.y;
			float m20 = r.z, m21 = u.z, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0) {
				float s = (float) Math.Sqrt (trace + 1) * 2;
				q = new Quaternion ((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			} else if (m00 > m11 && m00 > m22) {
				float s = (float) Math.Sqrt (1 + m00 - m11 - m22) * 2;
				q = new Quaternion (0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			} else if (m11 > m22) {
				float s = (float) Math.Sqrt (1 + m11 - m00 - m22) * 2;
				q = new Quaternion ((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			} else {
				float s = (float) Math.Sqrt (1 + m22 - m00 - m11) * 2;
				q = new Quaternion ((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalize (q);
		}

		// lhs applied after rhs.
		public static Quaternion operator * (Quaternion a, Quaternion b)
		{
			return new Quaternion (
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			// v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = Vector3.Cross (u, v) * 2f;
			return v + t * q.w + Vector3.Cross (u, t);
		}

		public override bool Equals (object other)
		{
			if (!(other is Quaternion))
				return false;
			Quaternion q = (Quaternion) other;
			return x.Equals (q.x) && y.Equals (q.y) && z.Equals (q.z) && w.Equals (q.w);
		}

		public override int GetHashCode ()
		{
			return x.GetHashCode () ^ (y.GetHashCode () << 2) ^ (z.GetHashCode () >> 2) ^ (w.GetHashCode () >> 1);
		}

		public override string ToString ()
		{
			return string.Format (System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}

	public static class Mathf
	{
		public const float PI = (float) Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs (float f) { return Math.Abs (f); }
		public static float Max (float a, float b) { return a > b ? a : b; }
		public static float Min (float a, float b) { return a < b ? a : b; }

		public static float Clamp (float value, float min, float max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static int Clamp (int value, int min, int max)
		{
			return value < min ? min : (value > max ? max : value);
		}

		public static float Clamp01 (float value)
		{
			return Clamp (value, 0f, 1f);
		}

		// t is held to 0..1.
		public static float Lerp (float a, float b, float t)
		{
			return a + (b - a) * Clamp01 (t);
		}

		public static float MoveTowards (float current, float target, float maxDelta)
		{
			if (Math.Abs (target - current) <= maxDelta)
				return target;
			return current + Math.Sign (target - current) * maxDelta;
		}

		// Halves go to the even number, as in the engine.
		public static int RoundToInt (float f)
		{
			return (int) Math.Round (f);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red { get { return new Color (1, 0, 0, 1); } }
		public static Color green { get { return new Color (0, 1, 0, 1); } }
		public static Color white { get { return new Color (1, 1, 1, 1); } }

		public static implicit operator Color32 (Color c)
		{
			return new Color32 (ToByte (c.r), ToByte (c.g), ToByte (c.b), ToByte (c.a));
		}

		public static implicit operator Color (Color32 c)
		{
			return new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		}

		static byte ToByte (float f)
		{
			return (byte) Math.Round (Mathf.Clamp01 (f) * 255f);
		}

		public override string ToString ()
		{
			return string.Format (System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32 (byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Random
	{
		static readonly System.Random rng = new System.Random ();

		// max is excluded (min is returned when the range is empty).
		public static int Range (int min, int max)
		{
			if (max <= min)
				return min;
			lock (rng)
				return rng.Next (min, max);
		}
	}

	public struct Ray
	{
		readonly Vector3 m_Origin;
		readonly Vector3 m_Direction;

		public Ray (Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } }
		public Vector3 direction { get { return m_Direction; } }
	}
}

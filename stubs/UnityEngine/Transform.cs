// Stand-in for the Unity engine's Transform (the engine can't be had here): position, rotation and scale
// relative to the parent, and the list of children. World values compose the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp = Vector3.zero;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform par;
		internal readonly List<Transform> kids = new List<Transform> ();

		internal Transform ()
		{
		}

		// Setting it keeps the world position and rotation, as SetParent does.
		public Transform parent {
			get { return par; }
			set { SetParent (value); }
		}

		public void SetParent (Transform parent)
		{
			if ((object) parent == par)
				return;
			for (Transform t = parent; t != null; t = t.par)
				if (t == this)
					return; // would make a loop
			Vector3 wp = position, wl = lossyScale;
			Quaternion wr = rotation;
			if (par != null)
				par.kids.Remove (this);
			par = parent;
			if (parent != null)
				parent.kids.Add (this);
			position = wp;
			rotation = wr;
			ls = Div (wl, parent != null ? parent.lossyScale : Vector3.one);
			Engine.RefreshTree (gameObject);
		}

		public int childCount {
			get { return kids.Count; }
		}

		public Transform GetChild (int index)
		{
			return kids[index];
		}

		// A direct child by name, or a path of names below this one ("a/b"); inactive children too.
		public Transform Find (string name)
		{
			Transform t = this;
			foreach (string part in name.Split ('/')) {
				Transform next = null;
				foreach (Transform k in t.kids)
					if (k.gameObject.name == part) {
						next = k;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild (string name)
		{
			return Find (name);
		}

		// The children as they are when the loop starts.
		public IEnumerator GetEnumerator ()
		{
			return kids.ToArray ().GetEnumerator ();
		}

		internal Transform Root ()
		{
			Transform t = this;
			while (t.par != null)
				t = t.par;
			return t;
		}

		public Vector3 localPosition {
			get { return lp; }
			set { lp = value; }
		}

		public Quaternion localRotation {
			get { return lr; }
			set { lr = value; }
		}

		public Vector3 localScale {
			get { return ls; }
			set { ls = value; }
		}

		public Vector3 localEulerAngles {
			get { return lr.eulerAngles; }
			set { lr = Quaternion.Euler (value); }
		}

		internal Vector3 lossyScale {
			get { return par == null ? ls : Mul (par.lossyScale, ls); }
		}

		public Vector3 position {
			get { return par == null ? lp : par.TransformPoint (lp); }
			set { lp = par == null ? value : par.InverseTransformPoint (value); }
		}

		public Quaternion rotation {
			get { return par == null ? lr : par.rotation * lr; }
			set { lr = par == null ? value : Quaternion.Inverse (par.rotation) * value; }
		}

		internal Vector3 TransformPoint (Vector3 p)
		{
			return position + rotation * Mul (lossyScale, p);
		}

		internal Vector3 InverseTransformPoint (Vector3 p)
		{
			return Div (Quaternion.Inverse (rotation) * (p - position), lossyScale);
		}

		internal static Vector3 Mul (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z);
		}

		// A zero scale divides to zero.
		internal static Vector3 Div (Vector3 a, Vector3 b)
		{
			return new Vector3 (b.x != 0 ? a.x / b.x : 0, b.y != 0 ? a.y / b.y : 0, b.z != 0 ? a.z / b.z : 0);
		}
	}
}

// Stand-in for the Unity engine's object copying behind Object.Instantiate (the engine can't be had
// here). Fields are copied by reflection, private and inherited ones too: references to objects inside
// the copied hierarchy are pointed at their copies (also inside arrays, lists and [Serializable]
// classes, which are copied by value); other engine objects (assets, scene objects outside) are shared.
// Fields of other reference types (dictionaries, delegates, plain classes) and [NonSerialized] ones are
// not copied: the copy keeps what its constructor gave them, as the engine's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate (Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null)
				throw new ArgumentException ("The Object you want to instantiate is null.");
			GameObject go = Engine.GameObjectOf (original);
			if (go == null) {
				Material mat = original as Material;
				Object o = mat != null ? new Material (mat) : original.ShallowCopy ();
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object> (ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component> ();
			GameObject copy = CopyTree (go, null, map, sources);
			copy.name = go.name + "(Clone)";
			copy.transform.lp = placed ? position : go.transform.position;
			copy.transform.lr = placed ? rotation : go.transform.rotation;
			foreach (Component src in sources)
				CopyFields (src, map[src], map, 0);
			Engine.RefreshTree (copy);
			return map[original];
		}

		static GameObject CopyTree (GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject dst = new GameObject (src.name);
			dst.m_Active = src.m_Active;
			dst.layer = src.layer;
			map[src] = dst;
			Transform st = src.transform, dt = dst.transform;
			map[st] = dt;
			dt.lp = st.lp;
			dt.lr = st.lr;
			dt.ls = st.ls;
			if (parent != null) {
				dt.par = parent;
				parent.kids.Add (dt);
			}
			foreach (Component c in src.comps) {
				if (c is Transform || c.destroyed)
					continue;
				Component n = (Component) Activator.CreateInstance (c.GetType (), true);
				dst.Attach (n);
				Behaviour b = c as Behaviour;
				if ((object) b != null)
					((Behaviour) n).m_Enabled = b.m_Enabled;
				map[c] = n;
				sources.Add (c);
			}
			foreach (Transform k in st.kids)
				CopyTree (k.gameObject, dt, map, sources);
			return dst;
		}

		static bool EngineBase (Type t)
		{
			return t == typeof (Object) || t == typeof (Component) || t == typeof (Behaviour) || t == typeof (MonoBehaviour) || t == typeof (Transform);
		}

		static void CopyFields (object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			// Non-public fields are copied here unless they are [NonSerialized]. Unity's
			// serializer copies only public fields and those marked [SerializeField], so a clone
			// keeps its constructor's values for the other private fields.
			for (Type t = src.GetType (); t != null && t != typeof (object) && !EngineBase (t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsDefined (typeof (NonSerializedAttribute), false))
						continue;
					object v;
					if (TryCopy (f.GetValue (src), map, depth, out v))
						f.SetValue (dst, v);
				}
		}

		static bool TryCopy (object v, Dictionary<Object, Object> map, int depth, out object r)
		{
			r = v;
			// A null field stays null in the copy. Unity's serializer instead gives a null field
			// of a [Serializable] class type a new, default-built instance.
			if (v == null)
				return true;
			Type t = v.GetType ();
			if (t.IsValueType || v is string)
				return true;
			Object o = v as Object;
			if ((object) o != null) {
				Object m;
				if (map.TryGetValue (o, out m))
					r = m;
				return true;
			}
			if (depth > 7)
				return false;
			Array a = v as Array;
			if (a != null) {
				if (a.Rank != 1)
					return false;
				Array n = Array.CreateInstance (t.GetElementType (), a.Length);
				for (int i = 0; i < a.Length; i++) {
					object e;
					if (!TryCopy (a.GetValue (i), map, depth + 1, out e))
						return false;
					n.SetValue (e, i);
				}
				r = n;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition () == typeof (List<>)) {
				IList n = (IList) Activator.CreateInstance (t);
				foreach (object e in (IList) v) {
					object c;
					if (!TryCopy (e, map, depth + 1, out c))
						return false;
					n.Add (c);
				}
				r = n;
				return true;
			}
			bool serializable = t.IsDefined (typeof (SerializableAttribute), false);
			bool framework = t.Namespace != null && t.Namespace.StartsWith ("System");
			if (serializable && !framework && !typeof (Delegate).IsAssignableFrom (t)) {
				object n = t.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance (t, true) : RuntimeHelpers.GetUninitializedObject (t);
				CopyFields (v, n, map, depth + 1);
				r = n;
				return true;
			}
			return false;
		}
	}
}

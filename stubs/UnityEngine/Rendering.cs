// Stand-in for the Unity engine's rendering objects (the engine can't be had here): renderers, materials,
// shaders, textures, projectors. Nothing is drawn; they hold what the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class Texture2D : Texture
	{
		public Texture2D (int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Cubemap : Texture
	{
	}

	// Shader.Find gives the shader of that name (the same object each time). Its properties list says
	// which material properties it has: "_MainTex" and "_Color", plus whatever the host adds (e.g.
	// Shader.Find("Reflective/Diffuse").properties.Add("_Cube")).
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader> ();

		public readonly List<string> properties = new List<string> { "_MainTex", "_Color" };

		public static Shader Find (string name)
		{
			lock (shaders) {
				Shader s;
				if (!shaders.TryGetValue (name, out s)) {
					s = new Shader ();
					s.name = name;
					shaders[name] = s;
				}
				return s;
			}
		}

		internal static void Clear ()
		{
			lock (shaders)
				shaders.Clear ();
		}
	}

	public class Material : Object
	{
		public Shader shader;
		readonly Dictionary<string, object> values = new Dictionary<string, object> ();
		internal Renderer owner; // the renderer this is the own copy of

		public Material (Shader shader)
		{
			this.shader = shader;
		}

		// A copy: same shader, same property values.
		public Material (Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach (KeyValuePair<string, object> kv in source.values)
				values[kv.Key] = kv.Value;
		}

		public Texture mainTexture {
			get { return GetTexture ("_MainTex"); }
			set { SetTexture ("_MainTex", value); }
		}

		// Clear (0,0,0,0) until set.
		public Color color {
			get {
				object c;
				return values.TryGetValue ("_Color", out c) ? (Color) c : new Color (0, 0, 0, 0);
			}
			set { values["_Color"] = value; }
		}

		public bool HasProperty (string propertyName)
		{
			return shader != null && shader.properties.Contains (propertyName);
		}

		public void SetTexture (string propertyName, Texture texture)
		{
			values[propertyName] = texture;
		}

		public Texture GetTexture (string propertyName)
		{
			object t;
			return values.TryGetValue (propertyName, out t) ? t as Texture : null;
		}
	}

	// Reading material(s) makes this renderer's own copy of a shared material the first time (named
	// "<name> (Instance)") and uses it from then on, so the shared one is left unchanged; a material
	// assigned through material(s) that no renderer owns yet becomes this renderer's own.
	public class Renderer : Component
	{
		Material[] mats = new Material[0];

		public Material sharedMaterial {
			get { return mats.Length > 0 ? mats[0] : null; }
			set {
				if (mats.Length == 0)
					mats = new Material[1];
				mats[0] = value;
			}
		}

		public Material[] sharedMaterials {
			get { return (Material[]) mats.Clone (); }
			set { mats = value == null ? new Material[0] : (Material[]) value.Clone (); }
		}

		public Material material {
			get {
				if (mats.Length == 0)
					return null;
				mats[0] = Own (mats[0]);
				return mats[0];
			}
			set {
				sharedMaterial = value;
				Claim (value);
			}
		}

		public Material[] materials {
			get {
				for (int i = 0; i < mats.Length; i++)
					mats[i] = Own (mats[i]);
				return (Material[]) mats.Clone ();
			}
			set {
				sharedMaterials = value;
				foreach (Material m in mats)
					Claim (m);
			}
		}

		Material Own (Material m)
		{
			if (m == null || m.owner == this)
				return m;
			Material copy = new Material (m);
			copy.name = m.name + " (Instance)";
			copy.owner = this;
			return copy;
		}

		void Claim (Material m)
		{
			if (m != null && m.owner == null)
				m.owner = this;
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Projector : Behaviour
	{
		public Material material;
	}
}

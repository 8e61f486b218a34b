// Stand-in for the Unity engine's rendering objects (the engine can't be had here): renderers, materials,
// shaders, textures, projectors. Nothing is drawn; they hold what the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	// No pixels are held, so the size is not kept.
	public class Texture2D : Texture
	{
		public Texture2D (int width, int height)
		{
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
		readonly Shader shader;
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

	// One material. Reading material(s) makes this renderer's own copy of a shared material the first
	// time (named "<name> (Instance)") and uses it from then on, so the shared one is left unchanged; a
	// material assigned that no renderer owns yet becomes this renderer's own.
	public class Renderer : Component
	{
		Material mat;

		public Material material {
			get {
				if (mat != null && mat.owner != this) {
					Material copy = new Material (mat);
					copy.name = mat.name + " (Instance)";
					copy.owner = this;
					mat = copy;
				}
				return mat;
			}
			set {
				mat = value;
				if (value != null && value.owner == null)
					value.owner = this;
			}
		}

		// The material alone, or none.
		public Material[] materials {
			get {
				Material m = material;
				return m != null ? new Material[] { m } : new Material[0];
			}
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

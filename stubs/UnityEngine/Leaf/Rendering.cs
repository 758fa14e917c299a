// Stand-in for the Unity engine's rendering types (UnityEngine): Renderer, MeshRenderer, MeshFilter, Mesh, Material, Shader. Nothing is drawn; they keep the state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Renderer and MeshFilter hand out copies and swap in per-owner instances marked by
	/// m_InstanceOwner when material or mesh is read. Material replaces its property dictionary on
	/// each set.
	/// </summary>
	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; else m_Materials = (Material[])m_Materials.Clone(); m_Materials[0] = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; } }

		Material Instance(Material m) { return new Material(m) { name = m.name + " (Instance)", m_InstanceOwner = this }; }

		// As in Unity, reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m == null) { m = new Material(Shader.Find("Diffuse")) { m_InstanceOwner = this }; sharedMaterial = m; }
				else if (m.m_InstanceOwner != this) { m = Instance(m); sharedMaterial = m; }
				return m;
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials
		{
			get
			{
				var ms = (Material[])m_Materials.Clone();
				for (int i = 0; i < ms.Length; i++)
					if (ms[i] != null && ms[i].m_InstanceOwner != this) ms[i] = Instance(ms[i]);
				m_Materials = ms;
				return (Material[])ms.Clone();
			}
			set { sharedMaterials = value; }
		}

		// World bounds: the MeshFilter's mesh bounds placed by the transform, else a unit box scaled by the transform.
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale, abs = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
				MeshFilter mf = GetComponent<MeshFilter>();
				Mesh mesh = mf != null ? mf.sharedMesh : null;
				if (mesh == null) return new Bounds(transform.position, abs);
				Bounds b = mesh.bounds;
				// The box is moved and scaled but never rotated, unlike Unity, whose bounds
				// enclose the rotated mesh.
				return new Bounds(transform.position + Vector3.Scale(b.center, s), Vector3.Scale(b.size, abs));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		Mesh m_Mesh;

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		// As in Unity, reading mesh gives this filter its own copy of the shared mesh (an empty mesh if none).
		public Mesh mesh
		{
			get
			{
				if (m_Mesh != null && m_Mesh.m_InstanceOwner == this) return m_Mesh;
				m_Mesh = m_Mesh != null ? new Mesh(m_Mesh) : new Mesh();
				m_Mesh.m_InstanceOwner = this;
				return m_Mesh;
			}
			set { m_Mesh = value; if (value != null) value.m_InstanceOwner = this; }
		}
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color32[] m_Colors = new Color32[0];
		int[] m_Triangles = new int[0];
		Bounds m_Bounds;
		internal MeshFilter m_InstanceOwner;

		public Mesh() { }
		internal Mesh(Mesh src)
		{
			name = src.name + " Instance";
			m_Vertices = (Vector3[])src.m_Vertices.Clone(); m_Uv = (Vector2[])src.m_Uv.Clone();
			m_Colors = (Color32[])src.m_Colors.Clone(); m_Triangles = (int[])src.m_Triangles.Clone(); m_Bounds = src.m_Bounds;
		}

		public int vertexCount { get { return m_Vertices.Length; } }
		// Arrays are copied in and out, as in Unity. Setting vertices recalculates the bounds.
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); } }
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
		/// <summary>
		/// Unlike Unity, setting triangles neither checks indices against the vertex count nor
		/// recalculates bounds.
		/// </summary>
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value != null ? (int[])value.Clone() : new int[0]; } }
		public Color32[] colors32 { get { return (Color32[])m_Colors.Clone(); } set { m_Colors = value != null ? (Color32[])value.Clone() : new Color32[0]; } }
		public Color[] colors
		{
			get { return Array.ConvertAll(m_Colors, c => (Color)c); }
			set { m_Colors = value != null ? Array.ConvertAll(value, c => (Color32)c) : new Color32[0]; }
		}
		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
			var b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			m_Bounds = b;
		}

		public void Clear() { m_Vertices = new Vector3[0]; m_Uv = new Vector2[0]; m_Colors = new Color32[0]; m_Triangles = new int[0]; m_Bounds = new Bounds(); }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		Shader() { }
		// Every shader name is known here; the same name gives the same Shader.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (s_Shaders)
			{
				Shader s;
				// Unity returns null for a shader it cannot find; here an unseen name makes a new
				// Shader.
				if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
				return s;
			}
		}
	}

	public class Material : Object
	{
		// Property values; replaced, never changed in place, so a copied Material never shares edits.
		Dictionary<string, object> m_Props = new Dictionary<string, object>();
		internal Renderer m_InstanceOwner;

		Material() { }
		public Material(Shader shader) { this.shader = shader; name = ""; }
		public Material(Material source) { shader = source.shader; name = source.name; m_Props = source.m_Props; }

		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		void Set(string key, object value) { var d = new Dictionary<string, object>(m_Props); d[key] = value; m_Props = d; }
		T Get<T>(string key, T fallback) { object v; return m_Props.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
		public void SetTexture(string propertyName, Texture texture) { Set(propertyName, texture); }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetFloat(string propertyName, float value) { Set(propertyName, value); }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetColor(string propertyName, Color value) { Set(propertyName, value); }
		public Color GetColor(string propertyName) { return Get(propertyName, propertyName == "_Color" ? Color.white : Color.clear); }
		/// <summary>
		/// True only once the property has been set on this material, unlike Unity, which asks
		/// whether the shader declares it.
		/// </summary>
		public bool HasProperty(string propertyName) { return m_Props.ContainsKey(propertyName); }
	}
}

// Stand-in for UnityEngine's renderers, meshes, materials, shaders and render settings: values kept, nothing drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FogMode { Linear = 1 }

	public class Renderer : Component
	{
		Material[] shared = new Material[0];
		readonly List<Material> instances = new List<Material>();

		public bool enabled { get; set; } = true;
		/// <summary>
		/// True whenever the renderer is enabled and its object is active; in Unity it is true only
		/// while some camera sees the renderer's bounds.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = value ?? new Material[0]; } }
		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } }
		// As in the engine, the first access gives this renderer its own copies, named "NAME (Instance)".
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++)
					if (shared[i] != null && !instances.Contains(shared[i])) instances.Add(shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" });
				return sharedMaterials;
			}
		}
		public Material material { get { Material[] m = materials; return m.Length > 0 ? m[0] : null; } }
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public sealed class Mesh : Object
	{
		Vector3[] points = new Vector3[0];
		public Vector3[] vertices { get { return (Vector3[])points.Clone(); } set { points = (Vector3[])value.Clone(); } }
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
	}

	public sealed class MeshFilter : Component
	{
		Mesh meshValue;
		public Mesh mesh { get { return meshValue ?? (meshValue = new Mesh()); } set { meshValue = value; } }
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> values = new Dictionary<int, object>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (var pair in source.values) values[pair.Key] = pair.Value;
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		T Get<T>(string property) { return values.TryGetValue(Shader.PropertyToID(property), out object v) ? (T)v : default(T); }
		public void SetColor(string property, Color value) { values[Shader.PropertyToID(property)] = value; }
		public Color GetColor(string property) { return Get<Color>(property); }
		public void SetFloat(string property, float value) { SetFloat(Shader.PropertyToID(property), value); }
		public void SetFloat(int id, float value) { values[id] = value; }
		public float GetFloat(string property) { return Get<float>(property); }
		public void SetVector(int id, Vector4 value) { values[id] = value; }
		public void SetTexture(string property, Texture value) { values[Shader.PropertyToID(property)] = value; }
		public void SetTextureScale(string property, Vector2 value) { values[Shader.PropertyToID(property + "_ST")] = value; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
		static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

		Shader() { }

		public static int globalMaximumLOD { get; set; } = int.MaxValue;
		// Any name is found: the stand-in has no shader files to miss.
		public static Shader Find(string name)
		{
			if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
			return s;
		}
		public static int PropertyToID(string name)
		{
			if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
			return id;
		}
		public static void SetGlobalFloat(string name, float value) { SetGlobalFloat(PropertyToID(name), value); }
		public static void SetGlobalFloat(int id, float value) { globals[id] = value; }
		public static void SetGlobalTexture(string name, Texture value) { globals[PropertyToID(name)] = value; }
		public static void WarmupAllShaders() { }
	}

	public static class Graphics
	{
		/// <summary>
		/// Does nothing, so dest keeps its contents; Unity draws source into dest through mat.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public static class RenderSettings
	{
		public static float fogDensity { get; set; } = 0.01f;
	}

	public sealed class LightProbes : Object { }
	public sealed class ReflectionProbe : Behaviour { }

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

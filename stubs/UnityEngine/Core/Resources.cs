// Stand-in for UnityEngine's Resources and TextAsset: loads from the Resources folder beside the program.
// A view (prefab) is NAME.prefab, JSON: {"name", "active", "components": [{"type", field: value...}], "children": [...]},
// where a field given as {"ref": "child/path"} points into the view and {"res": "path"} at another resource.
// Text is NAME.json, .txt or .csv; NAME.png stands for a blank texture or sprite; NAME.mat holds its
// shader's name and a shader is found by its name. A missing path returns null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		static string FileFor(string path, params string[] extensions)
		{
			return extensions.Select(e => Path.Combine(folder, path + e)).FirstOrDefault(File.Exists);
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type.Name;
			if (loaded.TryGetValue(key, out Object cached)) return cached;
			Object result = null;
			string file;
			// A component type gives null here, because only GameObject or its base types load a
			// prefab; Unity's Resources.Load with a component type returns that component from the
			// prefab's root.
			if (type.IsAssignableFrom(typeof(GameObject)) && (file = FileFor(path, ".prefab")) != null) result = LoadView(file);
			else if (type.IsAssignableFrom(typeof(TextAsset)) && (file = FileFor(path, ".json", ".txt", ".csv")) != null) result = new TextAsset { text = File.ReadAllText(file) };
			else if ((file = FileFor(path, ".png")) != null)
			{
				if (type.IsAssignableFrom(typeof(Texture2D))) result = new Texture2D(2, 2);
				else if (type == typeof(Sprite)) result = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
			}
			else if (type == typeof(Shader)) result = Shader.Find(path);
			else if (type.IsAssignableFrom(typeof(Material)) && (file = FileFor(path, ".mat")) != null) result = new Material(Shader.Find(File.ReadAllText(file).Trim()));
			if (result != null) result.name = Path.GetFileName(path);
			return loaded[key] = result;
		}

		static GameObject LoadView(string file)
		{
			JObject root = JObject.Parse(File.ReadAllText(file));
			var fills = new List<Action>();
			GameObject go;
			EngineLoop.buildingAsset = true;
			try
			{
				go = Build(root, null, fills);
				foreach (Action fill in fills) fill();
			}
			finally { EngineLoop.buildingAsset = false; }
			return go;
		}

		static GameObject Build(JObject node, Transform parent, List<Action> fills)
		{
			JArray components = node["components"] as JArray ?? new JArray();
			bool rect = components.Any(c => (string)c["type"] != "Transform") && parent?.gameObject.transform is RectTransform || components.Any(c => (string)c["type"] == "RectTransform");
			var go = new GameObject((string)node["name"] ?? "GameObject", rect ? new[] { typeof(RectTransform) } : new Type[0]);
			go.activeSelfValue = (bool?)node["active"] ?? true;
			go.transform.SetParent(parent, false);
			if (node["position"] != null) go.transform.localPosition = node["position"].ToObject<Vector3>();
			foreach (JObject c in components)
			{
				Type type = FindType((string)c["type"]);
				Component component = go.AddComponent(type);
				foreach (JProperty p in c.Properties().Where(p => p.Name != "type"))
				{
					JToken value = p.Value;
					MemberInfo member = (MemberInfo)type.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
						?? type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
					if (member == null) throw new MissingMemberException(type.Name, p.Name);
					fills.Add(() => SetMember(member, component, Resolve(value, MemberType(member), go.transform.root)));
				}
			}
			foreach (JObject child in node["children"] as JArray ?? new JArray()) Build(child, go.transform, fills);
			return go;
		}

		static Type MemberType(MemberInfo m) { return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType; }
		static void SetMember(MemberInfo m, object target, object value)
		{
			if (m is FieldInfo f) f.SetValue(target, value); else ((PropertyInfo)m).SetValue(target, value);
		}

		// Resolves a value of a view's field: references into the view, resources, lists of them, or plain data.
		public static object Resolve(JToken value, Type type, Transform root)
		{
			if (value is JObject o && (o["ref"] != null || o["res"] != null))
			{
				Object target = o["res"] != null ? Load((string)o["res"], typeof(GameObject).IsAssignableFrom(type) || type == typeof(Object) ? typeof(GameObject) : type) : ((string)o["ref"] == "" ? root : root.Find((string)o["ref"]));
				if (target is Transform t && type != typeof(Transform)) target = type == typeof(GameObject) ? (Object)t.gameObject : t.GetComponent(type);
				else if (target is GameObject g && typeof(Component).IsAssignableFrom(type)) target = g.GetComponent(type);
				return target;
			}
			if (value is JArray a && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = a.Select(v => Resolve(v, element, root)).ToArray();
				Array array = Array.CreateInstance(element, items.Length);
				for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
				return type.IsArray ? array : Activator.CreateInstance(type, array);
			}
			return value.ToObject(type);
		}

		// Finds a component type by its name: the game's own first, then the engine's namespaces.
		public static Type FindType(string name)
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				foreach (string prefix in new[] { "", "UnityEngine.", "UnityEngine.UI." })
				{
					Type t = assembly.GetType(prefix + name);
					if (t != null) return t;
				}
			throw new TypeLoadException("No component type named " + name);
		}
	}
}

// Stand-in for UnityEngine.Object: names, destroyed-equals-null, Instantiate (clones a hierarchy and its components' fields), Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string objName = "";
		internal bool destroyed;

		public virtual string name { get { return objName; } set { objName = value; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) EngineLoop.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) EngineLoop.DestroyNow(obj); }
		/// <summary>
		/// A child object here marks its root as kept, so the whole tree survives Unload; Unity
		/// instead warns that DontDestroyOnLoad only works for root GameObjects and keeps nothing.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keptOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineLoop.liveObjects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

		static Object Clone(Object original, Transform parent)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// A plain asset is copied field by field and keeps its name; Unity's Instantiate
			// appends "(Clone)" to it.
			if (source == null) return (Object)original.MemberwiseClone();
			var map = new Dictionary<Object, Object>();
			EngineLoop.holdAwake++;
			GameObject copy;
			try
			{
				copy = CloneTree(source, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
				copy.name = source.name + "(Clone)";
				copy.transform.SetParent(parent, false);
			}
			finally { EngineLoop.holdAwake--; }
			copy.Register();
			EngineLoop.WakePending();
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			copy.activeSelfValue = source.activeSelf;
			copy.tag = source.tag;
			copy.layer = source.layer;
			map[source] = copy;
			Transform st = source.transform, ct = copy.transform;
			map[st] = ct;
			ct.CopyFrom(st);
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component cc = copy.AddComponent(c.GetType());
				map[c] = cc;
			}
			foreach (Transform child in st.children.ToArray())
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.SetParent(ct, false);
			}
			return copy;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		// As the engine's serializer does, a script's serialized strings, lists, arrays and serializable objects are never null.
		internal static void InitSerialized(object obj, int depth = 0)
		{
			if (obj.GetType().Assembly == typeof(Object).Assembly || depth > 7) return;
			foreach (FieldInfo f in AllFields(obj.GetType()))
			{
				Type t = f.FieldType;
				if (!IsSerialized(f) || typeof(Object).IsAssignableFrom(t) || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) continue;
				object value = f.GetValue(obj);
				if (value == null)
				{
					if (t == typeof(string)) value = "";
					else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null)
						value = Activator.CreateInstance(t);
					else continue;
					f.SetValue(obj, value);
				}
				if (!t.IsValueType && t.IsDefined(typeof(SerializableAttribute), false)) InitSerialized(value, depth + 1);
			}
		}

		static IEnumerable<FieldInfo> AllFields(Type t)
		{
			for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in AllFields(from.GetType()))
			{
				if (!IsSerialized(f) || f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Behaviour) || f.DeclaringType == typeof(MonoBehaviour)) continue;
				f.SetValue(to, CloneValue(f.GetValue(from), map));
			}
		}

		static object CloneValue(object value, Dictionary<Object, Object> map)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate) return value;
			if (value is Object o) return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
				return copy;
			}
			Type type = value.GetType();
			if (value is IList list && type.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(CloneValue(item, map));
				return copy;
			}
			if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = type.IsValueType ? value : Activator.CreateInstance(type, true);
				// Every non-static field of a struct or [Serializable] class is copied, private
				// ones too; Unity serializes only public or SerializeField fields there as well,
				// leaving the rest at the clone's initial values.
				foreach (FieldInfo f in AllFields(type)) if (!f.IsStatic && (f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(copy, CloneValue(f.GetValue(value), map));
				return copy;
			}
			// Other references, a Dictionary for one, end up shared by original and clone; Unity
			// does not serialize them, so its clone keeps its own initial value.
			return value;
		}
	}
}

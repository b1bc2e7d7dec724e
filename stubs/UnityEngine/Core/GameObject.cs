// Stand-in for UnityEngine's GameObject: components, active state, tags, Find by name or path.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keptOnLoad;
		internal bool registered;
		Transform transformValue;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			transformValue = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			Attach(transformValue);
			foreach (Type t in types) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
			if (!EngineLoop.buildingAsset) Register();
		}

		public Transform transform { get { return transformValue; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public bool isStatic { get; set; }

		internal void Register()
		{
			foreach (Transform t in transform.SelfAndDescendants())
			{
				GameObject go = t.gameObject;
				if (go.registered) continue;
				go.registered = true;
				EngineLoop.liveObjects.Add(go);
				foreach (Component c in go.components.ToArray()) EngineLoop.Live(c);
			}
		}

		void Attach(Component c)
		{
			c.gameObjectValue = this;
			components.Add(c);
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool before = activeInHierarchy;
			activeSelfValue = value;
			if (before != activeInHierarchy) EngineLoop.ActiveChanged(this, !before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) || type == typeof(Transform))
			{
				if (type == typeof(RectTransform) && !(transformValue is RectTransform))
				{
					var rect = new RectTransform();
					rect.CopyFrom(transformValue);
					transformValue.Replace(rect);
					components[components.IndexOf(transformValue)] = rect;
					rect.gameObjectValue = this;
					transformValue = rect;
				}
				return transformValue;
			}
			// The type is created and attached as it stands: a RequireComponent attribute on it
			// adds nothing here, whereas Unity first adds each component it requires.
			var c = (Component)Activator.CreateInstance(type, true);
			Object.InitSerialized(c);
			Attach(c);
			if (registered) EngineLoop.Live(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components.Where(c => !c.destroyed && type.IsInstanceOfType(c))).ToArray();
		}
		public T GetComponentInParent<T>()
		{
			// Every object up the chain is searched, inactive ones too; Unity's
			// GetComponentInParent without includeInactive skips components on inactive
			// GameObjects.
			for (Transform t = transform; t != null; t = t.parent) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}



		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in EngineLoop.liveObjects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || go.name != path[path.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = path.Length - 2; i >= 0 && match; i--) { t = t.parent; match = t != null && t.name == path[i]; }
				if (match && (!name.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}
	}
}

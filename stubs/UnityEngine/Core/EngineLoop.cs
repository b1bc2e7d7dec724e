// Stand-in for the engine's player loop: live objects, message calls by name, Start/Update/LateUpdate, coroutines,
// Invoke and Destroy, stepped by the host one frame at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal class Invocation { public string method; public float due; }

		internal static readonly List<GameObject> liveObjects = new List<GameObject>();
		static readonly List<Component> behaviours = new List<Component>();
		static readonly List<Component> awakePending = new List<Component>();
		static readonly List<KeyValuePair<Object, float>> destroyPending = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static readonly object nextFrame = new object();
		internal static int holdAwake;
		internal static bool buildingAsset;

		internal static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return methods[key] = m;
		}

		// Calls a message by name, private ones included; a message that returns IEnumerator runs as a coroutine.
		internal static object Send(Component c, string name, object arg)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return null;
			object result;
			try { result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
			if (result is System.Collections.IEnumerator routine && m.ReturnType == typeof(System.Collections.IEnumerator) && (name == "Start" || name == "Awake" || name == "OnEnable"))
				((MonoBehaviour)c).StartCoroutine(routine);
			return result;
		}

		internal static void Live(Component c)
		{
			behaviours.Add(c);
			awakePending.Add(c);
			if (holdAwake == 0) WakePending();
		}

		// Awake and OnEnable for components made live, once a scene, a clone or a new component is complete.
		internal static void WakePending()
		{
			while (holdAwake == 0 && awakePending.Count > 0)
			{
				Component c = awakePending[0];
				awakePending.RemoveAt(0);
				if (c.destroyed || c.awoken || !c.gameObject.activeInHierarchy) continue;
				c.awoken = true;
				Send(c, "Awake", null);
				if (!c.destroyed && c.IsEnabled && c.gameObject.activeInHierarchy) Enable(c);
			}
		}

		static void Enable(Component c)
		{
			if (c.enabledLive) return;
			c.enabledLive = true;
			Send(c, "OnEnable", null);
		}

		static void Disable(Component c)
		{
			if (!c.enabledLive) return;
			c.enabledLive = false;
			Send(c, "OnDisable", null);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.awoken || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) Enable(b); else Disable(b);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (Transform t in go.transform.SelfAndDescendants())
			{
				if (t.gameObject != go && !t.gameObject.activeSelf) continue;
				foreach (Component c in t.gameObject.components.ToArray())
				{
					if (!c.gameObjectValue.registered) continue;
					if (nowActive)
					{
						if (!c.awoken) { awakePending.Add(c); continue; }
						if (c.IsEnabled) Enable(c);
					}
					else
					{
						Disable(c);
						if (c is MonoBehaviour mb) mb.StopAllCoroutines();
					}
				}
			}
			if (nowActive) WakePending();
		}

		internal static void Destroy(Object obj, float delay) { destroyPending.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToArray())
				{
					foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
					t.gameObject.destroyed = true;
					liveObjects.Remove(t.gameObject);
				}
				go.transform.SetParent(null, false);
			}
			else if (obj is Component c && !(c is Transform)) { DestroyComponent(c); c.gameObject.components.Remove(c); }
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.awoken && c.gameObject.activeInHierarchy) Disable(c);
			if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
			if (c.awoken) Send(c, "OnDestroy", null);
			c.destroyed = true;
			behaviours.Remove(c);
		}

		static bool Runs(Component c) { return !c.destroyed && c.awoken && c.IsEnabled && c.gameObject.activeInHierarchy; }

		// One frame of the given length in seconds: Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, Destroy,
		// the end of the frame, scene loads.
		public static void Step(float seconds)
		{
			Time.Advance(seconds);
			Component[] all = behaviours.ToArray();
			foreach (Component c in all) if (c is MonoBehaviour mb) foreach (Coroutine co in mb.coroutines.ToArray()) co.FrameStarted();
			foreach (Component c in all)
				if (Runs(c) && !c.started) { c.started = true; Send(c, "Start", null); }
			foreach (Component c in all) if (Runs(c)) Send(c, "FixedUpdate", null);
			foreach (Component c in all) if (c is MonoBehaviour mb && !c.destroyed) foreach (Coroutine co in mb.coroutines.ToArray()) co.Step(true);
			foreach (Component c in all) if (Runs(c) && c.started) Send(c, "Update", null);
			foreach (Component c in all)
			{
				if (!(c is MonoBehaviour mb) || c.destroyed) continue;
				foreach (Coroutine co in mb.coroutines.ToArray()) if (mb.gameObject.activeInHierarchy) co.Step();
				foreach (Invocation i in mb.invocations.ToArray())
				{
					if (!Runs(c) || Time.time < i.due || !mb.invocations.Contains(i)) continue;
					mb.invocations.Remove(i);
					Send(c, i.method, null);
				}
			}
			foreach (Component c in all) if (Runs(c) && c.started) Send(c, "LateUpdate", null);
			foreach (var pair in destroyPending.ToArray())
				if (pair.Value <= Time.time) { destroyPending.Remove(pair); DestroyNow(pair.Key); }
			foreach (Component c in behaviours.ToArray()) if (c is MonoBehaviour mb && mb.gameObject.activeInHierarchy) foreach (Coroutine co in mb.coroutines.ToArray()) co.Step(false, true);
			SceneManagement.SceneManager.LoadPending();
		}

		// Destroys every live object that DontDestroyOnLoad did not keep; with all set, those too.
		internal static void Unload(bool all)
		{
			foreach (GameObject go in liveObjects.ToArray())
				if (!go.destroyed && go.transform.parent == null && (all || !go.keptOnLoad)) DestroyNow(go);
		}

		// Destroys every object, kept ones too, and starts time again: a new run of the game for the host and tests.
		public static void Reset()
		{
			Unload(true);
			liveObjects.Clear(); behaviours.Clear(); awakePending.Clear(); destroyPending.Clear();
			Time.Reset();
		}

		// Builds a scene or asset with Awake held until every object and field is in place.
		public static void Build(Action build)
		{
			holdAwake++;
			try { build(); }
			finally { holdAwake--; }
			WakePending();
		}
	}
}

// Stand-in for UnityEngine.Events: UnityAction and UnityEvent; runtime listeners run in order, skipped once their target object is destroyed, and are not copied by Instantiate, as in the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal List<Delegate> calls = new List<Delegate>();
		public void RemoveAllListeners() { calls.Clear(); }
		internal IEnumerable<T> Live<T>() where T : Delegate
		{
			foreach (Delegate d in calls.ToArray()) if (!(d.Target is Object o) || o != null) yield return (T)d;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { foreach (UnityAction call in Live<UnityAction>()) call(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Live<UnityAction<T0>>()) call(arg0); }
	}
}

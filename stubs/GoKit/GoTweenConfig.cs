// Stand-in for GoKit's GoTweenConfig, GoEaseType and GoUpdateType: the properties a tween moves, its ease and its clock.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType { Linear, CircIn, CircOut, CircInOut, ElasticOut }

public enum GoUpdateType { Update, TimeScaleIndependentUpdate }

public class GoTweenConfig
{
	// A property as numbers: how to read it, write it, and where it ends (end is added to the start when relative).
	internal class Property { public Func<object, float[]> get; public Action<object, float[]> set; public float[] end; public bool relative; }

	internal readonly List<Property> properties = new List<Property>();
	internal GoEaseType easeType = GoEaseType.Linear;
	internal GoUpdateType updateType = GoUpdateType.Update;

	GoTweenConfig Add(Func<object, float[]> get, Action<object, float[]> set, float[] end, bool relative)
	{
		properties.Add(new Property { get = get, set = set, end = end, relative = relative });
		return this;
	}

	static float[] V(Vector3 v) { return new[] { v.x, v.y, v.z }; }
	static Vector3 V(float[] v) { return new Vector3(v[0], v[1], v[2]); }

	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
	{
		return Add(t => V(((Transform)t).localPosition), (t, v) => ((Transform)t).localPosition = V(v), V(endValue), isRelative);
	}

	public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false)
	{
		return Add(t => V(((Transform)t).localEulerAngles), (t, v) => ((Transform)t).localEulerAngles = V(v), V(endValue), isRelative);
	}

	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
	{
		return Add(t => V(((Transform)t).localScale), (t, v) => ((Transform)t).localScale = V(v), V(endValue), isRelative);
	}

	// A float property or field of the target, found by name.
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		return Add(t => new[] { Convert.ToSingle(t.GetType().GetProperty(propertyName)?.GetValue(t) ?? t.GetType().GetField(propertyName).GetValue(t)) },
			(t, v) =>
			{
				PropertyInfo p = t.GetType().GetProperty(propertyName);
				if (p != null) p.SetValue(t, v[0]); else t.GetType().GetField(propertyName).SetValue(t, v[0]);
			},
			new[] { endValue }, isRelative);
	}

	public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
	public GoTweenConfig setUpdateType(GoUpdateType updateType) { this.updateType = updateType; return this; }
}

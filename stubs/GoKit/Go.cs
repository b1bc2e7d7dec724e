// Stand-in for GoKit's Go and GoTween: Go.to starts a tween that a kept (DontDestroyOnLoad) object advances each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	static Go instance;
	readonly List<GoTween> tweens = new List<GoTween>();

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		if (instance == null)
		{
			instance = new GameObject("GoKit").AddComponent<Go>();
			DontDestroyOnLoad(instance.gameObject);
		}
		var tween = new GoTween(target, duration, config);
		instance.tweens.Add(tween);
		return tween;
	}

	void Update()
	{
		foreach (GoTween tween in tweens.ToArray())
			if (tween.Step(tween.config.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime))
				tweens.Remove(tween);
	}
}

public class GoTween
{
	readonly object target;
	readonly float duration;
	internal readonly GoTweenConfig config;
	float[][] start, end;
	float elapsed;

	internal GoTween(object target, float duration, GoTweenConfig config) { this.target = target; this.duration = duration; this.config = config; }

	// Moves the properties to where the eased time puts them; true once the tween is over (or its target destroyed).
	internal bool Step(float deltaTime)
	{
		if (target is UnityEngine.Object o && o == null) return true;
		List<GoTweenConfig.Property> props = config.properties;
		if (start == null)
		{
			start = new float[props.Count][];
			end = new float[props.Count][];
			for (int i = 0; i < props.Count; i++)
			{
				start[i] = props[i].get(target);
				end[i] = (float[])props[i].end.Clone();
				if (props[i].relative) for (int j = 0; j < end[i].Length; j++) end[i][j] += start[i][j];
			}
		}
		// GoKit tweens can also wait, repeat and call back on completion; here a tween runs once
		// from its first step to its end and is then dropped.
		elapsed = Math.Min(elapsed + deltaTime, duration);
		float k = Ease(config.easeType, duration > 0 ? elapsed / duration : 1f);
		for (int i = 0; i < props.Count; i++)
		{
			var v = new float[start[i].Length];
			for (int j = 0; j < v.Length; j++) v[j] = start[i][j] + (end[i][j] - start[i][j]) * k;
			props[i].set(target, v);
		}
		return elapsed >= duration;
	}

	// GoKit's (Penner's) curves over 0..1.
	static float Ease(GoEaseType type, float t)
	{
		switch (type)
		{
			case GoEaseType.CircIn: return 1f - MathF.Sqrt(1f - t * t);
			case GoEaseType.CircOut: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
			case GoEaseType.CircInOut:
				t *= 2f;
				return t < 1f ? -0.5f * (MathF.Sqrt(1f - t * t) - 1f) : 0.5f * (MathF.Sqrt(1f - (t - 2f) * (t - 2f)) + 1f);
			case GoEaseType.ElasticOut:
				if (t <= 0f || t >= 1f) return t;
				const float p = 0.3f;
				return MathF.Pow(2f, -10f * t) * MathF.Sin((t - p / 4f) * (2f * MathF.PI) / p) + 1f;
			default: return t;
		}
	}
}

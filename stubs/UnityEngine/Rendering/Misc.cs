// Stand-in for UnityEngine's particles, physics components, animation, text meshes and layers: values kept, nothing simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public float startSpeed { get; set; }
		public float emissionRate { get; set; }
		public void Play() { isPlaying = true; }
		public void Emit(int count) { }
	}

	public sealed class BoxCollider : Component { }
	public sealed class MeshCollider : Component
	{
		public Mesh sharedMesh { get; set; }
	}
	public sealed class Rigidbody : Component { }

	public sealed class Animator : Behaviour
	{
		public void Play(string stateName) { }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
	}

	// Evaluated as the engine does: Hermite segments between keys, held at the first and last key's value outside them.
	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				Keyframe a = keys[i - 1], b = keys[i];
				if (time >= b.time) continue;
				float d = b.time - a.time, s = (time - a.time) / d, s2 = s * s, s3 = s2 * s;
				return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * d + (3 * s2 - 2 * s3) * b.value + (s3 - s2) * b.inTangent * d;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; }
	}

	public struct LayerMask
	{
		static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };

		// The engine's built-in layers; a project layer gets the next free user layer (8 to 31) the first time it is named.
		public static int NameToLayer(string layerName)
		{
			int i = layers.IndexOf(layerName);
			if (i < 0 && layerName != null && layers.Count < 32) { i = layers.Count; layers.Add(layerName); }
			return i;
		}
	}
}

// Stand-in for UnityEngine's audio: sources keep their clip, volume, pitch and whether they play; no sound is made.
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object { }

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		[NonSerialized] bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		// Playing from Play until Stop or Pause, while the source is enabled and its object active.
		public bool isPlaying { get { return playing && isActiveAndEnabled; } }
		public void Play() { playing = isActiveAndEnabled; }
		public void Stop() { playing = false; }
		public void Pause() { playing = false; }
		public void PlayOneShot(AudioClip clip) { }
	}
}

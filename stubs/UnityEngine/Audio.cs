// Stand-in for the Unity engine's audio (the engine can't be had here): sources hold their settings and
// whether they play; no sound is made and a clip does not end by itself.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public float pitch = 1f;
		public AudioClip clip;
		public bool playOnAwake = true;
		[NonSerialized] bool playing;

		public bool isPlaying {
			get { return playing; }
		}

		// Plays the clip; without one nothing plays.
		public void Play ()
		{
			playing = clip != null;
		}

		public void Stop ()
		{
			playing = false;
		}

		void OnEnable ()
		{
			if (playOnAwake && clip != null)
				Play ();
		}

		void OnDisable ()
		{
			playing = false;
		}
	}
}

// Stand-in for the Unity engine's legacy Animation (the engine can't be had here): the named states
// and which one is playing; nothing is animated and a state does not end by itself.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}

	[Serializable]
	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
	}

	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState> ();
		[NonSerialized] string playing;
		[NonSerialized] List<string> queued = new List<string> ();

		// The state of that name, or null.
		public AnimationState this[string name] {
			get {
				foreach (AnimationState s in states)
					if (s.name == name)
						return s;
				return null;
			}
		}

		public void AddClip (AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null) {
				s = new AnimationState ();
				s.name = newName;
				states.Add (s);
			}
			s.clip = clip;
		}

		// Plays that state from now on (dropping the queue); false when there is no such state.
		public bool Play (string animation)
		{
			if (this[animation] == null)
				return false;
			playing = animation;
			queued.Clear ();
			return true;
		}

		public void CrossFade (string animation, float fadeLength)
		{
			Play (animation);
		}

		// Plays it after those before it; at once when nothing plays.
		public AnimationState CrossFadeQueued (string animation, float fadeLength)
		{
			AnimationState s = this[animation];
			if (s == null)
				return null;
			if (playing == null)
				playing = animation;
			else
				queued.Add (animation);
			return s;
		}

		public bool isPlaying {
			get { return playing != null; }
		}
	}
}

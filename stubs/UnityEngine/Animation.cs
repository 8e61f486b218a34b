// Stand-in for the Unity engine's legacy Animation (the engine can't be had here): the named states
// its clips give; nothing is animated.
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

		// Nothing is animated: there is nothing to fade.
		public void CrossFade (string animation, float fadeLength)
		{
		}

		// The state of that name, or null.
		public AnimationState CrossFadeQueued (string animation, float fadeLength)
		{
			return this[animation];
		}
	}
}

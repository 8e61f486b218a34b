// Stand-in for the Unity engine's MonoBehaviour, Coroutine and WaitForSeconds (the engine can't be had
// here): the base of scripts, with coroutines and delayed calls run by the frame loop (Host.Frame).
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	// Yielded from a coroutine: resumes it once that much game time has passed.
	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	// A running coroutine; yielding it from another coroutine waits until it ends.
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal int waitFrame;
		internal double waitUntil;
		internal object waitOn;
	}

	public class MonoBehaviour : Behaviour
	{
		// Runs the routine to its first yield at once, then on from the frame loop: null waits one
		// frame, WaitForSeconds game time, a Coroutine or IEnumerator until it ends, a WWW until done.
		// It ends when the object is destroyed or deactivated, not when the script is disabled.
		public Coroutine StartCoroutine (IEnumerator routine)
		{
			return Engine.StartRoutine (this, routine, null);
		}

		public Coroutine StartCoroutine (string methodName)
		{
			MethodInfo m = Messages.Find (GetType (), methodName, 0);
			if (m == null || !typeof (IEnumerator).IsAssignableFrom (m.ReturnType)) {
				Debug.LogError ("Coroutine '" + methodName + "' couldn't be started!", this);
				return null;
			}
			return Engine.StartRoutine (this, (IEnumerator) m.Invoke (this, null), methodName);
		}

		// Stops the coroutines this script started by that method name.
		public void StopCoroutine (string methodName)
		{
			Engine.StopRoutines (this, c => c.method == methodName);
		}

		public void StopCoroutine (IEnumerator routine)
		{
			Engine.StopRoutines (this, c => c.routine == routine);
		}

		// Calls the method of that name (no parameters) once time seconds of game time have passed.
		public void Invoke (string methodName, float time)
		{
			Engine.invokes.Add (new Engine.Invocation (this, methodName, Time.now + time, Time.frames));
		}
	}
}

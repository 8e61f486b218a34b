// Stand-in for the Unity engine's Input (the engine can't be had here): the mouse the host sets with
// Host.SetMouse.
namespace UnityEngine
{
	public static class Input
	{
		static Vector3 position;
		static bool held, pending, down;

		public static Vector3 mousePosition {
			get { return position; }
		}

		// True during the one frame after the left button (0) went down.
		public static bool GetMouseButtonDown (int button)
		{
			return button == 0 && down;
		}

		internal static void Set (Vector3 pos, bool leftDown)
		{
			position = pos;
			if (leftDown && !held)
				pending = true;
			held = leftDown;
		}

		internal static void BeginFrame ()
		{
			down = pending;
			pending = false;
		}

		internal static void EndFrame ()
		{
			down = false;
		}

		internal static void Reset ()
		{
			position = Vector3.zero;
			held = pending = down = false;
		}
	}
}

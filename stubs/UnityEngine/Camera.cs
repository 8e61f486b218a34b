// Stand-in for the Unity engine's Camera (the engine can't be had here): nothing is drawn; it only
// turns screen points into rays.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// Vertical field of view in degrees, and the screen size in pixels.
		const float fieldOfView = 60f;
		const int pixelWidth = 1024;
		const int pixelHeight = 768;

		// The first enabled camera of an active object named "MainCamera" (the engine goes by a tag of
		// that name; there are no tags here), else the first enabled one.
		public static Camera main {
			get {
				Camera first = null;
				foreach (Component c in Engine.components) {
					Camera cam = c as Camera;
					if ((object) cam == null || cam.destroyed || !cam.m_Enabled || !cam.go.Live)
						continue;
					if (cam.go.name == "MainCamera")
						return cam;
					if (first == null)
						first = cam;
				}
				return first;
			}
		}

		// A ray from the camera's position through the screen point (x, y in pixels, 0,0 at the bottom
		// left): the screen centre looks along the camera's forward, the top and bottom edges are
		// fieldOfView/2 above and below it, x scales the same per pixel.
		public Ray ScreenPointToRay (Vector3 position)
		{
			float half = pixelHeight / 2f;
			float t = (float) Math.Tan (fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3 ((position.x - pixelWidth / 2f) / half * t, (position.y - half) / half * t, 1f);
			return new Ray (transform.position, transform.rotation * local);
		}
	}
}

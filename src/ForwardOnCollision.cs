using UnityEngine;

/// <summary>
/// Passes its car's collisions on to the objects in to.
/// </summary>
public class ForwardOnCollision : MonoBehaviour {
	public GameObject[] to;
}

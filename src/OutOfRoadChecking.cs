using UnityEngine;

/// <summary>
/// Tells the objects in forwardOnOutTo when its car leaves the road.
/// </summary>
public class OutOfRoadChecking : MonoBehaviour {
	public GameObject[] forwardOnOutTo;
}

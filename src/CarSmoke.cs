using UnityEngine;

/// <summary>
/// Tyre smoke of a network car.
/// </summary>
public class CarSmoke : MonoBehaviour {
}

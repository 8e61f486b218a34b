using UnityEngine;

/// <summary>
/// Exhaust flames of a network car.
/// </summary>
public class FlameCreator : MonoBehaviour {
}

using UnityEngine;

/// <summary>
/// A car's lights.
/// </summary>
public class Lights : MonoBehaviour {
}

using UnityEngine;

/// <summary>
/// Marks the place on a car where a number plate goes.
/// </summary>
public class AttachPlate : MonoBehaviour {
}

using UnityEngine;

/// <summary>
/// Speed fines for the car it sits on.
/// </summary>
public class CarSpeedFines : MonoBehaviour {
}

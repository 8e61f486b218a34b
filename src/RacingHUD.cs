using UnityEngine;

/// <summary>
/// The race's on-screen display; shows the car it is given.
/// </summary>
public class RacingHUD : MonoBehaviour {
	public GameObject Car;
}

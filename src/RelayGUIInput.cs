using UnityEngine;

/// <summary>
/// Hands the on-screen driving controls to the car; SelectedCar2 points it at the spawned car.
/// </summary>
public class RelayGUIInput : MonoBehaviour {
	public GameObject CarObject;
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs the race for the player's car and the other cars on the track (AI and other players' copies).
/// </summary>
public class RacingSystem : MonoBehaviour {
	public GameObject CarObject;
	public List<GameObject> aiCars = new List<GameObject> ();
}

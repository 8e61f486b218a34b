using UnityEngine;

/// <summary>
/// Extra pull down on the player's own online car.
/// </summary>
public class GravityPull : MonoBehaviour {
}

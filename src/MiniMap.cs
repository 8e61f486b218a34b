using UnityEngine;

/// <summary>
/// The minimap camera; follows its target car.
/// </summary>
public class MiniMap : MonoBehaviour {
	public GameObject target;
}

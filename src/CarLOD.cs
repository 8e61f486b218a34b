using UnityEngine;

/// <summary>
/// Level of detail of a car; playerName is the name tag shown over another player's car.
/// </summary>
public class CarLOD : MonoBehaviour {
	public UILabel playerName;
}

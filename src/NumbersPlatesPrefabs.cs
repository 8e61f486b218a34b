using UnityEngine;

/// <summary>
/// Holds the number plate prefab and puts a plate with the given texts on each AttachPlate point of a car.
/// </summary>
public class NumbersPlatesPrefabs : MonoBehaviour {
	public GameObject platePrefab;

	public void LinkToCar (GameObject car, string player_Area_plate, string player_code_plate, string player_number_plate) {
		foreach (AttachPlate point in car.GetComponentsInChildren<AttachPlate> ()) {
			// A point that already carries a plate gets its texts replaced, so linking again adds no plate.
			NumberPlateSetter setter = point.GetComponentInChildren<NumberPlateSetter> ();
			if (setter == null) {
				GameObject plate = (GameObject)Instantiate (platePrefab);
				plate.transform.parent = point.transform;
				plate.transform.localPosition = Vector3.zero;
				plate.transform.localRotation = Quaternion.identity;
				setter = plate.GetComponent<NumberPlateSetter> ();
			}
			setter.SetPlate (player_Area_plate, player_code_plate, player_number_plate);
		}
	}
}

using UnityEngine;

/// <summary>
/// The board a car carries: shows the car's name, its driver's name and the player's image, as
/// NetworkRigidbody sends them.
/// </summary>
public class InfoBoard : MonoBehaviour {
	public UILabel carNameLabel;

	public UILabel driverNameLabel;

	public UITextureDynamic image;

	void SetCarName (string carName) {
		carNameLabel.text = carName;
	}

	void SetDriverName (string driverName) {
		driverNameLabel.text = driverName;
	}

	void SetImageName (string imageName) {
		image.File = imageName;
	}
}

// Stand-in for the vehicle physics package's CarMain (the package can't be had here): the scene's
// list of cars and the one selected for the player to drive, no physics.
using UnityEngine;

public class CarMain : MonoBehaviour
{
	// Slot 0 is the player's car.
	public CarControl[] Cars = new CarControl[1];

	public CarControl SelectedCar;

	public void SelectCar(CarControl car)
	{
		SelectedCar = car;
	}
}

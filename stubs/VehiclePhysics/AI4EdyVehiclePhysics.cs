// Stand-in for the vehicle physics package's AI driver (the package can't be had here): applyInput
// says whether the AI's inputs drive the car; no physics.
using UnityEngine;

public class AI4EdyVehiclePhysics : MonoBehaviour
{
	public bool applyInput = true;
}

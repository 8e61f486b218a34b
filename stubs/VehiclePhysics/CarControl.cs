// Stand-in for the vehicle physics package's CarControl (the package can't be had here): the car's
// current driving inputs, no physics.
using UnityEngine;

public class CarControl : MonoBehaviour
{
	public float motorInput;
	public float steerInput;
	public int gearInput;
	public float brakeInput;
	public float handbrakeInput;
	public bool flagOut;
	public bool honkHorn;
	public bool lightsOn;
	public bool hazardsOn;
}

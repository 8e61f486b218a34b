// Stand-in for the NGUI UI kit's UICamera (the kit can't be had here): the camera that sends UI
// events. The scripts only hold a reference to it.
using UnityEngine;

public class UICamera : MonoBehaviour
{
}

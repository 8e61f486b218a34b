// Stand-in for the NGUI UI kit's UIPanel (the kit can't be had here): the component that draws the
// widgets under it. The scripts only find and destroy it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}

// Stand-in for the NGUI UI kit's UIPopupList (the kit can't be had here): a drop-down list. The
// scripts only require it on their object.
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
}

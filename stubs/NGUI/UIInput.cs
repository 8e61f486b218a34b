// Stand-in for the NGUI UI kit's UIInput (the kit can't be had here): a text entry field.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	// Most characters that typing may enter; 0 means no limit (as in the kit).
	public int maxChars;

	// What the field holds; set directly, it is not cut to maxChars.
	public string text = "";
}

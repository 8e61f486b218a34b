// Stand-in for the NGUI UI kit's UIWidget (the kit can't be had here): a drawn element with a tint.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	// Asks the panel to rebuild the widget's geometry; nothing is drawn here, so there is none to rebuild.
	public void MarkAsChanged ()
	{
	}
}

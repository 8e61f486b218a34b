using UnityEngine;

/// <summary>
/// A car window that opens and closes: the glass is hidden while it is open.
/// </summary>
public class FreeWillyWindow : MonoBehaviour {
	public GameObject glass;

	public void OpenWindow () {
		glass.SetActive (false);
	}

	public void CloseWindow () {
		glass.SetActive (true);
	}
}

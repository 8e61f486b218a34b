using UnityEngine;

/// <summary>
/// Unlock button of a paid item. OnInAppVerificationComplete is called once an in-app purchase has
/// been verified; nothing else calls it.
/// </summary>
public class ToggleUnlockButton : MonoBehaviour {

	public delegate void _OnInAppVerificationComplete ();

	public static _OnInAppVerificationComplete OnInAppVerificationComplete;
}

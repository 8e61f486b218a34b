using UnityEngine;

/// <summary>
/// The car scroller's next button. A car stays locked while its "_locked_status" pref reads "true";
/// only a verified purchase changes that pref.
/// </summary>
public class scrollerNextButton : MonoBehaviour {

	public bool IsSelectedCarLocked () {
		string _carStatusKey = CarInformations.GetSelectedCarID () + "_locked_status";
		return PlayerPrefsWrapper.GetString (_carStatusKey).Equals ("true");
	}
}

using UnityEngine;

/// <summary>
/// The online match's game manager; instance is the one in the loaded scene.
/// </summary>
public class InitializeMultiplayerTimeTrialMode : MonoBehaviour {
	public static InitializeMultiplayerTimeTrialMode instance;

	public bool isFreeMode;

	public bool isWatcher;

	void Awake () {
		instance = this;
	}
}

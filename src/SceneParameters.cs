using UnityEngine;

/// <summary>
/// Settings of the loaded scene: its cubemap and the names of its features ("Snow", "Sand", ...).
/// </summary>
public class SceneParameters : MonoBehaviour {
	public static SceneParameters Instance;

	public Cubemap cubmap;

	public string[] parameters = new string[0];

	void Awake () {
		Instance = this;
	}

	// False when the scene has no SceneParameters.
	public static bool ParamExist (string param) {
		return Instance != null && System.Array.IndexOf (Instance.parameters, param) >= 0;
	}
}

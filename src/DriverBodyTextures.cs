using UnityEngine;

/// <summary>
/// Main asset of the drivers bundle: the names of the driver body texture bundles.
/// </summary>
public class DriverBodyTextures : MonoBehaviour {
	public string[] textures;
}

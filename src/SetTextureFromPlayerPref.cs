using UnityEngine;

/// <summary>
/// Puts a texture on this renderer: the one saved under prefName, or one sent by another player.
/// </summary>
public class SetTextureFromPlayerPref : MonoBehaviour {
	public string prefName;

	public void LoadLocal () {
		string textureName = PlayerPrefsWrapper.GetString (prefName);
		if (!string.IsNullOrEmpty (textureName)) {
			doSet (textureName);
		}
	}

	public void doSet (string textureName) {
		renderer.material.mainTexture = (Texture2D)Resources.Load (textureName, typeof (Texture2D));
	}
}

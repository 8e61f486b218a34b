using UnityEngine;

/// <summary>
/// Dresses the racer model: puts the body, face, helmet and flag textures on its renderers. An empty
/// name leaves that part as it is.
/// </summary>
public class PrepareRacer : MonoBehaviour {
	public Renderer body;

	public Renderer face;

	public Renderer helmet;

	public Renderer flag;

	public void Init (string body_texture, string face_texture, string helmet_texture, string flag_texture) {
		SetTexture (body, body_texture);
		SetTexture (face, face_texture);
		SetTexture (helmet, helmet_texture);
		SetTexture (flag, flag_texture);
	}

	void SetTexture (Renderer part, string textureName) {
		if (part == null || string.IsNullOrEmpty (textureName)) {
			return;
		}
		part.material.mainTexture = (Texture2D)Resources.Load (TexturesReplacerListData.GetAlternativeTextureName (textureName), typeof (Texture2D));
	}
}

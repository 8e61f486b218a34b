using UnityEngine;

/// <summary>
/// The list of textures to replace, kept as the Resources asset "TexturesReplacerListData": a texture
/// named in textureNames is loaded under the alternative name at the same index. Without the asset, or
/// for a name not listed, the name stays.
/// </summary>
public class TexturesReplacerListData : ScriptableObject {
	public string[] textureNames = new string[0];

	public string[] alternativeNames = new string[0];

	public static string GetAlternativeTextureName (string textureName) {
		TexturesReplacerListData data = Resources.Load ("TexturesReplacerListData", typeof (TexturesReplacerListData)) as TexturesReplacerListData;
		if (data != null) {
			int index = System.Array.IndexOf (data.textureNames, textureName);
			if (index >= 0) {
				return data.alternativeNames [index];
			}
		}
		return textureName;
	}
}

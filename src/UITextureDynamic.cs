using UnityEngine;

/// <summary>
/// A UI image given by name: setting File loads that texture from Resources.
/// </summary>
public class UITextureDynamic : MonoBehaviour
{
	string file;

	public Texture2D mainTexture { get; private set; }

	public string File {
		get { return file; }
		set {
			file = value;
			mainTexture = Resources.Load<Texture2D> (value);
		}
	}
}

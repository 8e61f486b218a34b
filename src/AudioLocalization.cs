using UnityEngine;

/// <summary>
/// Marks an audio object as localized for the listed languages; ControlAudioVolume plays the
/// clip of the current language when it is in the list.
/// </summary>
public class AudioLocalization : MonoBehaviour
{
	public LanguageCode[] languageCode = new LanguageCode[0];
}

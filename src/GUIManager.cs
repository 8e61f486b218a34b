using UnityEngine;

/// <summary>
/// The scene's menu screen around the inbox; the inbox hands the chat back to it when it closes.
/// </summary>
public class GUIManager : MonoBehaviour
{
	public static GUIManager instance;

	void Awake ()
	{
		instance = this;
	}

	/// <summary>
	/// Shows again the global chat that the inbox hid.
	/// </summary>
	public void EnableChat ()
	{
		if (ChatView.instance != null && ChatView.instance.anchor != null)
			ChatView.instance.anchor.SetActive (true);
	}
}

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
	/// Shows again the global chat that the inbox hid; a hidden chat view is not found by
	/// ChatView.instance, so the chat panel's own view is used then.
	/// </summary>
	public void EnableChat ()
	{
		ChatView view = ChatView.instance != null ? ChatView.instance : ChatRoom.Instance != null ? ChatRoom.Instance.chatView : null;
		if (view != null && view.anchor != null)
			view.anchor.SetActive (true);
	}
}

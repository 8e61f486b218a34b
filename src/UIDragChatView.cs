using UnityEngine;

/// <summary>
/// Hands NGUI drags on the chat area to the chat view, which scrolls its rows.
/// </summary>
public class UIDragChatView : MonoBehaviour
{
	public ChatView chatView;

	void OnDrag (Vector2 delta)
	{
		ChatView view = chatView != null ? chatView : ChatView.instance;
		if (view != null) {
			view.Drag (delta);
		}
	}
}

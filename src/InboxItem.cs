using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of an inbox page showing one friend: the "name" label, and through SetupOverride the
/// "online" marker and the "unread" count. A click opens the chat with the friend.
/// </summary>
public class InboxItem : MonoBehaviour
{
	public IMResponeFriend friend;
	protected UILabel nameLabel;
	protected GameObject onlineMark;
	protected UILabel unreadLabel;
	GameObject page;

	protected void Awake ()
	{
		nameLabel = utiles.findChildByName<UILabel> (gameObject, "name", true);
		onlineMark = utiles.findChildByName (gameObject, "online", true);
		unreadLabel = utiles.findChildByName<UILabel> (gameObject, "unread", true);
	}

	protected void OnEnable ()
	{
		InboxManager.OnReceiveIMFriends += OnReceiveIMFriends;
		InboxManager.OnReceiveIMMessages += OnReceiveIMMessages;
		Refresh ();
	}

	protected void OnDisable ()
	{
		InboxManager.OnReceiveIMFriends -= OnReceiveIMFriends;
		InboxManager.OnReceiveIMMessages -= OnReceiveIMMessages;
	}

	/// <summary>
	/// Shows the friend; page is the page the row is in, shown again when the chat closes.
	/// </summary>
	public void Setup (IMResponeFriend frnd, GameObject page)
	{
		friend = frnd;
		this.page = page;
		Refresh ();
	}

	void Refresh ()
	{
		if (friend == null)
			return;
		if (nameLabel)
			nameLabel.text = friend.name;
		SetupOverride ();
	}

	/// <summary>
	/// The parts of the row that depend on the kind of page.
	/// </summary>
	public virtual void SetupOverride ()
	{
		if (onlineMark)
			onlineMark.SetActive (friend.isOnline);
		if (unreadLabel) {
			int unread = InboxManager.instance.GetUnreadCount (friend);
			unreadLabel.gameObject.SetActive (unread > 0);
			unreadLabel.text = unread.ToString ();
		}
	}

	void OnClick ()
	{
		if (friend != null && !friend.isBlocked)
			InboxUIHandler.instance.OpenChat (friend, page);
	}

	void OnReceiveIMFriends (List<IMResponeFriend> iMFriends)
	{
		if (friend != null && iMFriends.Exists (x => x.friendID == friend.friendID))
			Refresh ();
	}

	void OnReceiveIMMessages (List<IMMessage> iMsgs)
	{
		if (friend != null && iMsgs.Exists (x => x.userID == friend.friendID))
			Refresh ();
	}
}

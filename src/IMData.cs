using System.Collections.Generic;

/// <summary>
/// One private message; time is the server time in ms, as text.
/// </summary>
public class IMMessage
{
	public string userID;
	public string to;
	public string name;
	public string message;
	public string time;
}

/// <summary>
/// Where a contact stands with the player: nothing yet, a request either way, or friends.
/// </summary>
public enum IMFriendStatus
{
	None,
	RequestSent,
	RequestReceived,
	Friends
}

/// <summary>
/// A contact of the player: a friend, a request either way, or someone he exchanged messages with.
/// InboxManager keeps one object per friendID and updates it in place.
/// </summary>
public class IMResponeFriend
{
	public string friendID;
	public string name;
	public IMFriendStatus status;
	public bool isBlocked;
	public bool isMute;
	public bool isOnline;
	public string roomID;
	/// <summary>
	/// Time in ms of the last message of the chat; 0 with none.
	/// </summary>
	public long lastNewMsgTime;
	/// <summary>
	/// Messages of the friend up to this time in ms have been read.
	/// </summary>
	public long lastReadMsgTime;

	public bool canSendFriendRequest ()
	{
		return status == IMFriendStatus.None;
	}

	public bool isFriendRequestPending ()
	{
		return status == IMFriendStatus.RequestSent;
	}

	public bool isFriendRequestReceived ()
	{
		return status == IMFriendStatus.RequestReceived;
	}

	/// <summary>
	/// Forgets the chat kept on this device.
	/// </summary>
	public void RemoveLocalData ()
	{
		InboxManager.instance.RemoveMessages (friendID);
		lastNewMsgTime = 0;
	}

	public override string ToString ()
	{
		return name + " (" + friendID + ")";
	}
}

public class IMFriendMute
{
	public string friendID;
	public bool isMute;
}

public class IMFriendRoomStatus
{
	public string friendID;
	public string roomID;
}

/// <summary>
/// A news item from the game; time in ms.
/// </summary>
public class IMNews
{
	public int id;
	public string title;
	public string message;
	public long time;
	public bool isRead;
}

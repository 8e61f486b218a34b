using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's inbox: friends, private messages and news heard from the IM server, what of them is
/// unread, and the inbox events. The server's answers are read in Update and raised from there, the
/// friends and messages of one frame each as one list.
/// </summary>
public class InboxManager : MonoBehaviour, IMServer.IListener
{
	public delegate void _OnReceiveIMMessages (List<IMMessage> iMsgs);

	public delegate void _OnReceiveIMFriends (List<IMResponeFriend> iMFriends);

	public delegate void _OnReceiveIMFriendMute (IMFriendMute iMFriendMute);

	public delegate void _OnReceiveIMFriendRoomStatus (IMFriendRoomStatus friend);

	public delegate void _OnSocketError (string error);

	public static InboxManager instance;
	public static _OnReceiveIMMessages OnReceiveIMMessages;
	public static _OnReceiveIMFriends OnReceiveIMFriends;
	public static _OnReceiveIMFriendMute OnReceiveIMFriendMute;
	public static _OnReceiveIMFriendRoomStatus OnReceiveIMFriendRoomStatus;
	public static _OnSocketError OnSocketError;

	/// <summary>
	/// Shown while anything in the inbox is unread.
	/// </summary>
	public GameObject notificationIcon;
	public float reconnectInterval = 5f;
	public List<IMResponeFriend> friends = new List<IMResponeFriend> ();
	public List<IMNews> news = new List<IMNews> ();
	public bool authenticated;

	Dictionary<string, List<IMMessage>> messages = new Dictionary<string, List<IMMessage>> ();
	IMServer.Connection connection;
	string userId;
	float nextConnect;
	List<IMResponeFriend> newFriends = new List<IMResponeFriend> ();
	List<IMMessage> newMsgs = new List<IMMessage> ();
	bool changed;
	static long serverTime;
	static float serverTimeAt;

	/// <summary>
	/// The IM server's clock, from the time it gave at sign-in.
	/// </summary>
	public static long ServerTimeInSeconds {
		get { return (serverTime + (long)((Time.realtimeSinceStartup - serverTimeAt) * 1000)) / 1000; }
	}

	public bool IsAlive {
		get { return connection != null && connection.IsOpen; }
	}

	/// <summary>
	/// Unread messages of friends neither blocked nor muted.
	/// </summary>
	public int totalUnreadMsgsCount {
		get {
			int count = 0;
			foreach (IMResponeFriend frnd in friends) {
				if (!frnd.isBlocked && !frnd.isMute) {
					count += GetUnreadCount (frnd);
				}
			}
			return count;
		}
	}

	public int totalRequestsCount {
		get { return friends.FindAll (x => x.isFriendRequestReceived () && !x.isBlocked).Count; }
	}

	public int totalUnreadNewsCount {
		get { return news.FindAll (x => !x.isRead).Count; }
	}

	void Awake ()
	{
		if (instance != null && instance != this) {
			Destroy (gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void OnDestroy ()
	{
		if (connection != null) {
			connection.Close ();
		}
	}

	/// <summary>
	/// Signs in to the IM server once the player is signed in, and again a while after the link is
	/// lost; then hands on what the server sent.
	/// </summary>
	void Update ()
	{
		if (connection != null) {
			connection.Service ();
		}
		if (!IsAlive && Social.localUser.authenticated && Time.time >= nextConnect) {
			nextConnect = Time.time + reconnectInterval;
			userId = ConfigFile.UserId;
			string name = PlayerPrefsWrapper.GetString ("playerName", Social.localUser.userName);
			if (string.IsNullOrEmpty (name))
				name = userId;
			connection = IMServer.Connect (userId, name, this);
			connection.Service ();
		}
		if (newFriends.Count > 0) {
			List<IMResponeFriend> f = newFriends;
			newFriends = new List<IMResponeFriend> ();
			if (OnReceiveIMFriends != null) {
				OnReceiveIMFriends (f);
			}
		}
		if (newMsgs.Count > 0) {
			List<IMMessage> m = newMsgs;
			newMsgs = new List<IMMessage> ();
			if (OnReceiveIMMessages != null) {
				OnReceiveIMMessages (m);
			}
		}
		if (changed) {
			changed = false;
			SetInboxNotification (false);
		}
	}

	// ------------------------ :: queries :: --------------------------
	public IMResponeFriend GetFriendById (string id)
	{
		return friends.Find (x => x.friendID == id);
	}

	/// <summary>
	/// The chat with that user as received, empty when there is none.
	/// </summary>
	public List<IMMessage> GetUserMessages (string friendID)
	{
		List<IMMessage> msgs;
		if (messages.TryGetValue (friendID, out msgs)) {
			return msgs;
		}
		return new List<IMMessage> ();
	}

	public int GetUnreadCount (IMResponeFriend frnd)
	{
		return GetUserMessages (frnd.friendID).FindAll (x => x.userID == frnd.friendID && long.Parse (x.time) > frnd.lastReadMsgTime).Count;
	}

	public void RemoveMessages (string friendID)
	{
		messages.Remove (friendID);
	}

	// ------------------------ :: requests :: --------------------------
	public void SendIMessage (string to, string toName, string msg)
	{
		if (IsAlive)
			connection.Send (to, toName, msg);
	}

	/// <summary>
	/// Everything the friend sent so far counts as read, here and on the server.
	/// </summary>
	public void MarkAsRead (IMResponeFriend frnd)
	{
		long last = 0;
		foreach (IMMessage msg in GetUserMessages (frnd.friendID)) {
			if (msg.userID == frnd.friendID)
				last = Math.Max (last, long.Parse (msg.time));
		}
		if (last > frnd.lastReadMsgTime) {
			frnd.lastReadMsgTime = last;
			changed = true;
			if (IsAlive)
				connection.MarkRead (frnd.friendID, last);
		}
	}

	public void MarkNewsAsRead (IMNews item)
	{
		if (item.isRead)
			return;
		item.isRead = true;
		changed = true;
		if (IsAlive)
			connection.MarkNewsRead (item.id);
	}

	/// <summary>
	/// Sends a friend request, or accepts the one received.
	/// </summary>
	public void AddFriend (string friendID)
	{
		if (IsAlive)
			connection.AddFriend (friendID);
	}

	public void DeleteFriend (string friendID)
	{
		if (IsAlive)
			connection.DeleteFriend (friendID);
	}

	/// <summary>
	/// Deletes on the server the chat up to that time (ms); later messages stay.
	/// </summary>
	public void DeleteFriendChat (string friendID, long upTo)
	{
		if (IsAlive)
			connection.DeleteChat (friendID, upTo);
	}

	public void MuteFriend (string friendID, bool mute)
	{
		if (IsAlive)
			connection.Mute (friendID, mute);
	}

	public void BlockFriend (string friendID)
	{
		if (IsAlive)
			connection.Block (friendID);
	}

	public void UnBlockFriend (string friendID)
	{
		if (IsAlive)
			connection.Unblock (friendID);
	}

	/// <summary>
	/// Shows the inbox notification when asked to or while anything is unread, else hides it.
	/// </summary>
	public void SetInboxNotification (bool show)
	{
		if (notificationIcon)
			notificationIcon.SetActive (show || totalUnreadMsgsCount + totalRequestsCount + totalUnreadNewsCount > 0);
	}

	// ------------------------ :: server answers :: --------------------------
	void IMServer.IListener.OnAuthenticated (long time)
	{
		authenticated = true;
		serverTime = time;
		serverTimeAt = Time.realtimeSinceStartup;
	}

	void IMServer.IListener.OnFriends (List<IMServer.Friend> list)
	{
		foreach (IMServer.Friend f in list) {
			IMResponeFriend frnd = GetFriendById (f.Id);
			if (frnd == null) {
				frnd = new IMResponeFriend ();
				frnd.friendID = f.Id;
				friends.Add (frnd);
			}
			frnd.name = f.Name;
			// Both enums list the states in the same order.
			frnd.status = (IMFriendStatus)(int)f.State;
			frnd.isBlocked = f.Blocked;
			frnd.isMute = f.Muted;
			frnd.isOnline = f.Online;
			frnd.roomID = f.RoomId;
			frnd.lastNewMsgTime = f.LastMsgTime;
			frnd.lastReadMsgTime = Math.Max (frnd.lastReadMsgTime, f.ReadUpTo);
			newFriends.Remove (frnd);
			newFriends.Add (frnd);
		}
		changed = true;
	}

	/// <summary>
	/// Keeps each message under the other side of its chat; one already kept is not kept or raised
	/// again.
	/// </summary>
	void IMServer.IListener.OnMessages (List<IMServer.Message> list)
	{
		foreach (IMServer.Message m in list) {
			string other = m.From == userId ? m.To : m.From;
			string time = m.Time.ToString ();
			List<IMMessage> msgs;
			if (!messages.TryGetValue (other, out msgs)) {
				msgs = new List<IMMessage> ();
				messages [other] = msgs;
			}
			if (msgs.Exists (x => x.time == time && x.userID == m.From))
				continue;
			IMMessage msg = new IMMessage ();
			msg.userID = m.From;
			msg.to = m.To;
			msg.name = m.FromName;
			msg.message = m.Text;
			msg.time = time;
			msgs.Add (msg);
			newMsgs.Add (msg);
		}
		changed = true;
	}

	void IMServer.IListener.OnFriendMute (string friendId, bool isMute)
	{
		IMResponeFriend frnd = GetFriendById (friendId);
		if (frnd != null)
			frnd.isMute = isMute;
		changed = true;
		IMFriendMute mute = new IMFriendMute ();
		mute.friendID = friendId;
		mute.isMute = isMute;
		if (OnReceiveIMFriendMute != null)
			OnReceiveIMFriendMute (mute);
	}

	void IMServer.IListener.OnFriendRoomStatus (string friendId, string roomId)
	{
		IMResponeFriend frnd = GetFriendById (friendId);
		if (frnd != null)
			frnd.roomID = roomId;
		IMFriendRoomStatus status = new IMFriendRoomStatus ();
		status.friendID = friendId;
		status.roomID = roomId;
		if (OnReceiveIMFriendRoomStatus != null)
			OnReceiveIMFriendRoomStatus (status);
	}

	void IMServer.IListener.OnNews (List<IMServer.News> list)
	{
		foreach (IMServer.News n in list) {
			IMNews item = news.Find (x => x.id == n.Id);
			if (item == null) {
				item = new IMNews ();
				item.id = n.Id;
				news.Add (item);
			}
			item.title = n.Title;
			item.message = n.Text;
			item.time = n.Time;
			item.isRead = item.isRead || n.Read;
		}
		changed = true;
	}

	void IMServer.IListener.OnSocketError (string error)
	{
		nextConnect = Time.time + reconnectInterval;
		if (OnSocketError != null)
			OnSocketError (error);
	}
}

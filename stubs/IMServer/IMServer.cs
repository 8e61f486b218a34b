// Stand-in for the game's instant-message (inbox) server, which can't be had here.
// In-process and shared by the whole process: it keeps the users, each user's contacts (friend request
// sent or received, friends, blocked, muted, read up to), each user's own copy of the messages of his
// chats (times in ms) and the news. A client connects with Connect and sends its requests through the
// Connection; the answers wait on the connection until the client calls Service(), as data read from a
// socket on the main loop. The static calls below the Connection act for any user: the host and tests
// use them to play "another user".
using System;
using System.Collections.Generic;

public static class IMServer
{
	public enum FriendState { None, RequestSent, RequestReceived, Friends }

	/// <summary>
	/// One contact as its owner sees it.
	/// </summary>
	public class Friend
	{
		public string Id;
		public string Name;
		public FriendState State;
		public bool Blocked;
		public bool Muted;
		public bool Online;
		public string RoomId;
		public long LastMsgTime;
		public long ReadUpTo;
	}

	public class Message
	{
		public string From;
		public string FromName;
		public string To;
		public string Text;
		public long Time;
	}

	public class News
	{
		public int Id;
		public string Title;
		public string Text;
		public long Time;
		public bool Read;
	}

	/// <summary>
	/// What a client hears from the server.
	/// </summary>
	public interface IListener
	{
		void OnAuthenticated (long serverTime);
		void OnFriends (List<Friend> friends);
		void OnMessages (List<Message> messages);
		void OnFriendMute (string friendId, bool isMute);
		void OnFriendRoomStatus (string friendId, string roomId);
		void OnNews (List<News> news);
		void OnSocketError (string error);
	}

	public class Connection
	{
		internal readonly string userId;
		internal readonly IListener listener;
		internal readonly Queue<Action> answers = new Queue<Action> ();

		internal Connection (string userId, IListener listener)
		{
			this.userId = userId;
			this.listener = listener;
			IsOpen = true;
		}

		public bool IsOpen { get; internal set; }

		/// <summary>
		/// Hands the waiting answers to the listener, in the order the server sent them.
		/// </summary>
		public void Service ()
		{
			while (answers.Count > 0) {
				answers.Dequeue () ();
			}
		}

		public void Send (string to, string toName, string text) { if (IsOpen) SendMessage (userId, to, text, toName); }
		public void AddFriend (string friendId) { if (IsOpen) IMServer.AddFriend (userId, friendId); }
		public void DeleteFriend (string friendId) { if (IsOpen) IMServer.DeleteFriend (userId, friendId); }
		public void DeleteChat (string friendId, long upTo) { if (IsOpen) IMServer.DeleteChat (userId, friendId, upTo); }
		public void Mute (string friendId, bool mute) { if (IsOpen) IMServer.Mute (userId, friendId, mute); }
		public void Block (string friendId) { if (IsOpen) IMServer.Block (userId, friendId); }
		public void Unblock (string friendId) { if (IsOpen) IMServer.Unblock (userId, friendId); }
		public void MarkRead (string friendId, long upTo) { if (IsOpen) IMServer.MarkRead (userId, friendId, upTo); }
		public void MarkNewsRead (int newsId) { if (IsOpen) IMServer.MarkNewsRead (userId, newsId); }

		/// <summary>
		/// The client hangs up: nothing more is delivered and the user goes offline.
		/// </summary>
		public void Close ()
		{
			if (IsOpen) {
				answers.Clear ();
				Drop ();
			}
		}

		/// <summary>
		/// Nothing more is sent on this connection; if it is still the user's, he goes offline.
		/// </summary>
		internal void Drop ()
		{
			IsOpen = false;
			User u;
			if (users.TryGetValue (userId, out u) && u.connection == this) {
				u.connection = null;
				SetOnline (userId, false);
			}
		}
	}

	class Contact
	{
		public FriendState state;
		public bool blocked;
		public bool muted;
		public long readUpTo;
	}

	class User
	{
		public string id;
		public string name;
		public bool online;
		public string roomId;
		public Connection connection;
		public Dictionary<string, Contact> contacts = new Dictionary<string, Contact> ();
		public List<Message> messages = new List<Message> ();
		public HashSet<int> readNews = new HashSet<int> ();
	}

	class Post
	{
		public News news;
		public string to;
	}

	static Dictionary<string, User> users = new Dictionary<string, User> ();
	static List<Post> posts = new List<Post> ();
	static long lastTime;

	// ------------------------ :: host side :: --------------------------

	public static void Reset ()
	{
		users.Clear ();
		posts.Clear ();
		lastTime = 0;
	}

	/// <summary>
	/// Registers a user (or renames one) without connecting him.
	/// </summary>
	public static void AddUser (string id, string name, bool online = false)
	{
		GetUser (id, name).name = name;
		SetOnline (id, online);
	}

	/// <summary>
	/// The room the user is playing in (null or empty: none); his contacts hear of it.
	/// </summary>
	public static void SetRoom (string id, string roomId)
	{
		GetUser (id, null).roomId = roomId;
		foreach (User owner in Owners (id)) {
			Push (owner, l => l.OnFriendRoomStatus (id, roomId));
		}
	}

	/// <summary>
	/// Drops the user's connection as a broken socket would: the client hears an empty error.
	/// </summary>
	public static void Disconnect (string id)
	{
		Connection c = GetUser (id, null).connection;
		if (c != null) {
			c.answers.Enqueue (() => c.listener.OnSocketError (string.Empty));
			c.Drop ();
		}
	}

	/// <summary>
	/// A news item for one user, or for every user when to is null.
	/// </summary>
	public static int PostNews (string title, string text, string to = null)
	{
		News n = new News { Id = posts.Count + 1, Title = title, Text = text, Time = Now () };
		posts.Add (new Post { news = n, to = to });
		foreach (User u in users.Values) {
			if (to == null || to == u.id) {
				News copy = Copy (n, u);
				Push (u, l => l.OnNews (new List<News> { copy }));
			}
		}
		return n.Id;
	}

	/// <summary>
	/// The messages the user holds, oldest first.
	/// </summary>
	public static List<Message> Messages (string id)
	{
		return GetUser (id, null).messages.ConvertAll (Copy);
	}

	/// <summary>
	/// The contact as its owner sees it, or null.
	/// </summary>
	public static Friend ContactOf (string id, string friendId)
	{
		User u = GetUser (id, null);
		return u.contacts.ContainsKey (friendId) ? ToFriend (u, friendId) : null;
	}

	public static bool IsNewsRead (string id, int newsId)
	{
		return GetUser (id, null).readNews.Contains (newsId);
	}

	// ------------------------ :: requests :: --------------------------

	/// <summary>
	/// Opens a session for the user (an empty id is refused with null). The client first hears that
	/// it is authenticated with the server time, then all its contacts, messages and news.
	/// </summary>
	public static Connection Connect (string id, string name, IListener listener)
	{
		if (string.IsNullOrEmpty (id)) {
			return null;
		}
		User u = GetUser (id, name);
		u.name = name;
		if (u.connection != null) {
			u.connection.Close ();
		}
		Connection c = new Connection (id, listener);
		u.connection = c;
		long time = Now ();
		List<Friend> friends = new List<Friend> ();
		foreach (string friendId in u.contacts.Keys) {
			friends.Add (ToFriend (u, friendId));
		}
		List<Message> messages = u.messages.ConvertAll (Copy);
		List<News> news = new List<News> ();
		foreach (Post p in posts) {
			if (p.to == null || p.to == id) {
				news.Add (Copy (p.news, u));
			}
		}
		Push (u, l => l.OnAuthenticated (time));
		Push (u, l => l.OnFriends (friends));
		Push (u, l => l.OnMessages (messages));
		Push (u, l => l.OnNews (news));
		SetOnline (id, true);
		return c;
	}

	/// <summary>
	/// Stores the message for the sender and, unless he is blocked by the receiver, for the receiver;
	/// each hears the contact (with its last message time) and then the message.
	/// </summary>
	public static void SendMessage (string from, string to, string text, string toName = null)
	{
		User a = GetUser (from, null);
		User b = GetUser (to, toName);
		Message m = new Message { From = from, FromName = a.name, To = to, Text = text, Time = Now () };
		Keep (a, to, m);
		if (!GetContact (b, from).blocked) {
			Keep (b, from, m);
		}
	}

	/// <summary>
	/// Sends a friend request, or accepts the one received from that user.
	/// </summary>
	public static void AddFriend (string id, string friendId)
	{
		User a = GetUser (id, null);
		User b = GetUser (friendId, null);
		Contact ca = GetContact (a, friendId);
		Contact cb = GetContact (b, id);
		if (ca.state == FriendState.RequestReceived) {
			ca.state = FriendState.Friends;
			cb.state = FriendState.Friends;
		} else if (ca.state == FriendState.None) {
			ca.state = FriendState.RequestSent;
			if (!cb.blocked) {
				cb.state = FriendState.RequestReceived;
			}
		}
		Tell (a, friendId);
		Tell (b, id);
	}

	/// <summary>
	/// Ends a friendship, or withdraws or turns down a request, on both sides.
	/// </summary>
	public static void DeleteFriend (string id, string friendId)
	{
		User a = GetUser (id, null);
		User b = GetUser (friendId, null);
		GetContact (a, friendId).state = FriendState.None;
		GetContact (b, id).state = FriendState.None;
		Tell (a, friendId);
		Tell (b, id);
	}

	/// <summary>
	/// Removes from the user's copy of the chat the messages up to that time.
	/// </summary>
	public static void DeleteChat (string id, string friendId, long upTo)
	{
		User a = GetUser (id, null);
		a.messages.RemoveAll (m => Other (a, m) == friendId && m.Time <= upTo);
		Tell (a, friendId);
	}

	public static void Mute (string id, string friendId, bool mute)
	{
		User a = GetUser (id, null);
		GetContact (a, friendId).muted = mute;
		Push (a, l => l.OnFriendMute (friendId, mute));
	}

	/// <summary>
	/// From now on the friend's messages and requests do not reach the user.
	/// </summary>
	public static void Block (string id, string friendId)
	{
		User a = GetUser (id, null);
		GetContact (a, friendId).blocked = true;
		Tell (a, friendId);
	}

	public static void Unblock (string id, string friendId)
	{
		User a = GetUser (id, null);
		GetContact (a, friendId).blocked = false;
		Tell (a, friendId);
	}

	/// <summary>
	/// Kept for the next session; not answered.
	/// </summary>
	public static void MarkRead (string id, string friendId, long upTo)
	{
		Contact c = GetContact (GetUser (id, null), friendId);
		c.readUpTo = Math.Max (c.readUpTo, upTo);
	}

	/// <summary>
	/// Kept for the next session; not answered.
	/// </summary>
	public static void MarkNewsRead (string id, int newsId)
	{
		GetUser (id, null).readNews.Add (newsId);
	}

	// ------------------------ :: inside :: --------------------------

	/// <summary>
	/// The server clock in ms; each call gives a later time than the one before.
	/// </summary>
	static long Now ()
	{
		lastTime = Math.Max (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds (), lastTime + 1);
		return lastTime;
	}

	static void SetOnline (string id, bool online)
	{
		GetUser (id, null).online = online;
		foreach (User owner in Owners (id)) {
			Tell (owner, id);
		}
	}

	static User GetUser (string id, string name)
	{
		User u;
		if (!users.TryGetValue (id, out u)) {
			u = new User { id = id, name = name ?? id };
			users [id] = u;
		}
		return u;
	}

	static Contact GetContact (User u, string friendId)
	{
		Contact c;
		if (!u.contacts.TryGetValue (friendId, out c)) {
			GetUser (friendId, null);
			c = new Contact ();
			u.contacts [friendId] = c;
		}
		return c;
	}

	static List<User> Owners (string id)
	{
		List<User> owners = new List<User> ();
		foreach (User u in users.Values) {
			if (u.id != id && u.contacts.ContainsKey (id)) {
				owners.Add (u);
			}
		}
		return owners;
	}

	static string Other (User u, Message m)
	{
		return m.From == u.id ? m.To : m.From;
	}

	static void Keep (User u, string other, Message m)
	{
		GetContact (u, other);
		u.messages.Add (Copy (m));
		Tell (u, other);
		Message copy = Copy (m);
		Push (u, l => l.OnMessages (new List<Message> { copy }));
	}

	/// <summary>
	/// Sends the user the contact as it is now.
	/// </summary>
	static void Tell (User u, string friendId)
	{
		Friend f = ToFriend (u, friendId);
		Push (u, l => l.OnFriends (new List<Friend> { f }));
	}

	static void Push (User u, Action<IListener> answer)
	{
		Connection c = u.connection;
		if (c != null && c.IsOpen) {
			c.answers.Enqueue (() => answer (c.listener));
		}
	}

	static Friend ToFriend (User u, string friendId)
	{
		User f = users [friendId];
		Contact c = u.contacts [friendId];
		long last = 0;
		foreach (Message m in u.messages) {
			if (Other (u, m) == friendId) {
				last = Math.Max (last, m.Time);
			}
		}
		return new Friend {
			Id = friendId, Name = f.name, State = c.state, Blocked = c.blocked, Muted = c.muted,
			Online = f.online, RoomId = f.roomId, LastMsgTime = last, ReadUpTo = c.readUpTo
		};
	}

	static Message Copy (Message m)
	{
		return new Message { From = m.From, FromName = m.FromName, To = m.To, Text = m.Text, Time = m.Time };
	}

	static News Copy (News n, User u)
	{
		return new News { Id = n.Id, Title = n.Title, Text = n.Text, Time = n.Time, Read = u.readNews.Contains (n.Id) };
	}
}

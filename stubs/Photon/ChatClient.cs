// Stand-in for the Photon Chat client SDK (ExitGames.Client.Photon.Chat) and the chat server it talks to;
// neither can be had here, so every ChatClient of the process talks to one in-process ChatServer.
// Messages cross that server as they would cross the wire (see Protocol.ToWire / FromWire), and every
// callback reaches a client's listener from that client's own Service().
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ExitGames.Client.Photon.Chat
{
	public interface IChatClientListener
	{
		void OnDisconnected ();

		void OnConnected ();

		void OnChatStateChange (ChatState state);

		void OnGetMessages (string channelName, string[] senders, object[] messages);

		void OnPrivateMessage (string sender, object message, string channelName);

		void OnSubscribed (string[] channels, bool[] results);

		void OnUnsubscribed (string[] channels);

		void OnStatusUpdate (string user, int status, bool gotMessage, object message);
	}

	public enum ChatState
	{
		Uninitialized,
		ConnectingToNameServer,
		ConnectedToNameServer,
		Authenticating,
		Authenticated,
		DisconnectingFromNameServer,
		ConnectingToFrontEnd,
		ConnectedToFrontEnd,
		Disconnecting,
		Disconnected
	}

	/// <summary>
	/// Only three of Photon Chat's status constants are defined in this stub; Photon also has
	/// Invisible, Away, DND and LFG as 1, 3, 4 and 5.
	/// </summary>
	public static class ChatUserStatus
	{
		public const int Offline = 0;
		public const int Online = 2;
		public const int Playing = 6;

		public static string GetString (int status)
		{
			switch (status) {
			case Offline:
				return "Offline";
			case Online:
				return "Online";
			case Playing:
				return "Playing";
			}
			return status.ToString ();
		}
	}

	/// <summary>
	/// Empty in this stub, unlike Photon Chat's AuthenticationValues, which carries the auth type,
	/// user id and auth parameters.
	/// </summary>
	public class AuthenticationValues
	{
	}

	public class ChatChannel
	{
		public readonly string Name;
		public readonly List<string> Senders = new List<string> ();
		public readonly List<object> Messages = new List<object> ();

		public ChatChannel (string name)
		{
			Name = name;
		}

		internal void Add (string sender, object message)
		{
			Senders.Add (sender);
			Messages.Add (message);
		}
	}

	public class ChatClient
	{
		public readonly Dictionary<string, ChatChannel> PublicChannels = new Dictionary<string, ChatChannel> ();
		public readonly Dictionary<string, ChatChannel> PrivateChannels = new Dictionary<string, ChatChannel> ();

		public string UserId { get; private set; }

		public ChatState State { get; private set; }

		public bool CanChat {
			get { return State == ChatState.ConnectedToFrontEnd; }
		}

		public bool IsConnecting {
			get {
				return State != ChatState.Uninitialized && State != ChatState.ConnectedToFrontEnd
					&& State != ChatState.Disconnecting && State != ChatState.Disconnected;
			}
		}

		internal readonly IChatClientListener listener;
		internal readonly HashSet<string> friends = new HashSet<string> ();
		// What the server sent this client, waiting for its next Service().
		readonly Queue<Action> incoming = new Queue<Action> ();
		string appId;

		public ChatClient (IChatClientListener listener)
		{
			this.listener = listener;
		}

		/// <summary>
		/// appVersion and authValues are ignored in this stub, unlike Photon Chat, which sends them
		/// to the name server when authenticating; here the only check is on appId, and only in
		/// Service(), where a null or empty appId leads to Disconnected.
		/// </summary>
		public bool Connect (string appId, string appVersion, string userId, AuthenticationValues authValues)
		{
			ChatServer.Leave (this);
			this.appId = appId;
			UserId = userId;
			PublicChannels.Clear ();
			PrivateChannels.Clear ();
			incoming.Clear ();
			State = ChatState.ConnectingToNameServer;
			return true;
		}

		public void Disconnect ()
		{
			if (State == ChatState.Uninitialized || State == ChatState.Disconnecting || State == ChatState.Disconnected) {
				return;
			}
			ChatServer.Leave (this);
			incoming.Clear ();
			State = ChatState.Disconnecting;
		}

		/// <summary>
		/// Takes the connection one step further and hands what the server sent so far to the listener.
		/// </summary>
		public void Service ()
		{
			// In this stub each call moves the connection on by exactly one state with no server
			// round trip, unlike Photon Chat, which moves on as server answers arrive; from
			// ConnectingToNameServer it takes six calls to reach ConnectedToFrontEnd. Only the
			// callbacks queued before this call run now, so anything a callback sends waits for
			// the next Service().
			int waiting = incoming.Count;
			switch (State) {
			case ChatState.ConnectingToNameServer:
				ChangeState (ChatState.ConnectedToNameServer);
				break;
			case ChatState.ConnectedToNameServer:
				ChangeState (ChatState.Authenticating);
				break;
			case ChatState.Authenticating:
				if (string.IsNullOrEmpty (appId)) {
					ChangeState (ChatState.Disconnected);
					listener.OnDisconnected ();
				} else {
					ChangeState (ChatState.Authenticated);
				}
				break;
			case ChatState.Authenticated:
				ChangeState (ChatState.DisconnectingFromNameServer);
				break;
			case ChatState.DisconnectingFromNameServer:
				ChangeState (ChatState.ConnectingToFrontEnd);
				break;
			case ChatState.ConnectingToFrontEnd:
				ChatServer.Join (this);
				ChangeState (ChatState.ConnectedToFrontEnd);
				listener.OnConnected ();
				break;
			case ChatState.Disconnecting:
				ChangeState (ChatState.Disconnected);
				listener.OnDisconnected ();
				break;
			}
			for (int i = 0; i < waiting && incoming.Count > 0; i++) {
				incoming.Dequeue () ();
			}
		}

		void ChangeState (ChatState state)
		{
			State = state;
			listener.OnChatStateChange (state);
		}

		public bool Subscribe (string[] channels, int messagesFromHistory)
		{
			if (!CanChat || channels == null || channels.Length == 0) {
				return false;
			}
			ChatServer.Subscribe (this, channels, messagesFromHistory);
			return true;
		}

		public bool Unsubscribe (string[] channels)
		{
			if (!CanChat || channels == null || channels.Length == 0) {
				return false;
			}
			ChatServer.Unsubscribe (this, channels);
			return true;
		}

		public bool PublishMessage (string channelName, object message)
		{
			if (!CanChat || string.IsNullOrEmpty (channelName) || message == null) {
				return false;
			}
			ChatServer.Publish (this, channelName, message);
			return true;
		}

		public bool SendPrivateMessage (string target, object message)
		{
			if (!CanChat || string.IsNullOrEmpty (target) || message == null) {
				return false;
			}
			ChatServer.SendPrivate (this, target, message);
			return true;
		}

		public bool SetOnlineStatus (int status)
		{
			if (!CanChat) {
				return false;
			}
			ChatServer.SetStatus (this, status, true, null);
			return true;
		}

		public bool SetOnlineStatus (int status, object message)
		{
			if (!CanChat) {
				return false;
			}
			ChatServer.SetStatus (this, status, false, message);
			return true;
		}

		public bool AddFriends (string[] friends)
		{
			if (!CanChat || friends == null) {
				return false;
			}
			ChatServer.AddFriends (this, friends);
			return true;
		}

		public bool RemoveFriends (string[] friends)
		{
			if (!CanChat || friends == null) {
				return false;
			}
			foreach (string friend in friends) {
				this.friends.Remove (friend);
			}
			return true;
		}

		public bool TryGetChannel (string channelName, bool isPrivate, out ChatChannel channel)
		{
			if (isPrivate) {
				return PrivateChannels.TryGetValue (channelName, out channel);
			}
			return PublicChannels.TryGetValue (channelName, out channel);
		}

		// ---- what arrives from the server; run from Service() ----

		internal void Post (Action received)
		{
			incoming.Enqueue (received);
		}

		internal void ReceiveSubscribed (string[] channels)
		{
			bool[] results = new bool[channels.Length];
			for (int i = 0; i < channels.Length; i++) {
				if (!PublicChannels.ContainsKey (channels [i])) {
					PublicChannels.Add (channels [i], new ChatChannel (channels [i]));
				}
				results [i] = true;
			}
			listener.OnSubscribed (channels, results);
		}

		internal void ReceiveUnsubscribed (string[] channels)
		{
			foreach (string channel in channels) {
				PublicChannels.Remove (channel);
			}
			listener.OnUnsubscribed (channels);
		}

		internal void ReceiveMessages (string channelName, string[] senders, object[] wires)
		{
			ChatChannel channel;
			if (!PublicChannels.TryGetValue (channelName, out channel)) {
				return;
			}
			object[] messages = new object[wires.Length];
			for (int i = 0; i < wires.Length; i++) {
				messages [i] = Protocol.FromWire (wires [i]);
				channel.Add (senders [i], messages [i]);
			}
			listener.OnGetMessages (channelName, senders, messages);
		}

		/// <summary>
		/// A private message; other is the user at the far end, so the channel is named "me:other" as
		/// Photon names it locally (the sender gets a copy of what he sent in his own channel).
		/// </summary>
		internal void ReceivePrivate (string sender, string other, object wire)
		{
			object message = Protocol.FromWire (wire);
			string channelName = UserId + ":" + other;
			ChatChannel channel;
			if (!PrivateChannels.TryGetValue (channelName, out channel)) {
				channel = new ChatChannel (channelName);
				PrivateChannels.Add (channelName, channel);
			}
			channel.Add (sender, message);
			listener.OnPrivateMessage (sender, message, channelName);
		}

		internal void ReceiveStatus (string user, int status, bool gotMessage, object wire)
		{
			listener.OnStatusUpdate (user, status, gotMessage, Protocol.FromWire (wire));
		}
	}

	/// <summary>
	/// The chat server all ChatClients of the process share: channels with their subscribers and
	/// history (kept in wire form), connected users and their statuses.
	/// </summary>
	internal static class ChatServer
	{
		class Channel
		{
			public readonly List<ChatClient> subscribers = new List<ChatClient> ();
			public readonly List<string> senders = new List<string> ();
			public readonly List<object> wires = new List<object> ();
		}

		class Status
		{
			public int status;
			public bool hasMessage;
			public object wire;
		}

		static readonly Dictionary<string, ChatClient> clients = new Dictionary<string, ChatClient> ();
		static readonly Dictionary<string, Channel> channels = new Dictionary<string, Channel> ();
		static readonly Dictionary<string, Status> statuses = new Dictionary<string, Status> ();

		internal static void Reset ()
		{
			clients.Clear ();
			channels.Clear ();
			statuses.Clear ();
		}

		/// <summary>
		/// A user connects; a client already connected with the same user id is dropped.
		/// </summary>
		internal static void Join (ChatClient client)
		{
			if (client.UserId == null) {
				return;
			}
			ChatClient old;
			if (clients.TryGetValue (client.UserId, out old) && old != client) {
				old.Disconnect ();
			}
			clients [client.UserId] = client;
		}

		/// <summary>
		/// A user goes away: his subscriptions end and those who added him see him offline.
		/// </summary>
		internal static void Leave (ChatClient client)
		{
			foreach (Channel channel in channels.Values) {
				channel.subscribers.Remove (client);
			}
			client.friends.Clear ();
			ChatClient current;
			if (client.UserId == null || !clients.TryGetValue (client.UserId, out current) || current != client) {
				return;
			}
			clients.Remove (client.UserId);
			Status old;
			if (statuses.TryGetValue (client.UserId, out old)) {
				statuses.Remove (client.UserId);
				if (old.status != ChatUserStatus.Offline) {
					TellWatchers (client.UserId, ChatUserStatus.Offline, false, null);
				}
			}
		}

		internal static void Subscribe (ChatClient client, string[] names, int messagesFromHistory)
		{
			string[] subscribed = (string[])names.Clone ();
			client.Post (delegate {
				client.ReceiveSubscribed (subscribed);
			});
			foreach (string name in subscribed) {
				Channel channel;
				if (!channels.TryGetValue (name, out channel)) {
					channel = new Channel ();
					channels.Add (name, channel);
				}
				if (!channel.subscribers.Contains (client)) {
					channel.subscribers.Add (client);
				}
				// -1 fetches the whole history, 0 none, n the last n messages.
				int count = messagesFromHistory < 0 ? channel.wires.Count : Math.Min (messagesFromHistory, channel.wires.Count);
				if (count > 0) {
					int first = channel.wires.Count - count;
					string[] senders = channel.senders.GetRange (first, count).ToArray ();
					object[] wires = channel.wires.GetRange (first, count).ToArray ();
					string channelName = name;
					client.Post (delegate {
						client.ReceiveMessages (channelName, senders, wires);
					});
				}
			}
		}

		internal static void Unsubscribe (ChatClient client, string[] names)
		{
			string[] unsubscribed = (string[])names.Clone ();
			foreach (string name in unsubscribed) {
				Channel channel;
				if (channels.TryGetValue (name, out channel)) {
					channel.subscribers.Remove (client);
				}
			}
			client.Post (delegate {
				client.ReceiveUnsubscribed (unsubscribed);
			});
		}

		internal static void Publish (ChatClient client, string channelName, object message)
		{
			object wire = Protocol.ToWire (message);
			Channel channel;
			if (!channels.TryGetValue (channelName, out channel) || !channel.subscribers.Contains (client)) {
				Debug.LogWarning ("PublishMessage: " + client.UserId + " is not subscribed to channel " + channelName);
				return;
			}
			string sender = client.UserId;
			channel.senders.Add (sender);
			channel.wires.Add (wire);
			foreach (ChatClient subscriber in channel.subscribers) {
				ChatClient receiver = subscriber;
				receiver.Post (delegate {
					receiver.ReceiveMessages (channelName, new string[] { sender }, new object[] { wire });
				});
			}
		}

		internal static void SendPrivate (ChatClient client, string target, object message)
		{
			object wire = Protocol.ToWire (message);
			string sender = client.UserId;
			ChatClient receiver;
			if (clients.TryGetValue (target, out receiver)) {
				receiver.Post (delegate {
					receiver.ReceivePrivate (sender, sender, wire);
				});
			}
			client.Post (delegate {
				client.ReceivePrivate (sender, target, wire);
			});
		}

		/// <summary>
		/// Stores a user's status (and message unless skipped) and tells everyone who added him.
		/// </summary>
		internal static void SetStatus (ChatClient client, int status, bool skipMessage, object message)
		{
			if (client.UserId == null) {
				return;
			}
			Status entry;
			if (!statuses.TryGetValue (client.UserId, out entry)) {
				entry = new Status ();
				statuses.Add (client.UserId, entry);
			}
			entry.status = status;
			if (!skipMessage) {
				entry.wire = Protocol.ToWire (message);
				entry.hasMessage = true;
			}
			bool gotMessage = !skipMessage && status != ChatUserStatus.Offline;
			TellWatchers (client.UserId, status, gotMessage, gotMessage ? entry.wire : null);
		}

		/// <summary>
		/// Adds friends to a client's list; those online answer with their current status.
		/// </summary>
		internal static void AddFriends (ChatClient client, string[] friends)
		{
			foreach (string friend in friends) {
				if (friend == null) {
					continue;
				}
				client.friends.Add (friend);
				Status entry;
				if (clients.ContainsKey (friend) && statuses.TryGetValue (friend, out entry) && entry.status != ChatUserStatus.Offline) {
					string user = friend;
					int status = entry.status;
					bool gotMessage = entry.hasMessage;
					object wire = entry.wire;
					client.Post (delegate {
						client.ReceiveStatus (user, status, gotMessage, wire);
					});
				}
			}
		}

		static void TellWatchers (string user, int status, bool gotMessage, object wire)
		{
			foreach (ChatClient watcher in clients.Values) {
				if (watcher.friends.Contains (user)) {
					ChatClient receiver = watcher;
					receiver.Post (delegate {
						receiver.ReceiveStatus (user, status, gotMessage, wire);
					});
				}
			}
		}
	}
}

/*
 * Runs the game's Photon Chat session: it connects, subscribes to channels, sends and receives
 * chat, tracks friends' online status, and carries the friend-request and group-invite exchanges
 * as private messages. Start calls Init, which registers the custom message serializers and
 * connects. Every listener callback (OnConnected, OnSubscribed, OnGetMessages, OnPrivateMessage,
 * OnStatusUpdate) then fires from chatClient.Service inside Update, on the main thread. Incoming
 * chat messages are decoded on a worker thread, so OnGetMessages waits in a coroutine until each
 * one is loaded before storing it and raising OnReceiveChatMessage. requestReplyData and
 * freeModePhotonRoomName carry state between a callback and the later call that answers it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LitJson;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;

/// <summary>
/// Implements IChatClientListener, so the ChatClient built in Init calls back into the On* methods
/// below whenever Service runs.
/// </summary>
public class ChatManager : MonoBehaviour, IChatClientListener
{
	public delegate void _OnChatConnected ();

	public delegate void _OnChatStateChanged (ChatState state);

	public delegate void _OnReceiveChatMessage (string channelName, string[] senders, object[] messages);

	public delegate void _OnSubscribeChannel (string[] channels, bool[] results);

	public static ChatManager Instance;
	/// <summary>
	/// These static hooks outlive any single instance; each one is null-checked before it is raised
	/// from the matching listener callback.
	/// </summary>
	public static _OnChatConnected OnChatConnected;
	public static _OnChatStateChanged OnChatStateChanged;
	public static _OnSubscribeChannel OnSubscribeChannel;
	public static _OnReceiveChatMessage OnReceiveChatMessage;
	public ChatClient chatClient;
	public ChatChannel selectedChannel;
	[HideInInspector]
	public bool doingPrivateChat;

	/// <summary>
	/// Holds only the channels the server confirmed in OnSubscribed, and loses them in
	/// OnUnsubscribed. Init recreates it empty, and JoinChannel reads it to skip channels that are
	/// already joined.
	/// </summary>
	public List<string> JoinedChannels;

	/// <summary>
	/// Created in Start. DoMute adds ids to it without duplicates.
	/// </summary>
	public List<string> MutedFriends;

	/// <summary>
	/// OnStatusUpdate writes to both this dictionary and playingOnline with the same values, but
	/// each keeps its own MemberStatus object per user.
	/// </summary>
	public Dictionary<string, MemberStatus> membersStatus = new Dictionary<string, MemberStatus> ();

	public Dictionary<string, MemberStatus> playingOnline = new Dictionary<string, MemberStatus> ();

	/// <summary>
	/// Read in Init. When it differs from ConfigFile.defaultFlag, OnConnected also subscribes to a
	/// channel named by this value.
	/// </summary>
	public static string MyCountry = string.Empty;

	/// <summary>
	/// Received messages per channel name, filled by waitLoading. A list that has grown past 2000
	/// entries is emptied before the next batch is added.
	/// </summary>
	public Dictionary<string,List<object>> chatMsgs = new Dictionary<string,List<object>> ();

	/// <summary>
	/// Passed as the history length to every Subscribe call in this class.
	/// </summary>
	public int HistoryLengthToFetch = -1;

	public static int chatMessageInterval = 5;

	/// <summary>
	/// While false, Update skips Service, so no callbacks arrive and queued traffic is not
	/// processed. A main-menu load sets it back to true.
	/// </summary>
	public static bool enableChat = true;

	/// <summary>
	/// While false, OnGetMessages drops incoming batches, so they are never stored or forwarded.
	/// </summary>
	public static bool showChat = true;

	private bool connected;

	private string selectedChannelName;

	/// <summary>
	/// Set by HandleInviteMessage. DoSend sends to this user instead of the channel when
	/// doingPrivateChat is true.
	/// </summary>
	private string requestReplyTarget;

	/// <summary>
	/// Holds the pending incoming request until the accept or reject handler casts it back to
	/// AddFriendMessage or InviteMessage.
	/// </summary>
	private object requestReplyData;

	/// <summary>
	/// Names the chat channel of the current "Free" Photon room. It links OnJoinedRoom,
	/// OnSubscribed (join notice) and OnLeftRoom (leave notice and unsubscribe), and is empty when
	/// there is no such room.
	/// </summary>
	private string freeModePhotonRoomName ;

	/// <summary>
	/// The text and local time of the last message DoSend actually sent, used for its repeat check.
	/// </summary>
	public ChatHistory lastMessage;

	/// <summary>
	/// Falls back in order: the saved "playerName" pref, then the authenticated Social user name,
	/// then ConfigFile.UserId.
	/// </summary>
	public string UserName {
		get {
			string name =PlayerPrefsWrapper.GetString("playerName",string.Empty);
			if(!string.IsNullOrEmpty(name))
			{
				return name;
			}
			if(Social.localUser.authenticated){
				return Social.localUser.userName;
			}
			return ConfigFile.UserId;
		}
	}

	/// <summary>
	/// Turns the object into JSON and encodes it as UTF-8 bytes. The other Serialize methods do the
	/// same.
	/// </summary>
	public byte[] ChatMessageSerialize(object obj){
		string str =  JsonMapper.ToJson(obj);
		return System.Text.Encoding.UTF8.GetBytes(str);
	}

	/// <summary>
	/// Returns at once with placeholder fields and the raw bytes attached. ThreadTasks later runs
	/// the object's DoThreadJob, which fills in the real fields and marks it loaded. waitLoading
	/// polls GetIsLoaded for exactly this reason.
	/// </summary>
	public ChatMessage ChatMessageDeserialize(byte[] byteArray){
		ChatMessage msg = new ChatMessage();
		msg.Message = "Loading...";
		msg.SenderId = string.Empty;
		msg.SenderName = string.Empty;
		msg.Time = "0";
		msg.TimeInSeconds = "0";
		msg.SetData(byteArray);
		ThreadTasks.ScheduleTask(msg);
		return msg;
	}

	public byte[] ChatMessageSerializeV2(object obj){
		string str =  JsonMapper.ToJson(obj);
		return System.Text.Encoding.UTF8.GetBytes(str);
	}

	/// <summary>
	/// Same deferred decode as ChatMessageDeserialize, but builds a ChatMessageV2 so the receiver
	/// and room fields are kept. It is typed as ChatMessage for the shared handling.
	/// </summary>
	public ChatMessage ChatMessageDeserializeV2(byte[] byteArray){
		ChatMessageV2  msg = new ChatMessageV2();
		msg.Message = "Loading...";
		msg.SenderId = string.Empty;
		msg.SenderName = string.Empty;
		msg.Time = "0";
		msg.TimeInSeconds = "0";
		msg.SetData(byteArray);
		ThreadTasks.ScheduleTask(msg);
		return msg;
	}

	public byte[] InviteMessageSerialize(object obj){
		string str =  JsonMapper.ToJson(obj);
		return System.Text.Encoding.UTF8.GetBytes(str);
	}
	
	/// <summary>
	/// Unlike the chat message types, invite, friend and challenge messages are decoded from UTF-8
	/// JSON synchronously.
	/// </summary>
	public InviteMessage InviteMessageDeserialize(byte[] byteArray){
		string str = System.Text.Encoding.UTF8.GetString(byteArray);
		return JsonMapper.ToObject<InviteMessage>(str);
	}

	public byte[] AddFriendMessageSerialize(object obj){
		string str =  JsonMapper.ToJson(obj);
		return System.Text.Encoding.UTF8.GetBytes(str);
	}
	
	public AddFriendMessage AddFriendMessageDeserialize(byte[] byteArray){
		string str = System.Text.Encoding.UTF8.GetString(byteArray);
		return JsonMapper.ToObject<AddFriendMessage>(str);
	}

	public byte[] ChallengeMessageSerialize(object obj){
		string str =  JsonMapper.ToJson(obj);
		return System.Text.Encoding.UTF8.GetBytes(str);
	}
	
	public ChallengeMessage ChallengeMessageDeserialize(byte[] byteArray){
		string str = System.Text.Encoding.UTF8.GetString(byteArray);
		return JsonMapper.ToObject<ChallengeMessage>(str);
	}

	void Awake ()
	{
		// The most recent Awake wins, so a second ChatManager would replace the static reference.
		Instance = this;
	}

	void Start ()
	{
		// Keeps Update, and with it chatClient.Service, running while the application is
		// unfocused.
		Application.runInBackground = true;

		StartCoroutine (waitLogin ());
		MutedFriends = new List<string>();
	}

	/// <summary>
	/// On returning to the main menu, chat is re-enabled and the room join and leave notices are
	/// stripped from the stored Global history. The cast to ChatMessage means every stored Global
	/// entry must be a ChatMessage or a subclass.
	/// </summary>
	void OnLevelWasLoaded (int level)
	{
		if (Application.loadedLevelName.ToLower ().Contains ("mainmenu")) {
			showChat = true;
			enableChat = true;
				
			if(chatMsgs.ContainsKey(ChatRoom.RoomType.Global.ToString())){
				var chats = chatMsgs[ChatRoom.RoomType.Global.ToString()];
				chats.RemoveAll(x => (((ChatMessage)x).Message.Equals("[00FF00]has joined the room!")||((ChatMessage)x).Message.Equals("[FF0000]has left the room!")));
			}

		}
	}

	/// <summary>
	/// StartCoroutine runs this body up to its first yield right away, so Init completes inside
	/// Start before MutedFriends is assigned.
	/// </summary>
	IEnumerator waitLogin ()
	{
		Init ();
		yield break;
	}

    /// <summary>
    /// Must run before chat can work. The type codes 1 to 5 must match on every peer, or custom
    /// messages cannot be decoded. Calling it again replaces chatClient and empties JoinedChannels.
    /// </summary>
    public void Init ()
	{

		PhotonPeer.RegisterType (typeof(ChatMessage), 1, ChatMessageSerialize, ChatMessageDeserialize);
		PhotonPeer.RegisterType (typeof(InviteMessage), 2, InviteMessageSerialize, InviteMessageDeserialize);
		PhotonPeer.RegisterType (typeof(AddFriendMessage), 3, AddFriendMessageSerialize, AddFriendMessageDeserialize);
		PhotonPeer.RegisterType (typeof(ChallengeMessage), 4, ChallengeMessageSerialize, ChallengeMessageDeserialize);
		PhotonPeer.RegisterType (typeof(ChatMessageV2), 5, ChatMessageSerializeV2, ChatMessageDeserializeV2);

		JoinedChannels = new List<string> ();
		if (this.chatClient != null) {
			if (this.chatClient.IsConnecting) {
				this.chatClient = null;
			} else {
				this.chatClient.Disconnect ();
			}
		}

		this.chatClient = new ExitGames.Client.Photon.Chat.ChatClient (this);
		// The session is usable only once OnConnected fires from Service, not when this call
		// returns.
		this.connected = this.chatClient.Connect (ConfigFile.ChatAppId, "1.0", ConfigFile.UserId, null);

		doingPrivateChat = false;


        // Read here, before OnConnected can run (callbacks come only from Service in Update), so
        // the country channel is known when subscriptions are made.
        MyCountry = EncryptedPlayerPrefs.GetString("Country",ConfigFile.defaultFlag);
    }

    void OnDestroy ()
	{
	}

	public void OnApplicationQuit ()
	{
		if (this.chatClient != null) {
			this.chatClient.SetOnlineStatus (ChatUserStatus.Offline);
			this.chatClient.Disconnect ();
		}
	}

	public void Update ()
	{
		if (!enableChat) {
			return;
		}

		if (this.chatClient != null) {
			// Dispatches all incoming events to this listener and flushes outgoing operations.
			this.chatClient.Service ();
		}
	}

	/// <summary>
	/// Rejects a repeat of the last sent text within NetworkChecker.ChatInterval seconds; room join
	/// and leave notices are exempt. lastMessage changes only on a real send, so with an interval
	/// of 5, "hi" at 0 s, "hi" at 2 s (dropped) and "hi" at 6 s (sent) are measured from the first
	/// one.
	/// </summary>
	public void DoSend (string channelName, string msg)
	{
		if(lastMessage != null && lastMessage.Message.Equals(msg))
		{
			if(msg.Contains("[00FF00]has joined the room!") || msg.Contains("[FF0000]has left the room!")) 
			{
				
			}
			else
			{
				DateTime dt = DateTime.Now;
				TimeSpan interval = dt.Subtract(lastMessage.Time);
				if (interval.TotalSeconds < NetworkChecker.ChatInterval) {
					Debug.LogError(string.Format("SPAM --- Same Msg Within {0} secs. Last Msg : {1} -- Curr Msg : {2}", interval.TotalSeconds,lastMessage.Message,msg));
					return;
				}
			}
		}

		lastMessage = new ChatHistory{Message=msg,Time=DateTime.Now};


		var chatMessage = new ChatMessage {
			SenderId = ConfigFile.UserId, SenderName = UserName, 
			Message = msg, Time = NetworkLobby.ServerTime.ToString ()
		};

		// In private mode the channelName argument is ignored and the message goes to
		// requestReplyTarget.
		if (this.doingPrivateChat) {
			this.chatClient.SendPrivateMessage (this.requestReplyTarget, chatMessage);
		} else {
			this.chatClient.PublishMessage (channelName, chatMessage);
		}

		this.chatClient.SetOnlineStatus (ChatUserStatus.Offline);

		// Passes the room name as the status message while in a Photon room, so friends'
		// OnStatusUpdate receives it.
		if (PhotonNetwork.room != null) {
			this.chatClient.SetOnlineStatus (ChatUserStatus.Playing | ChatUserStatus.Offline, PhotonNetwork.room.name);
		} else {
			this.chatClient.SetOnlineStatus (ChatUserStatus.Online);
		}
	}

	/// <summary>
	/// Stores the channel name even when not connected, so DoMute and DoReport use it later. The
	/// view is loaded only when connected and the channel lookup (private or public, per
	/// doingPrivateChat) succeeds.
	/// </summary>
	public void LoadChat (string channelName, ChatView chatView)
	{
	
		selectedChannelName = channelName;
		if (this.chatClient == null) {
			Debug.LogError ("this.chatClient == null");
			return;
		}

		if (this.chatClient.State != ChatState.ConnectedToFrontEnd) {
			Debug.Log ("Not in chat yet");
		} else {

			List<string> channelNames = new List<string>(this.chatClient.PublicChannels.Keys);
			channelNames.AddRange(this.chatClient.PrivateChannels.Keys);
			
			if (channelNames.Count > 0 && this.chatClient.TryGetChannel (selectedChannelName, doingPrivateChat, out this.selectedChannel)) {
				chatView.LoadChat (selectedChannel);
			}
		}
	}
	
	/// <summary>
	/// Sends the whole message list of the selected public channel, serialized to JSON, along with
	/// the report. Nothing is sent if that channel is not found.
	/// </summary>
	public void DoReport (string target_id, string msg)
	{
		Debug.Log ("report : " + target_id);


		if (chatClient.TryGetChannel (selectedChannelName, false, out selectedChannel)) {
			string json_msgs = JsonMapper.ToJson(selectedChannel.Messages);
		    DriftClubManager.instance.Report(ConfigFile.UserId, ReportType.REPORT_CHAT_CONTENT, target_id, string.Empty, string.Empty, json_msgs, msg);
		}

	}

	/// <summary>
	/// After a new id is added, the open chat view is reloaded so it is rebuilt with the updated
	/// mute list.
	/// </summary>
	public void DoMute (string target_id)
	{
		Debug.Log ("Mute : " + target_id);
		if(MutedFriends != null && !MutedFriends.Contains(target_id))
		{
			MutedFriends.Add(target_id);
			if(!string.IsNullOrEmpty(selectedChannelName) && ChatView.instance!=null)
			{
				// Reloads only when a channel was selected earlier and a ChatView instance exists.
				LoadChat(selectedChannelName, ChatView.instance);
			}
		}
	}

	/// <summary>
	/// Publishes a RoomJoinable ChatMessageV2 to the chat room's selected channel, carrying the
	/// current Photon room name. The receiver is also added to the Photon Chat friend list.
	/// Requires PhotonNetwork.room to be set.
	/// </summary>
	public void DoInvite (string receiverId, string receiverName){
		string msg = "Invite";
		string channelName = ChatRoom.Instance.selectedChannelName;
		var chatMessage = new ChatMessageV2 {
			SenderId = ConfigFile.UserId, SenderName = UserName, 
			Type=ChatMessageType.RoomJoinable,Message = msg, Time = NetworkLobby.ServerTime.ToString (),
			ReceiverId = receiverId,ReceiverName = receiverName,RoomName = PhotonNetwork.room.name
		};		
		chatClient.PublishMessage(channelName, chatMessage);
		chatClient.AddFriends(new string[]{receiverId});
	}

	public void SetupPrivateChat (string userid, string channelName)
	{
	}

	/// <summary>
	/// Already confirmed channels return true without a request. Otherwise JoinedChannels is
	/// updated only later, in OnSubscribed.
	/// </summary>
	public bool JoinChannel (string channelName)
	{
		if (JoinedChannels.Contains (channelName)) {
			return true;
		}
		return this.chatClient.Subscribe (new string[] { channelName }, HistoryLengthToFetch);
	}

	public bool LeaveChannel (string channelName, string[] friends)
	{

		// Friends are removed only when a list is given; null leaves the friend list unchanged.
		if (friends != null) {
			chatClient.RemoveFriends (friends);
		}
		return this.chatClient.Unsubscribe (new string[]{channelName});

	}

	public void OnJoinedRoom ()
	{
		// Only rooms whose "RoomType" property is "Free" get a chat channel, named after the room.
		// The name is recorded so OnSubscribed can announce the join.
		if (PhotonNetwork.room.customProperties.ContainsKey ("RoomType")) {
			string temp = (string)PhotonNetwork.room.customProperties ["RoomType"];
			bool isSmallRoom = temp == "Free";

			if (isSmallRoom) {
				JoinChannel (PhotonNetwork.room.name);
				freeModePhotonRoomName = PhotonNetwork.room.name;
			}
		}
	}

	/// <summary>
	/// The leave notice goes out while still subscribed, then the channel is left and the name
	/// cleared, so a second OnLeftRoom does nothing more.
	/// </summary>
	public void OnLeftRoom ()
	{
		chatClient.SetOnlineStatus (ChatUserStatus.Online);
		if(!string.IsNullOrEmpty(freeModePhotonRoomName))
		{
			SendLeaveRoomMessage (freeModePhotonRoomName);
			LeaveChannel (freeModePhotonRoomName,null);
			freeModePhotonRoomName =string.Empty;
		}
	}

	/// <summary>
	/// Always subscribes "Global", plus the country channel when MyCountry is set and not the
	/// default flag. Then it sets presence, raises OnChatConnected and closes the last progress
	/// display.
	/// </summary>
	public void OnConnected ()
	{
		List<string> chatChannels = new List<string>{ "Global" };


		List<string> subscribeChannels = new List<string>(chatChannels);
		if(!string.IsNullOrEmpty(MyCountry) && MyCountry!=ConfigFile.defaultFlag)
			subscribeChannels.Add(MyCountry);
		
		chatClient.Subscribe (subscribeChannels.ToArray (), HistoryLengthToFetch);

		if (PhotonNetwork.room != null) {
			this.chatClient.SetOnlineStatus (ChatUserStatus.Playing | ChatUserStatus.Offline, PhotonNetwork.room.name);
		} else {
			this.chatClient.SetOnlineStatus (ChatUserStatus.Online);
		}

		if (OnChatConnected != null) {
			OnChatConnected ();
		}
		GuiManager.DestroyLastProgress ();
	}

	public void OnDisconnected ()
	{
		Debug.Log ("OnDisconnected : Chat Disconnected");
	}

	public void OnChatStateChange (ChatState state)
	{
		if (OnChatStateChanged != null) {
			OnChatStateChanged (state);
		}
	}

	/// <summary>
	/// results is read at the same index as channels, and only successful channels are added,
	/// without duplicates. A free-room join notice is sent only when that room's channel is among
	/// the names confirmed here.
	/// </summary>
	public void OnSubscribed (string[] channels, bool[] results)
	{
		for (int i = 0; i < channels.Length; i++) {
			if (results [i] && !JoinedChannels.Contains (channels [i])) {
				JoinedChannels.Add (channels [i]);
			}
		}
		if (OnSubscribeChannel != null) {
			OnSubscribeChannel (channels, results);
		}
		foreach (string s in channels) {
			Debug.Log ("Subscribed channel : " + s);
		}

		if (!string.IsNullOrEmpty (freeModePhotonRoomName) && channels.Contains (freeModePhotonRoomName)) {
			SendJoinRoomMessage (freeModePhotonRoomName);
		}
	}

	public void SendJoinRoomMessage (string channelName)
	{
		StartCoroutine (_SendJoinRoomMessage (channelName));
	}

	/// <summary>
	/// Waits one second before sending the join notice.
	/// </summary>
	private IEnumerator _SendJoinRoomMessage (string channelName)
	{
		yield return new WaitForSeconds (1f);
		DoSend (channelName, "[00FF00]has joined the room!");
	}

	public void SendLeaveRoomMessage (string channelName)
	{
		DoSend (channelName, "[FF0000]has left the room!");
	}

	private IEnumerator _SendLeaveRoomMessage (string channelName)
	{
		yield return new WaitForSeconds (1f);
		DoSend (channelName,"[FF0000]has left the room!");
	}

	/// <summary>
	/// Drops each reported channel from JoinedChannels; names not in the list are ignored.
	/// </summary>
	public void OnUnsubscribed (string[] channels)
	{

		foreach (string s in channels) {
			Debug.Log ("Unsubscribed channel : " + s);
			if (JoinedChannels.Contains (s)) {
				JoinedChannels.Remove (s);
			}
		}
	}

	/// <summary>
	/// Storage and forwarding are deferred to waitLoading, because the messages may still be
	/// decoding on another thread.
	/// </summary>
	public void OnGetMessages (string channelName, string[] senders, object[] messages)
	{
	    

		if (!showChat) {
			return;
		}
		StartCoroutine (waitLoading (channelName, senders, messages));

	}

	/// <summary>
	/// Yields one frame at a time until every non-null message reports loaded. Each entry is cast
	/// to ChatMessage, so ChatMessageV2 also passes. If the stored list already holds 2001 entries,
	/// it is cleared and a batch of 10 leaves just those 10.
	/// </summary>
	IEnumerator waitLoading (string channelName, string[] senders, object[] messages)
	{
		int i = 0;
		for (; i < messages.Length; i++) {
			ChatMessage msg = (ChatMessage)messages [i];
			if (msg == null) {
				continue;
			}
			while (!msg.GetIsLoaded ()) {
				yield return null;
			}
		}

        if(chatMsgs.ContainsKey(channelName)){
			List<object> msgs = chatMsgs[channelName];
			if(msgs.Count>2000)
				msgs.Clear();
			
			msgs.AddRange(messages.ToList());
			
		}else{
			chatMsgs.Add(channelName, messages.ToList());
		}

        if (OnReceiveChatMessage != null)
            OnReceiveChatMessage(channelName, senders, messages);
    }

	/// <summary>
	/// Ignores the user's own echoed messages and any type other than friend or group requests.
	/// Sender is overwritten with the transport's sender id, which replaces the display name the
	/// sender wrote, so later replies are addressed by user id.
	/// </summary>
	public void OnPrivateMessage (string sender, object message, string channelName)
	{
		ExitGames.Client.Photon.Chat.ChatChannel inChannel = this.chatClient.PrivateChannels [channelName];
		Debug.Log (message.ToString ());
		if (sender != ConfigFile.UserId && message is AddFriendMessage) {
			((AddFriendMessage)message).Sender = sender;
			HandleAddFriendMessage (channelName, (AddFriendMessage)message);
		} else if (sender != ConfigFile.UserId && message is InviteMessage) {
			((InviteMessage)message).Sender = sender;
			HandleInviteMessage ((InviteMessage)message);
		}
	}

	/// <summary>
	/// Returns 0 for users who have not been seen in OnStatusUpdate.
	/// </summary>
	public int GetUserStatus (string user)
	{
		if (membersStatus.ContainsKey (user)) {
			return membersStatus [user].status;
		}
		return 0;
	}

	public MemberStatus GetMemberStatus (string user)
	{
		if (membersStatus.ContainsKey (user)) {
			return membersStatus [user];
		}
		return null;
	}

	/// <summary>
	/// gotMessage is not checked; message is stored as given. Both dictionaries get the new values,
	/// and DriftClubManager is informed when present.
	/// </summary>
	public void OnStatusUpdate (string user, int status, bool gotMessage, System.Object message)
	{

		MemberStatus member;
		if (playingOnline.TryGetValue (user, out member)) {
		} else {
			
			member = new MemberStatus ();
			playingOnline [user] = member;
			
		}
		member.status = status;
		member.message = message;

        if (membersStatus.ContainsKey(user))
        {
            membersStatus[user].status = status;
            membersStatus[user].message = message;
        }
        else
        {
            membersStatus.Add(user, new MemberStatus { status = status, message = message });
        }

		if (DriftClubManager.instance != null) {
			DriftClubManager.instance.SetUserStatus (user, status);
		}

		Debug.Log ("status: " + string.Format ("{0} is {1}. Msg:{2}", user, ChatUserStatus.GetString (status), message));
	}

	/// <summary>
	/// The receiver's OnPrivateMessage takes this as a new request, because neither Accept nor
	/// Reject is set.
	/// </summary>
	public void SendAddFriendRequest (string userid)
	{
		string message = UserName + " wants to add you as friend";
		AddFriendMessage addFriend = new AddFriendMessage {
			Sender = UserName, Type = 2, Message = message,Time = NetworkLobby.ServerTime.ToString (),
		};
		chatClient.SendPrivateMessage (userid, addFriend);
	}

	/// <summary>
	/// Three cases: Accept adds the friend, Reject removes them, otherwise it is a new request. A
	/// new request is kept in requestReplyData and shown as a prompt, with this gameObject passed
	/// to the prompt.
	/// </summary>
	private void HandleAddFriendMessage (string channelName, AddFriendMessage addFriend)
	{
		Debug.Log (addFriend.Message);

		addFriend.ChannelName = channelName;

		if (addFriend.Accept) {
			
			FriendsManager.Instance.AddFriend (addFriend);
			
		} else if (addFriend.Reject) {
			
			FriendsManager.Instance.RemoveFriend(addFriend.Sender);
			
		} else {
			requestReplyData = addFriend;
			GuiManager.ShowAddFriendMessage (gameObject, addFriend.Message);
		}
	}

	/// <summary>
	/// The reply carries Accept = true, so the requester's HandleAddFriendMessage takes the Accept
	/// branch and adds this user back.
	/// </summary>
	void OnAddFriendAccepted ()
	{
		AddFriendMessage addFriend = (AddFriendMessage)requestReplyData;
		FriendsManager.Instance.AddFriend (addFriend);
		
		string message = UserName + " accepted your friend request";
		AddFriendMessage inviteMsg = new AddFriendMessage {
			Sender = UserName, Type = 2, Message = message, ChannelName = addFriend.ChannelName, Accept = true,Time = NetworkLobby.ServerTime.ToString (),
		};
		chatClient.SendPrivateMessage (addFriend.Sender, inviteMsg);
	}
	
	/// <summary>
	/// The reply carries Reject = true, so the requester's HandleAddFriendMessage removes this
	/// user.
	/// </summary>
	void OnAddFriendRejected ()
	{
		AddFriendMessage addFriend = (AddFriendMessage)requestReplyData;
		FriendsManager.Instance.RemoveFriend(addFriend.Sender);
		
		string message = UserName + " rejected your friend request";
		AddFriendMessage inviteMsg = new AddFriendMessage {
			Sender = UserName, Type = 2, Message = message, ChannelName = addFriend.ChannelName, Reject = true,Time = NetworkLobby.ServerTime.ToString (),
		};
		chatClient.SendPrivateMessage (addFriend.Sender, inviteMsg);
	}

    public void AddFriendCallBack(string friendId)
    {
    }

    public void RemoveFriendCallBack(string friendId)
    {
    }

    /// <summary>
    /// Copies the prefab's local position and scale onto the new instance, then passes the user id
    /// to its SelectGroup.
    /// </summary>
    public void CreateSelectGroupGUI(string userid)
    {
        GameObject prefab = Resources.Load("SelectRoom") as GameObject;
        GameObject newInstance = Instantiate(prefab) as GameObject;
        newInstance.transform.localPosition = prefab.transform.localPosition;
        newInstance.transform.localScale = prefab.transform.localScale;

        SelectGroup sg = newInstance.GetComponent<SelectGroup>();
        sg.Setup(userid);
    }

    /// <summary>
    /// The invite embeds the whole group object, so the receiver can add it with
    /// GroupsManager.AddGroup on accept.
    /// </summary>
    public void SendInviteGroupRequest(string userid, string groupId)
    {
        var group = GroupsManager.Instance.MyGroups[groupId];

        if (group != null)
        {


            string message = UserName + " wants to add you in group : " + group.GroupName;
            InviteMessage inviteMsg = new InviteMessage
            {
                Sender = UserName,
                Type = 1,
                Message = message,
                Group = group,
                Time = NetworkLobby.ServerTime.ToString(),
            };
            chatClient.SendPrivateMessage(userid, inviteMsg);
        }

    }

    /// <summary>
    /// Besides storing the pending invite, it sets requestReplyTarget, which also redirects DoSend
    /// when doingPrivateChat is on.
    /// </summary>
    void HandleInviteMessage(InviteMessage invite)
    {
        Debug.Log(invite.Message);

        if (invite.Accept)
        {

            GroupsManager.Instance.AddMember(invite.Group.GroupId, invite.Sender);

        }
        else if (invite.Reject)
        {

            GroupsManager.Instance.RemoveMember(invite.Group.GroupId, invite.Sender);

        }
        else
        {
            requestReplyData = invite;
            requestReplyTarget = invite.Sender;
            GuiManager.ShowInviteMessage(gameObject, invite.Message);
        }
    }

    /// <summary>
    /// The acceptance goes to every member of the group. Because each receiver replaces Sender with
    /// this user's id, their HandleInviteMessage adds this user by id.
    /// </summary>
    void OnInviteGroupAccepted()
    {
        InviteMessage invite = (InviteMessage)requestReplyData;
        GroupsManager.Instance.AddGroup(invite.Group);

        string message = UserName + " accepted your group request";
        InviteMessage inviteMsg = new InviteMessage
        {
            Sender = UserName,
            Type = 1,
            Message = message,
            Group = invite.Group,
            Accept = true,
            Time = NetworkLobby.ServerTime.ToString(),
        };

        foreach (var user in invite.Group.Members)
        {
            chatClient.SendPrivateMessage(user, inviteMsg);
        }
    }

    /// <summary>
    /// Each member receives the rejection, and their HandleInviteMessage removes this user from the
    /// group by id.
    /// </summary>
    void OnInviteGroupRejected()
    {
        InviteMessage invite = (InviteMessage)requestReplyData;
        GroupsManager.Instance.RemoveGroup(invite.Group);

        string message = UserName + " rejected your group request";
        InviteMessage inviteMsg = new InviteMessage
        {
            Sender = UserName,
            Type = 1,
            Message = message,
            Group = invite.Group,
            Reject = true,
            Time = NetworkLobby.ServerTime.ToString(),
        };
        foreach (var user in invite.Group.Members)
        {
            chatClient.SendPrivateMessage(user, inviteMsg);
        }
    }

    /// <summary>
    /// The group id is used directly as a chat channel name.
    /// </summary>
    void AddGroupCallBack(string group)
    {
        chatClient.Subscribe(new string[] { group }, HistoryLengthToFetch);
    }

    void RemoveGroupCallBack(string group)
    {

        chatClient.Unsubscribe(new string[] { group });
    }

	/// <summary>
	/// Searches public channels only. It returns null for an empty name, when there are no channels
	/// at all, or when the name is not found.
	/// </summary>
	public ChatChannel GetChannelByName (string room)
	{
		if (string.IsNullOrEmpty (room)) {
			return null;
		}
		
		List<string> channelNames = new List<string>(this.chatClient.PublicChannels.Keys);
		channelNames.AddRange(this.chatClient.PrivateChannels.Keys);
			
		if (channelNames.Count > 0) {
			ChatChannel chatChannel;
			if (chatClient.TryGetChannel (room, false, out chatChannel)) {
				return chatChannel;
			}
		}

		return null;
	}

}

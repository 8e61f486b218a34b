/*
 * Drives a one-to-one chat screen for the friend passed to LoadChat, which also takes a
 * time-sorted copy of that friend's messages. While enabled it listens to InboxManager events for
 * messages, friend updates, mute, room status and socket errors; message and friend events only
 * set the update or statusUpdate flags, and Update applies them on a later frame. Every six
 * seconds Update rechecks connectivity and InboxManager liveness through SetState, which turns
 * input and most buttons on or off. Add, delete and block first open confirmation dialogs, and
 * their separate OK handlers call InboxManager. The play button runs JoinRoomById, which checks
 * version, capacity and a blocked flag, then starts a coroutine that reconnects to Photon and
 * requests a token; TakeTheToken sets player properties and joins, and OnJoinedRoom loads the
 * track if the master client's game has started.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class InboxChatRoom : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake overwrites it.
    /// </summary>
    public static InboxChatRoom Instance;
    public UIInput userInput;
    public ChatView chatView;
    public UILabel connectedLabel;
    public UILabel notConnectedLabel;
    public UILabel chatNameLabel;
    public UIButtonMessageParam sendButton;
    public UIButtonMessageParam addFriendButton;
    public UIButtonMessageParam deleteFriendButton;
    public UIButtonMessageParam muteFriendButton;
    public UIButtonMessageParam blockFriendButton;
    public UIButtonMessageParam playWithMeButton;
    public IMResponeFriend currentChatUser;
    public GameObject pendingFriendRequest;
    public LoadUserProfile profileButton;

    /// <summary>
    /// Set by the event callbacks and cleared by Update when acted on.
    /// </summary>
    bool update;
    bool statusUpdate;
    /// <summary>
    /// Seconds between connectivity rechecks; elapsed adds Time.deltaTime each frame and resets to
    /// 0 once it passes this value.
    /// </summary>
    float interval = 6f;
    /// <summary>
    /// Messages of the open chat, oldest first after LoadChat; later arrivals are appended in the
    /// order received and are not sorted again.
    /// </summary>
    List<IMMessage> allMsgs;
    float elapsed;
    /// <summary>
    /// join sets both fields from its argument with "as", so only the one matching the object's
    /// type is non-null; TakeTheToken reads them later.
    /// </summary>
    private WebRoomInfo webRoom;
    private RoomInfo room;

    void Awake()
    {
        Instance = this;
        // Both labels stay hidden until SetState picks one.
        if (connectedLabel)
            connectedLabel.gameObject.SetActive(false);
        if (notConnectedLabel)
            notConnectedLabel.gameObject.SetActive(false);
        chatView.Init();
    }

    void Start()
    {

    }

    void OnEnable ()
    {
		// Subscribed here and removed in OnDisable, so a hidden chat room ignores InboxManager
		// events. This first SetState checks only the internet connection; IsAlive is first
		// checked when the Update interval elapses.
		InboxManager.OnReceiveIMMessages += OnReceiveIMMessage;
		InboxManager.OnReceiveIMFriends += OnReceiveIMFriends;
		InboxManager.OnReceiveIMFriendMute += OnReceiveIMFriendMute;
		InboxManager.OnReceiveIMFriendRoomStatus += OnReceiveIMFriendRoomStatus;
		InboxManager.OnSocketError += OnSocketError;
		SetState(NetworkChecker.CheckInternetConnection());
    }

    void OnDisable ()
    {
		InboxManager.OnReceiveIMMessages -= OnReceiveIMMessage;
		InboxManager.OnReceiveIMFriends -= OnReceiveIMFriends;	
		InboxManager.OnReceiveIMFriendMute -= OnReceiveIMFriendMute;
		InboxManager.OnReceiveIMFriendRoomStatus -= OnReceiveIMFriendRoomStatus;
		InboxManager.OnSocketError -= OnSocketError;
		// Dropping the friend and the messages means a reopened chat shows nothing of the old one
		// until LoadChat runs.
		if (currentChatUser != null)
		{
			currentChatUser = null;
		}
		if (allMsgs != null)
		{
			allMsgs.Clear();
		}
    }

    // ------------------------- :: Chat operations :: ----------------------
    void DoSend()
    {
        // Text is trimmed and line breaks become spaces, e.g. "hi\nthere " becomes "hi there". It
        // is then cut to maxChars, so 130 characters with a limit of 100 keep the first 100. Empty
        // input sends nothing.
        string msg = userInput.text.Trim();
        msg = msg.Replace("\n", " "); // remove new line
        if (!String.IsNullOrEmpty(msg))
        {
            if (msg.Length > userInput.maxChars)
                msg = msg.Substring(0, userInput.maxChars);
            InboxManager.instance.SendIMessage(currentChatUser.friendID, currentChatUser.name, msg);
            userInput.text = string.Empty;
            msg = string.Empty;
        }
    }

    public void LoadChat(IMResponeFriend user, List<IMMessage> iMsgs)
    {
        // The user is set first, because UpdateStatus, UpdateRoomStatus and ToggleMuteButton all
        // do nothing while currentChatUser is null.
        currentChatUser = user;
        profileButton.Setup(user);
        chatNameLabel.text = currentChatUser.name;
        UpdateStatus();
        UpdateRoomStatus();
        ToggleMuteButton();
        chatView.ClearView();
        if(iMsgs!=null && iMsgs.Count > 0)
        {
            // A new list is built, so sorting it and later appends do not touch the caller's list;
            // it is sorted ascending by time.
            allMsgs = new List<IMMessage>(iMsgs);
            allMsgs.Sort((x, y) => x.time.CompareTo(y.time));
            Refresh();
        }
        else
        {
            // With no messages, allMsgs keeps its previous list (cleared in OnDisable) or stays
            // null, and the view stays cleared.
            Debug.Log("No msgs for user : " + user);
        }
    }

    void OnClose()
    {
        InboxUIHandler.instance.CloseChat();
    }

	void Update ()
	{
        // At most one flag is handled per frame; when both are set, the status update waits for
        // the next frame.
        if (update)
        {
            update = false;
            Refresh();
        }
        else if (statusUpdate)
        {
            statusUpdate = false;
            UpdateStatus();
			InboxManager.instance.MarkAsRead(currentChatUser);
        }
        elapsed += Time.deltaTime;
        if(elapsed>interval)
        {
            elapsed = 0f;
            // The periodic check needs internet, an InboxManager instance and a live connection on
            // it; any one failing disables the controls.
            SetState(NetworkChecker.CheckInternetConnection() && InboxManager.instance != null && InboxManager.instance.IsAlive);
        }
	}

    void SetState(bool state)
    {
        // The play button is not changed here; UpdateRoomStatus sets its collider and texture.
        userInput.enabled = state;
        UpdateStatus();
        ToggleMuteButton();
        profileButton.UpdateOnlineStatus();
        sendButton.collider.enabled = state;
        addFriendButton.collider.enabled = state;
        deleteFriendButton.collider.enabled = state;
        muteFriendButton.collider.enabled = state;
        blockFriendButton.collider.enabled = state;
        profileButton.gameObject.collider.enabled = state;
        if (state)
        {
            utiles.findChildByName<UITextureDynamic>(sendButton, "texture").File = "btn_blue";
        }
        else
        {
            utiles.findChildByName<UITextureDynamic>(sendButton, "texture").File = "btn_grey";
        }
        if (connectedLabel)
            connectedLabel.gameObject.SetActive(state);
        if (notConnectedLabel)
            notConnectedLabel.gameObject.SetActive(!state);
    }
    
    void Refresh()
    {
        // Reloads the whole message list into the view, not only new messages, then marks the
        // friend's messages read.
        chatView.LoadIMChat(allMsgs);
        if (currentChatUser != null)
        {
            InboxManager.instance.MarkAsRead(currentChatUser);
        }
    }

    void UpdateStatus()
    {
        if (currentChatUser == null)
            return;
        // Three layouts: can send a request shows Add; a pending or received request shows the
        // pending marker with neither button; any other case shows Delete.
        if (currentChatUser.canSendFriendRequest())
        {
            pendingFriendRequest.SetActive(false);
            deleteFriendButton.gameObject.SetActive(false);
            addFriendButton.gameObject.SetActive(true);
        }
        else if (currentChatUser.isFriendRequestPending() || currentChatUser.isFriendRequestReceived())
        {
            pendingFriendRequest.SetActive(true);
            addFriendButton.gameObject.SetActive(false);
            deleteFriendButton.gameObject.SetActive(false);
        }
        else
        {
            pendingFriendRequest.SetActive(false);
            addFriendButton.gameObject.SetActive(false);
            deleteFriendButton.gameObject.SetActive(true);
        }
    }

    void UpdateRoomStatus()
    {
        if (currentChatUser == null)
            return;
        // Leaves the button unchanged when it has no UITextureDynamic child.
        UITextureDynamic btnTexture = playWithMeButton.GetComponentInChildren<UITextureDynamic>();
        if(btnTexture == null)
        {
            return;
        }
        // Play is only possible online and in the garage scene; e.g. an online friend with a
        // roomID but a non-garage level still gets the disabled texture.
        if(!NetworkChecker.CheckInternetConnection() ||  !NetworkChecker.IsGarage(Application.loadedLevelName))
        {
            playWithMeButton.collider.enabled = false;
            btnTexture.File = "playwithme_d";
            return;
        }
        if (currentChatUser.isOnline && !String.IsNullOrEmpty(currentChatUser.roomID))
        {
            playWithMeButton.collider.enabled = true;
            btnTexture.File = "playwithme";
        }
        else
        {
            playWithMeButton.collider.enabled = false;
            btnTexture.File = "playwithme_d";
        }
    }
    // --------------- :: callback :: -------------------------
    void OnReceiveIMMessage(List<IMMessage> iMsgs)
    {
        // Keeps only messages sent to or from the open friend; update is OR-ed, so a later batch
        // with no match keeps a refresh still pending from an earlier batch in the same frame.
        bool add = false;
        foreach (var msg in iMsgs)
        {
            if (currentChatUser != null)
            {
                // A message belongs to the chat when it is addressed to the open friend or sent by
                // them.
                if (msg.to.Equals(currentChatUser.friendID) || msg.userID.Equals(currentChatUser.friendID))
                {
                    if ( allMsgs == null)
                        allMsgs = new List<IMMessage>();
                    allMsgs.Add(msg);
                    add = true;
                }
            }
        }
        update |= add;
    }

    void OnReceiveIMFriends(List<IMResponeFriend> iMFriends)
    {
        // Throws on a null list.
        if (iMFriends == null)
            throw new System.ArgumentNullException();
        foreach (var frnd in iMFriends)
        {
            if (currentChatUser != null)
            {
                // The incoming object replaces currentChatUser. A blocked update closes the chat
                // at once through BlockConfirmed, while other changes wait for Update.
                // _DoDeleteFriendOk also raises this event with the current user, which reaches
                // this handler while it is subscribed.
                if (frnd.friendID.Equals(currentChatUser.friendID))
                {
                    statusUpdate = true;
                    currentChatUser = frnd;
                    if (currentChatUser.isBlocked)
                    {
                        BlockConfirmed();
                    }
                }
            }
        }
    }

    void OnReceiveIMFriendMute (IMFriendMute iMFriendMute)
	{
		if (currentChatUser != null)
		{	
			// The new mute value is written to the local friend object before the button texture
			// is redrawn.
			if (iMFriendMute.friendID.Equals(currentChatUser.friendID))
			{
				currentChatUser.isMute = iMFriendMute.isMute;
				ToggleMuteButton();
			}
		}	
	}

    void OnReceiveIMFriendRoomStatus(IMFriendRoomStatus friend)
    {
        if (currentChatUser != null && friend.friendID.Equals(currentChatUser.friendID))
        {
            // The new roomID, which may be empty, decides through UpdateRoomStatus whether Play is
            // enabled.
            currentChatUser.roomID = friend.roomID;
            UpdateRoomStatus();
        }
    }

    void OnSocketError(string error)
    {
        // Only a null or empty error disables the controls; a non-empty message is ignored here.
        if (string.IsNullOrEmpty(error))
        {
            SetState(false);
        }
    }

    // ------------------------- :: Button click operations :: ----------------------
    void DoAddFriend ()
    {
        // Only opens the confirmation dialog with this gameObject; _DoAddFriendOK sends the
        // request. Connectivity is checked again there because it may drop while the dialog is
        // open.
        if (!NetworkChecker.CheckInternetConnection())
            return;
        GuiManager.PushGui(GuiManager.ShowAddFriendMessage(gameObject, currentChatUser.name), string.Empty);
	}

    void _DoAddFriendOK()
    {
        if (!NetworkChecker.CheckInternetConnection())
            return;
        if (currentChatUser != null)
		{
            InboxManager.instance.AddFriend(currentChatUser.friendID);
		}	
    }

	void DoDeleteFriend()
    {
        if (!NetworkChecker.CheckInternetConnection())
            return;
        GuiManager.PushGui(GuiManager.ShowDeleteFriendMessage(gameObject, currentChatUser.name), string.Empty);
	}

    void _DoDeleteFriendOk()
    {
        if (!NetworkChecker.CheckInternetConnection())
            return;
        if (currentChatUser != null)
        {
            // Order: disable controls, ask the server to remove the friend and their chat up to
            // lastNewMsgTime, clear local data, raise OnReceiveIMFriends with the changed user so
            // listeners see it, clear the inbox badge, then close.
            SetState(false);
            InboxManager.instance.DeleteFriend(currentChatUser.friendID);
            InboxManager.instance.DeleteFriendChat(currentChatUser.friendID, currentChatUser.lastNewMsgTime);
            currentChatUser.RemoveLocalData();
            if (InboxManager.OnReceiveIMFriends != null)
                InboxManager.OnReceiveIMFriends(new List<IMResponeFriend>() { currentChatUser });
            InboxManager.instance.SetInboxNotification(false);
            OnClose();
        }
    }

	void DoMuteFriend()
    {
        if (!NetworkChecker.CheckInternetConnection())
            return;
        if (currentChatUser != null)
		{
			// The flag flips locally before the request; the button texture is redrawn by
			// OnReceiveIMFriendMute, SetState or LoadChat, not here.
			currentChatUser.isMute = !currentChatUser.isMute;
			InboxManager.instance.MuteFriend (currentChatUser.friendID, currentChatUser.isMute);
		}
	}

	void DoBlockFriend()
    {
        if (!NetworkChecker.CheckInternetConnection())
            return;
        GuiManager.PushGui(GuiManager.ShowBlockFriendMessage(gameObject, currentChatUser.name), string.Empty);
	}


    void _DoBlockFriendOK ()
    {
        if (!NetworkChecker.CheckInternetConnection())
            return;
        if(currentChatUser != null)
        {
            // Controls stay disabled until a friend update arrives with isBlocked set, which runs
            // BlockConfirmed.
            SetState(false);
            InboxManager.instance.BlockFriend(currentChatUser.friendID);
        }
    }

	void BlockConfirmed()
    {
        // Same local cleanup as a confirmed delete, without the DeleteFriend request.
        InboxManager.instance.DeleteFriendChat(currentChatUser.friendID, currentChatUser.lastNewMsgTime);
        currentChatUser.RemoveLocalData();
        InboxManager.instance.SetInboxNotification(false);
        OnClose();
    }     

	void DoPlay()
    {
        if (!NetworkChecker.CheckInternetConnection())
            return;

        if (currentChatUser != null && !string.IsNullOrEmpty(currentChatUser.roomID))
        {
            Debug.Log(string.Format("Play room {0} with friend {1}", currentChatUser.roomID, currentChatUser.friendID));
            // This guiState tells OnJoinedRoom that the join came from this screen.
            NetworkLobby.guiState = "PMPlayWithMe";
            JoinRoomById(currentChatUser.roomID, gameObject);
        }
        else
            UpdateRoomStatus();
    }

    public void JoinRoomById(string roomId, GameObject receiver)
    {
        // Looks up the room in the web list and in Photon's list; which one is used depends on
        // UseWebRooms, and that one must be found.
        WebRoomInfo foundWebRoom = NetworkLobby.WebRooms.Find(x => x.GameId.Equals(roomId));
        RoomInfo foundRoom = PhotonNetwork.GetRoomList().ToList().Find(x => x.name.Equals(roomId));

        // error
        if (NetworkLobby.UseWebRooms ? foundWebRoom == null : foundRoom == null)
        {
            Debug.LogError("null room");
            return;
        }

        // The version is read as a double custom property and must equal NetworkLobby.version
        // exactly; e.g. room 1.2 with local 1.3 shows the old-version message, and room 1.4 asks
        // for an update.
        double roomVersion = -1;
        if (NetworkLobby.UseWebRooms)
            roomVersion = (double)foundWebRoom.CreateOptions.CustomProperties["version"];
        else
            roomVersion = (double)foundRoom.customProperties["version"];

        if (roomVersion < NetworkLobby.version)
        {
            GuiManager.ShowGameIsOldVersion();
            return;
        }
        else if (roomVersion > NetworkLobby.version)
        {
            GuiManager.ShowUpdateToJoin();
            return;
        }

        // For web rooms ActorNr is used as the player count.
        int playerCount = NetworkLobby.UseWebRooms ? foundWebRoom.ActorNr : foundRoom.playerCount;
        int maxPlayers = NetworkLobby.UseWebRooms ? foundWebRoom.CreateOptions.MaxPlayers : foundRoom.maxPlayers;

        // E.g. 8 players with a maximum of 8 counts as full.
        if (playerCount >= maxPlayers)
        {
            GuiManager.ShowRoomIsFull();
            return;
        }

        bool sessionIsBlocked = false;
        if (NetworkLobby.UseWebRooms)
        {
            // A missing flag is written into the room's properties as false before the cast, so
            // the read always finds a value.
            if (!foundWebRoom.CreateOptions.CustomProperties.ContainsKey("sessionIsBlocked"))
                foundWebRoom.CreateOptions.CustomProperties["sessionIsBlocked"] = false;
            sessionIsBlocked = (bool)foundWebRoom.CreateOptions.CustomProperties["sessionIsBlocked"];
        }
        else
        {
            if (!foundRoom.customProperties.ContainsKey("sessionIsBlocked"))
                foundRoom.customProperties["sessionIsBlocked"] = false;
            sessionIsBlocked = (bool)foundRoom.customProperties["sessionIsBlocked"];
        }
        if (sessionIsBlocked)
        {
            GuiManager.ShowLessThanTwoMinutesLeft();
            return;
        }

        // Only one join coroutine runs; starting a new join stops the previous one.
        if (joinEnu != null)
            StopCoroutine(joinEnu);

        if (NetworkLobby.UseWebRooms)
        {
            joinEnu = join(foundWebRoom, receiver);
            StartCoroutine(joinEnu);
        }
        else
        {
            joinEnu = join(foundRoom, receiver);
            StartCoroutine(joinEnu);
        }
    }

    private IEnumerator joinEnu;
    private bool tokenRequested;
    /// <summary>
    /// Leaves any current room, waits while the best region is searched, then connects (with the
    /// room's region code for web rooms). It polls every 0.2 seconds until connected and again
    /// until in the lobby, then rechecks capacity using the counts captured earlier, not fresh
    /// ones.
    /// </summary>
    private IEnumerator join(System.Object roomInfo, GameObject receiver)
    {
        webRoom = roomInfo as WebRoomInfo;
        room = roomInfo as RoomInfo;

        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        while (NetworkLobby.FindingBestRegion)
        {
            yield return null;
        }

        if (NetworkLobby.UseWebRooms)
            NetworkLobby.Connect(webRoom.GetRegionCode());
        else
            NetworkLobby.Connect();

        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(.2f);
        }

        while (PhotonNetwork.connectionStateDetailed != PeerState.JoinedLobby)
        {
            yield return new WaitForSeconds(.2f);
        }

        GuiManager.DestroyLastProgress();

        int playerCount = NetworkLobby.UseWebRooms ? webRoom.ActorNr : room.playerCount;
        int maxPlayers = NetworkLobby.UseWebRooms ? webRoom.CreateOptions.MaxPlayers : room.maxPlayers;

        if (playerCount < maxPlayers)
        {
            NetworkLobby.Instance.state = "DoConnect";
            // tokenRequested stops repeat requests until TakeTheToken clears it; the reply goes to
            // receiver's TakeTheToken.
            if (!tokenRequested)
            {
                tokenRequested = true;
                InAppRecieptManager.GiveMeToken(receiver, "TakeTheToken");
            }
        }
    }

    public void TakeTheToken(TokenReply tokenReply)
    {
        this.tokenRequested = false;
        // Continues on a reply with no error, or with any reply while debugging.
        if (String.IsNullOrEmpty(tokenReply.Error) || ConfigFile.underDebugging)
        {
            Debug.Log("TakeTheToken : " + tokenReply.Token);
            // Without a saved name the player gets "guest" plus a number from 0 to 998, as the int
            // Random.Range excludes its upper bound.
            string playerName = PlayerPrefsWrapper.GetString("playerName", "guest" + UnityEngine.Random.Range(0, 999));
            PhotonNetwork.playerName = playerName;

            // version, ID, rank, bundle and clubID are written straight into the local properties
            // table, while the session fields go through SetCustomProperties.
            PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;

            ExitGames.Client.Photon.Hashtable customs = new ExitGames.Client.Photon.Hashtable();
            customs["SessionToken"] = tokenReply.Token;
            customs["SessionVip"] = tokenReply.Vip;
            customs["SessionSandKing"] = tokenReply.SandKing;
            customs["SessionBeast"] = tokenReply.Beast;
            customs["SessionClubCar"] = tokenReply.ClubCar;
            customs["CarID"] = CarInformations.GetSelectedCarID();
            PhotonNetwork.player.SetCustomProperties(customs);

            PhotonNetwork.player.customProperties["ID"] = ConfigFile.UserId;
            PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
            PhotonNetwork.player.customProperties["bundle"] = GameConfig.bundleIdentifier;
            if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null)
                PhotonNetwork.player.customProperties["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;

            int playerCount = NetworkLobby.UseWebRooms ? webRoom.ActorNr : room.playerCount;
            // For rooms not marked "Free", the PlayersCount and MaxPlayers custom properties
            // replace the built-in counts when present; e.g. PlayersCount 6 and MaxPlayers 6 join
            // the player as a watcher with score -1.
            bool isFree = NetworkLobby.UseWebRooms ? (webRoom.CreateOptions.CustomProperties.ContainsKey("RoomType") && "Free".Equals(webRoom.CreateOptions.CustomProperties["RoomType"]))
                : (room.customProperties.ContainsKey("RoomType") && "Free".Equals(room.customProperties["RoomType"]));
            bool hasPlayerCount = NetworkLobby.UseWebRooms ? webRoom.CreateOptions.CustomProperties.ContainsKey("PlayersCount") : room.customProperties.ContainsKey("PlayersCount");
            if (!isFree && hasPlayerCount)
            {
                playerCount = NetworkLobby.UseWebRooms ? (int)webRoom.CreateOptions.CustomProperties["PlayersCount"] : (int)room.customProperties["PlayersCount"];
            }

            int maxPlayers = NetworkLobby.UseWebRooms ? webRoom.CreateOptions.MaxPlayers : room.maxPlayers;
            bool hasMaxPlayers = NetworkLobby.UseWebRooms ? webRoom.CreateOptions.CustomProperties.ContainsKey("MaxPlayers") : room.customProperties.ContainsKey("MaxPlayers");
            if (!isFree && hasMaxPlayers)
            {
                maxPlayers = NetworkLobby.UseWebRooms ? (int)webRoom.CreateOptions.CustomProperties["MaxPlayers"] : (int)room.customProperties["MaxPlayers"];
            }

            if (!isFree && playerCount >= maxPlayers)
            {
                PhotonNetwork.player.customProperties["watcher"] = true;
                PhotonNetwork.player.customProperties["score"] = -1;
            }

            NetworkLobby.guiState = "PMPlayWithMe";
            string roomName = NetworkLobby.UseWebRooms ? webRoom.GameId : room.name;
            PhotonNetwork.JoinRoom(roomName);
        }
        else
        {
            // Any token error outside debugging ends the join here and shows the error.
            GuiManager.ShowDriftOnlineIsNotAvailableForOffline(tokenReply.Error);
        }
    }

	void ToggleMuteButton ()
	{
        // Offline the texture is left unchanged; a muted friend shows "inbox_mute_d".
        if (!NetworkChecker.CheckInternetConnection())
            return;
        if (currentChatUser != null)
		{
			if (currentChatUser.isMute)
            {
                utiles.findChildByName<UITextureDynamic>(muteFriendButton.gameObject, "texture", false).File = "inbox_mute_d";
			}
			else
            {
                utiles.findChildByName<UITextureDynamic>(muteFriendButton.gameObject, "texture", false).File = "inbox_mute";
			}
		}
	}

	public void OnJoinedRoom ()
	{
		// Acts only for joins started from this screen and only on non-master clients.
		if (NetworkLobby.guiState != "PMPlayWithMe")
			return;
		if (PhotonNetwork.isMasterClient)
			return;
		PhotonNetwork.SetLevelPrefix(0);
		// A missing gameStarted flag on the master client is treated as false; when true, this
		// player is marked as started and the room's gameTrack level is loaded at the current
		// Photon time.
		if (!PhotonNetwork.masterClient.customProperties.ContainsKey("gameStarted"))
			PhotonNetwork.masterClient.customProperties["gameStarted"] = false;
		if ((bool)PhotonNetwork.masterClient.customProperties["gameStarted"])
		{
			PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "gameStarted", true } });
			string path = (string)PhotonNetwork.room.customProperties["gameTrack"];
			NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(path, 1, (float)PhotonNetwork.time));
		}
	}
}

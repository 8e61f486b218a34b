/*
 * Displays one chat message as a row and runs the actions offered on it. setChatMessage picks the
 * left-to-right or right-to-left widget set depending on whether the text is Arabic. It then fills
 * the name, body and time labels, sizes the background from the measured line count, and shows or
 * hides the mute, PM, invite and join buttons. Each button handler opens a GuiManager dialog for
 * this gameObject and first stores what the follow-up needs (ownerOfMessage,
 * roomToJoin/webRoomToJoin, or the static privateMsg). The _Do...OK, OnOK and OnCancel methods
 * then act on those stored values. A join runs from DoJoin through _DoJoinOK and the join
 * coroutine to TakeTheToken, which sets Photon player properties and joins the room chosen by
 * UpdateRoom.
 */
using System.Text;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ChatIcon : MonoBehaviour
{
    /// <summary>
    /// Null until first read or Awake; the Current getter then falls back to LeftToRight.
    /// </summary>
    private ChatIcon.LangeGuiItems current;
    /// <summary>
    /// Static, so it is shared by every ChatIcon: DoPM sets it, and OnOK and OnCancel both reset it
    /// to null.
    /// </summary>
    private static ChatMessage privateMsg = null;
    /// <summary>
    /// Setting a set activates it and deactivates the other, and each SetActive call also hides
    /// that set's options, report, invite and join objects; assigning the set already current does
    /// nothing.
    /// </summary>
    public ChatIcon.LangeGuiItems Current
    {
        get
        {
            if (this.current == null)
            {
                this.Current = this.LeftToRight;
            }
            return this.current;
        }
        set
        {
            if (this.current == value)
            {
                return;
            }
            this.LeftToRight.SetActive(this.LeftToRight == value);
            this.RightToLeft.SetActive(this.RightToLeft == value);
            this.current = value;
        }
    }
    public ChatIcon.LangeGuiItems LeftToRight = new ChatIcon.LangeGuiItems();
    public ChatIcon.LangeGuiItems RightToLeft = new ChatIcon.LangeGuiItems();
    public GameObject backImage;
    public Color msgOutColor = Color.green;
    public Color msgInColor = Color.white;
    /// <summary>
    /// Both scales are captured once in Awake; setChatMessage restores the row to targetScale and
    /// derives the background height from imageScale.
    /// </summary>
    private Vector3 targetScale;
    private Vector3 imageScale;
    private Vector3 targetPosition;
    public ChatMessage currentChatMessage;
    /// <summary>
    /// Lets Awake's setup run once even when setChatMessage calls it directly.
    /// </summary>
    private bool inited;
    public bool isPM;
    private int index;
    private bool newMessage;
    private float updateTime;
    public float backborder = 0.01f;
    /// <summary>
    /// Derived from the measured text height in setChatMessage and then rescaled after the
    /// background is sized.
    /// </summary>
    public float linesCount = 1;
    /// <summary>
    /// Stored by DoInvite and read by _DoInviteOK.
    /// </summary>
    private ChatMessage ownerOfMessage;
    /// <summary>
    /// Copies of Room/WebRoom taken in DoJoin, so a later UpdateRoom, which clears Room and
    /// WebRoom, does not change the target of a join already confirmed.
    /// </summary>
    private RoomInfo roomToJoin = null;
    private WebRoomInfo webRoomToJoin = null;
    /// <summary>
    /// Blocks a second token request from the join coroutine until TakeTheToken clears it.
    /// </summary>
    private bool tokenRequested;
    /// <summary>
    /// Set by UpdateRoom only when the sender's room was found, has space and has gameIsPlaying
    /// true; the one not matching NetworkLobby.UseWebRooms stays null.
    /// </summary>
    private RoomInfo Room;
    private WebRoomInfo WebRoom;
    /// <summary>
    /// Collapses the row to zero height until setChatMessage restores targetScale.
    /// </summary>
    private void Awake()
    {
        if (this.inited)
        {
            return;
        }
        this.inited = true;
        this.targetScale = base.transform.localScale;
        this.imageScale = this.backImage.transform.localScale;
        this.targetPosition = base.transform.localPosition;
        base.transform.localScale = new Vector3(base.transform.localScale.x, 0, base.transform.localScale.z);
        this.Current = this.LeftToRight;
    }
    private void Start()
    {
    }
    private void OnClick()
    {
        this.Current.messageOptions.GetComponent<ChatOptions>().Popup.SetActive(false);
    }
    /// <summary>
    /// Formats serverTime minus seconds as one count with the largest unit that fits, using a
    /// 360-day year and a 30-day month.
    /// </summary>
    private string time_elapsed_string(long seconds, long serverTime)
    {
        long secs = serverTime - seconds;
        // A zero or negative difference gives an empty string, and SetElapsedTime then shows the
        // localized default text.
        if (secs < 1)
        {
            return string.Empty;
        }

        long[] times = { 60 * 60 * 24 * 360L, 60 * 60 * 24 * 30L, 60 * 60 * 24L, 60 * 60L, 60L, 1L };
        string[] text = { "Y", "M", "D", "h", "m", "s" };
        // Under a minute also gives an empty string, so the loop always stops at minutes or above
        // and never reaches the seconds unit.
        if (secs < 60)
        {
            return string.Empty;
        }
        for (int i = 0; i < times.Length; i++)
        {
            // The division is between longs, so the quotient is truncated before the float
            // conversion: 5400 seconds gives "1 h" and 7199 seconds also gives "1 h".
            float t = secs / times[i];
            if (t >= 1)
            {
                int count = Mathf.RoundToInt(t);
                return count + " " + text[i];
            }
        }
        return " not sure ";
    }
    /// <summary>
    /// Fills the row from chatMessage; a null message collapses the row and returns before the
    /// options are set up. The index argument is only stored.
    /// </summary>
    public void setChatMessage(ChatMessage chatMessage, int index, bool newMessage = false)
    {
        // Runs Awake's setup first if needed, because the sizing below depends on the scales it
        // captures.
        if (!this.inited)
        {
            this.Awake();
        }
        this.currentChatMessage = chatMessage;
        if (chatMessage != null)
        {
            this.index = index;
            this.newMessage = newMessage;
            // For Arabic text the body label gets mFixArabic, while the name label's fix is turned
            // off and the sender name is passed through utiles.ToArabic instead.
            if (utiles.IsArabic(chatMessage.Message))
            {
                this.Current = this.RightToLeft;
                this.Current.messageText.mFixArabic = true;
            }
            else
            {
                this.Current = this.LeftToRight;
            }
            this.Current.messageName.mFixArabic = false;
            this.Current.messageName.text = utiles.ToArabic(chatMessage.SenderName);
            string msg = chatMessage.Message.Trim();
            // Short-message mode truncates the whole trimmed text before the first line is split
            // off: Arabic to 25 characters, other text to 50. For example, a 60-character English
            // text becomes its first 50 characters plus " ... ".
            if (ChatView.instance != null && ChatView.instance.showShortMessage) 
            {
                if (utiles.IsArabic(chatMessage.Message))
                {
                    if (msg.Length > 25)
                    {
                        msg = msg.Remove(25, msg.Length - 25);
                        msg += " ... ";
                    }
                }
                else
                {
                    if (msg.Length > 50)
                    {
                        msg = msg.Remove(50, msg.Length - 50);
                        msg += " ... ";
                    }
                    var pos = this.Current.messageName.transform.localPosition;
                    pos.x = 0.1f;
                    this.Current.messageName.transform.localPosition = pos;
                }
            }
            else if (ChatView.instance != null)
            {
                if (!utiles.IsArabic(chatMessage.Message))
                {
                    var pos = this.Current.messageName.transform.localPosition;
                    pos.x = -0.625f;
                    this.Current.messageName.transform.localPosition = pos;
                }
            }
            // Each CR becomes an LF, so "Hi\r\nthere" becomes "Hi\n\nthere", giving the first line
            // "Hi" and the body "\nthere". Text without a line break becomes the first line
            // entirely and leaves the body empty.
            msg = msg.Replace("\r", "\n");
            int newLineIndex = msg.IndexOf("\n");
            string shortName = string.Empty;
            if (newLineIndex >= 0)
            {
                shortName = msg.Substring(0, newLineIndex);
                msg = msg.Remove(0, newLineIndex + 1);
            }
            else
            {
                shortName = msg;
                msg = string.Empty;
            }
            // For joinable-room messages, the name label shows the text produced by
            // RefreshJoinMessage instead of the sender and first line.
            if (chatMessage.Type == ChatMessageType.RoomJoinable)
            {
                currentChatMessage.RefreshJoinMessage(false, PhotonNetwork.room != null);
                this.Current.messageName.text = currentChatMessage.Message;
            }
            else if (this.Current == this.RightToLeft)
            {
                this.Current.messageName.text = "[#FFFFF]" + utiles.ToArabic(shortName) + " : [-]" + this.Current.messageName.text;
            }
            else
            {
                this.Current.messageName.text += "[#FFFFF] : " + shortName;
            }
            // The height of a single "w" gives one line's height. Dividing the real body's height
            // by it and adding 0.5 gives, for a 3-line body, 3.5. An empty body is fixed at 0.7.
            this.Current.messageText.text = "w";
            float h = this.Current.messageText.relativeSize.y;
            this.Current.messageText.text = msg;
            this.linesCount = this.Current.messageText.relativeSize.y / h + 0.5f;
            if (string.IsNullOrEmpty(msg))
            {
                this.linesCount = 0.7f;
            }
            if (chatMessage.TimeInSeconds == null)
            {
                this.Current.messageTime.text = string.Empty;
            }
            else
            {
                SetElapsedTime(chatMessage);
            }
            // messageOut marks the user's own messages and sets the name color; messageIn is set
            // to the opposite further down.
            this.Current.messageOut.SetActive(chatMessage.SenderId == ConfigFile.UserId);
            this.Current.messageName.color = this.Current.messageOut.activeSelf ? this.msgOutColor : this.msgInColor;
            this.Current.report.SetActive(false);
            // Mute and PM appear only on other users' messages, and only when ChatView exists and
            // allows them.
            if (this.Current.mute)
            {
                current.mute.SetActive(chatMessage.SenderId != ConfigFile.UserId && ChatView.instance && ChatView.instance.ShowMuteButton);
            }
            if (this.Current.pm)
            {
                current.pm.SetActive(chatMessage.SenderId != ConfigFile.UserId && ChatView.instance && ChatView.instance.ShowPMButton);
            }
            // Joinable messages hide invite and leave the join button to UpdateRoom. Other
            // messages hide join and show invite only for other senders, outside short-message
            // mode, when ChatView allows it.
            if (chatMessage.Type == ChatMessageType.RoomJoinable)
            {
                if (this.Current.invite)
                {
                    this.Current.invite.SetActive(false);
                }
                UpdateRoom();
            }
            else
            {
                if (this.Current.invite)
                {
                    this.Current.invite.SetActive(ChatView.instance && ChatView.instance.ShowInviteButton && !ChatView.instance.showShortMessage  && chatMessage.SenderId != ConfigFile.UserId);
                }
                if (this.Current.join)
                {
                    this.Current.join.SetActive(false);
                }
            }
            this.Current.messageIn.SetActive(!this.Current.messageOut.activeSelf);
            if (newMessage)
            {
                base.transform.localScale = new Vector3(base.transform.localScale.x, 0, base.transform.localScale.z);
            }
            base.transform.localScale = this.targetScale;
            Vector3 scale = this.imageScale;
            // Background height example: imageScale.y 0.2, backborder 0.01 and linesCount 3.5 give
            // 0.19 × 3.5 × 0.7 + 0.01 = 0.4755. The name label is then placed at 0.4755 × 0.5 −
            // 0.03 ≈ 0.2078.
            scale.y = (this.imageScale.y - this.backborder) * this.linesCount * 0.7f + this.backborder;
            this.backImage.transform.localScale = scale;
            var tPos = this.Current.messageName.transform.localPosition;
            tPos.y = scale.y * 0.5f - 0.03f;
            this.Current.messageName.transform.localPosition = tPos;
            // Makes NGUI redraw the background widget with its new scale.
            this.backImage.GetComponent<UIWidget>().MarkAsChanged();
            // The value left in the public field differs from the one used for sizing: it is 1%
            // larger, or 0.6 when the body is empty.
            if (!string.IsNullOrEmpty(msg))
            {
                this.linesCount *= 1.01f;
            }
            else
            {
                this.linesCount = 0.6f;
            }
        }
        else
        {
            base.transform.localScale = new Vector3(base.transform.localScale.x, 0, base.transform.localScale.z);
            return;
        }
        // The options component is reset to not showing, given the current message, and then
        // hidden.
        this.Current.messageOptions.GetComponent<ChatOptions>().isShowing = false;
        if (currentChatMessage != null)
        {
            this.Current.messageOptions.GetComponent<ChatOptions>().Setup(currentChatMessage);
        }
        HideMessageOptions();
        fix();
    }

    private void OnSelectItem()
    {
    }
    private void OnUnSelectItem()
    {
    }

    /// <summary>
    /// Counts down with deltaTime so fix runs at most once per second.
    /// </summary>
    void Update()
    {
        this.updateTime -= Time.deltaTime;
        if (this.updateTime > 0)
        {
            return;
        }
        this.updateTime = 1;
        fix();
    }
    void fix()
    {

    }
    /// <summary>
    /// Uses NetworkLobby's server clock for room chat and InboxManager's clock when isPM.
    /// TimeInSeconds is read with long.Parse. When the elapsed text is empty, the label shows its
    /// LocalizeContainer default with Arabic fixing on; without that component, the label keeps its
    /// previous text.
    /// </summary>
    private void SetElapsedTime(ChatMessage chatMessage)
    {
        if (chatMessage.TimeInSeconds == null)
        {
            this.Current.messageTime.text = string.Empty;
        }
        else
        {
            long seconds = NetworkLobby.ServerTimeSeconds;
            if (isPM)
            {
                seconds = InboxManager.ServerTimeInSeconds;
            }
            string elapsed = time_elapsed_string(long.Parse(chatMessage.TimeInSeconds), seconds);
            if (elapsed.Length > 0)
            {
                this.Current.messageTime.mFixArabic = false;
                this.Current.messageTime.text = elapsed;
            }
            else
            {
                this.Current.messageTime.mFixArabic = true;
                LocalizeContainer tempContainer = this.Current.messageTime.GetComponent<LocalizeContainer>();
                if (tempContainer)
                {
                    this.Current.messageTime.text = tempContainer.DefaultValue();
                }
            }
        }
    }

    public void HideMessageOptions()
    {
        // DontRequireReceiver keeps SendMessage from logging an error when nothing on the options
        // object handles Hide.
        Current.messageOptions.gameObject.SendMessage("Hide", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// One set of row widgets per text direction; Serializable so Unity stores both sets and shows
    /// them in the inspector.
    /// </summary>
    [System.Serializable]
    public class LangeGuiItems
    {
        public GameObject messageOut;
        public GameObject messageIn;
        public GameObject messageOptions;
        public GameObject report;
        public GameObject invite;
        public GameObject join;
        public GameObject mute;
        public GameObject pm;
        public UILabel messageName;
        public UILabel messageText;
        public UILabel messageTime;

        /// <summary>
        /// Switches the layout widgets, the mute and PM buttons and the three labels to the given
        /// state, but always hides options, report, invite and join. invite, join, mute and pm are
        /// checked before use, and the other fields are not.
        /// </summary>
        public void SetActive(bool active)
        {
            if (this.messageOut.activeSelf != active)
            {
                this.messageOut.SetActive(active);
            }
            if (this.messageIn.activeSelf != active)
            {
                this.messageIn.SetActive(active);
            }
            if (this.messageOptions.activeSelf)
            {
                messageOptions.SetActive(false);
            }
            if (this.report.activeSelf)
            {
                report.SetActive(false);
            }
            if (this.invite && this.invite.activeSelf)
            {
                this.invite.SetActive(false);
            }
            if (this.join && this.join.activeSelf)
            {
                this.join.SetActive(false);
            }
            if (this.mute)
            {
                this.mute.SetActive(active);
            }
            if (pm)
            {
                pm.SetActive(active);
            }
            this.messageName.gameObject.SetActive(active);
            this.messageText.gameObject.SetActive(active);
            this.messageTime.gameObject.SetActive(active);
        }
    }
    /// <summary>
    /// _DoReportOK then reports the current message's sender id and text through ChatManager.
    /// </summary>
    private void DoReport()
    {
        GuiManager.PushGui(GuiManager.ShowReportMessage(this.gameObject), string.Empty);
    }
    private void DoMute()
    {
        GuiManager.PushGui(GuiManager.ShowMuteMessage(this.gameObject, currentChatMessage.SenderName), string.Empty);
    }
    private void _DoMuteOK()
    {
        if (currentChatMessage != null)
        {
            ChatManager.Instance.DoMute(currentChatMessage.SenderId);
        }
    }
    /// <summary>
    /// A blocked friend gets the blocked notice; otherwise the message is kept in the static
    /// privateMsg so that OnOK can send the typed text to its sender.
    /// </summary>
    private void DoPM()
    {
        IMResponeFriend friend = InboxManager.instance.GetFriendById(currentChatMessage.SenderId);
        if (friend != null && friend.isBlocked)
        {
            GuiManager.PushGui(GuiManager.ShowUserIsBlockedMessage(this.gameObject, currentChatMessage.SenderName), string.Empty);
        }
        else
        {
            privateMsg = currentChatMessage;
            GuiManager.PushGui(GuiManager.ShowPrivateMessage(this.gameObject, string.Empty, privateMsg.SenderName), string.Empty);
        }
    }
    private void OnOK(string msg)
    {
        if (privateMsg != null)
        {
            InboxManager.instance.SendIMessage(privateMsg.SenderId, privateMsg.SenderName, msg);
        }
        privateMsg = null;
    }
    private void OnCancel()
    {
        privateMsg = null;
    }
    private void DoInvite()
    {
        ownerOfMessage = currentChatMessage;
        GuiManager.PushGui(GuiManager.ShowInviteMessage(this.gameObject, currentChatMessage.SenderName), string.Empty);
    }
    private void _DoReportOK()
    {
        if (currentChatMessage != null)
        {
            ChatManager.Instance.DoReport(currentChatMessage.SenderId, currentChatMessage.Message);
        }
    }
    private void _DoInviteOK()
    {
        if (ownerOfMessage != null)
        {
            ChatManager.Instance.DoInvite(ownerOfMessage.SenderId, ownerOfMessage.SenderName);
        }
    }
    /// <summary>
    /// Room and WebRoom may both be null here if UpdateRoom found no joinable room; _DoJoinOK
    /// checks the copies before starting.
    /// </summary>
    private void DoJoin()
    {
        roomToJoin = Room;
        webRoomToJoin = WebRoom;
        GuiManager.PushGui(GuiManager.ShowJoinMessage(this.gameObject, currentChatMessage.SenderName), string.Empty);
    }

    private void _DoJoinOK()
    {
        // Web-room mode needs a GameId and Photon mode needs a room name; without one, the "cannot
        // find room" notice is shown.
        if (NetworkLobby.UseWebRooms ? (webRoomToJoin == null || string.IsNullOrEmpty(webRoomToJoin.GameId)) : (roomToJoin == null || string.IsNullOrEmpty(roomToJoin.name)))
        {
            GuiManager.CannotFindRoom();
        }
        else
        {
            // Stopping the coroutine by name before starting it keeps only one join running.
            this.StopCoroutine("join");
            this.StartCoroutine("join");
        }
    }
    /// <summary>
    /// Leaves any current room, waits for the region search, connects (web rooms pass the room's
    /// region code), and polls every 0.2 s until connected and then until in the lobby. The player
    /// counts come from the copies taken in DoJoin. A full room ends the coroutine without a token
    /// request; otherwise one token is requested, with this object and the method name TakeTheToken
    /// passed along.
    /// </summary>
    private IEnumerator join()
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
        while (NetworkLobby.FindingBestRegion)
        {
            yield return null;
        }
        if (NetworkLobby.UseWebRooms)
        {
            NetworkLobby.Connect(webRoomToJoin.GetRegionCode());
        }
        else
        {
            NetworkLobby.Connect();
        }
        while (!PhotonNetwork.connected)
        {
            yield return new WaitForSeconds(0.2f);
        }
        while (PhotonNetwork.connectionStateDetailed != PeerState.JoinedLobby)
        {
            yield return new WaitForSeconds(0.2f);
        }
        GuiManager.DestroyLastProgress();
        int playerCount = NetworkLobby.UseWebRooms ? webRoomToJoin.ActorNr : roomToJoin.playerCount;
        int maxPlayerCount = NetworkLobby.UseWebRooms ? webRoomToJoin.CreateOptions.MaxPlayers : roomToJoin.maxPlayers;
        if (playerCount < maxPlayerCount)
        {
            NetworkLobby.Instance.state = "DoConnect";
            if (!tokenRequested)
            {
                tokenRequested = true;
                InAppRecieptManager.GiveMeToken(this.gameObject, "TakeTheToken");
            }
        }
    }
    public void TakeTheToken(TokenReply tokenReply)
    {
        // A version of -1 is treated as offline, so no join is tried.
        if (NetworkLobby.version == -1)
        {
            tokenRequested = false;
            GuiManager.ShowDriftClubIsNotAvailableInOffline();
        }
        else
        {
            tokenRequested = false;
            // With ConfigFile.underDebugging, a token error is ignored and the join still happens.
            if (string.IsNullOrEmpty(tokenReply.Error) || ConfigFile.underDebugging)
            {
                ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
                customProperties["SessionToken"] = tokenReply.Token;
                customProperties["SessionVip"] = tokenReply.Vip;
                customProperties["SessionSandKing"] = tokenReply.SandKing;
                customProperties["SessionBeast"] = tokenReply.Beast;
                customProperties["SessionClubCar"] = tokenReply.ClubCar;
                customProperties["CarID"] = CarInformations.GetSelectedCarID();
                PhotonNetwork.player.SetCustomProperties(customProperties);
                // Without a saved name, the player becomes "guest" plus a number from 0 to 998,
                // since the int Random.Range excludes its maximum.
                string playerName = PlayerPrefsWrapper.GetString("playerName", "guest" + Random.Range(0, 999));
                PhotonNetwork.playerName = playerName;
                PhotonNetwork.player.customProperties["version"] = NetworkLobby.version;
                PhotonNetwork.player.customProperties["ID"] = ConfigFile.UserId;
                PhotonNetwork.player.customProperties["rank"] = (float)GameData.Current.rank;
                PhotonNetwork.player.customProperties["bundle"] = GameConfig.bundleIdentifier;
                if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null)
                {
                    PhotonNetwork.player.customProperties["clubID"] = DriftClubManager.instance.joinedClub.club_info.name;
                }
                // Joins by the room name from the copy taken in DoJoin and sets the lobby GUI
                // state to "ChatJoin".
                string name = NetworkLobby.UseWebRooms ? webRoomToJoin.GameId : roomToJoin.name;
                PhotonNetwork.JoinRoom(name);
                NetworkLobby.guiState = "ChatJoin";
            }
            else
            {
                GuiManager.ShowDriftOnlineIsNotAvailableForOffline(tokenReply.Error);
            }
        }
    }
    /// <summary>
    /// Starts by hiding join and clearing Room/WebRoom. Join stays hidden unless the message is
    /// joinable, is from another user, and the sender is Playing in a listed room that has space
    /// and has gameIsPlaying true. Even then it is shown only when this client is not in a room.
    /// </summary>
    public void UpdateRoom()
    {
        // True when this client is already inside a Photon room.
        bool connected = PhotonNetwork.room != null;
        if (ChatView.instance == null)
        {
            if (this.Current.join)
            {
                this.Current.join.SetActive(false);
            }
            return;
        }
        this.Room = null;
        this.WebRoom = null;
        if (this.Current.join)
        {
            this.Current.join.SetActive(false);
        }
        if (this.currentChatMessage == null)
        {
            if (this.Current.join)
            {
                this.Current.join.SetActive(false);
            }
            return;
        }
        if (this.currentChatMessage.Type != ChatMessageType.RoomJoinable)
        {
            if (this.Current.join)
            {
                this.Current.join.SetActive(false);
            }
            return;
        }
        if (this.currentChatMessage.SenderId == ConfigFile.UserId)
        {
            if (this.Current.join)
            {
                this.Current.join.SetActive(false);
                currentChatMessage.RefreshJoinMessage(false, connected);
                this.Current.messageName.text = currentChatMessage.Message;
            }
            return;
        }
        MemberStatus memberStatus;
        // TryGetValue leaves memberStatus null for senders that are not in playingOnline.
        ChatManager.Instance.playingOnline.TryGetValue(this.currentChatMessage.SenderId, out memberStatus);
        if (memberStatus == null)
        {
            currentChatMessage.RefreshJoinMessage(false, connected);
            this.Current.messageName.text = currentChatMessage.Message;
            return;
        }
        // Playing is the only state in which message is read as a room name.
        if (memberStatus.status == ExitGames.Client.Photon.Chat.ChatUserStatus.Playing)
        {
            string roomName = (string)memberStatus.message;
            if (roomName.NotNullOrEmpty())
            {
                // Searches the list matching UseWebRooms. The first name match ends the loop, even
                // when that room is full or not playing, and in that case the message text is left
                // unchanged.
                int size = NetworkLobby.UseWebRooms ? ChatView.instance.webRooms.Count : ChatView.instance.rooms.Count;
                for (int i = 0; i < size; i++)
                {
                    string name = NetworkLobby.UseWebRooms ? ChatView.instance.webRooms[i].GameId : ChatView.instance.rooms[i].name;

                    if (name == roomName)
                    {
                        int playerCount = NetworkLobby.UseWebRooms ? ChatView.instance.webRooms[i].ActorNr : ChatView.instance.rooms[i].playerCount;
                        int maxPlayerCount = NetworkLobby.UseWebRooms ? ChatView.instance.webRooms[i].CreateOptions.MaxPlayers : ChatView.instance.rooms[i].maxPlayers;
                        if (playerCount < maxPlayerCount)
                        {
                            bool gameIsPlaying = NetworkLobby.UseWebRooms ? (bool)ChatView.instance.webRooms[i].CreateOptions.CustomProperties["gameIsPlaying"] : (bool)ChatView.instance.rooms[i].customProperties["gameIsPlaying"];
                            if (gameIsPlaying)
                            {
                                if (NetworkLobby.UseWebRooms) { WebRoom = ChatView.instance.webRooms[i]; Room = null; } else { WebRoom = null; Room = ChatView.instance.rooms[i]; }
                                if (this.Current.join)
                                {
                                    this.Current.join.SetActive(!connected);
                                    currentChatMessage.RefreshJoinMessage(true, connected);
                                    this.Current.messageName.text = currentChatMessage.Message;
                                }
                            }
                        }
                        break;
                    }
                }
            }
            else
            {
                if (this.Current.join)
                {
                    this.Current.join.SetActive(false);
                    currentChatMessage.RefreshJoinMessage(false, connected);
                    this.Current.messageName.text = currentChatMessage.Message;
                }
            }
        }
        else
        {
            if (this.Current.join)
            {
                this.Current.join.SetActive(false);
                currentChatMessage.RefreshJoinMessage(false, connected);
                this.Current.messageName.text = currentChatMessage.Message;
            }
        }
    }
}

/*
 * Drives a chat panel that switches between global, country, club and game channels held by
 * ChatManager. OnEnable subscribes to ChatManager's static events and resets the action buttons.
 * It then either starts a reconnect with input disabled or runs the Init coroutine, which picks
 * the channel name for roomType, updates the tab images and loads that channel's history into
 * chatView. Incoming batches reach the view through OnReceiveChatMessage, filtered by
 * selectedChannelName, and sends go back through ChatManager.DoSend under the same name. Update
 * polls every six seconds and restarts the chat client whenever it can no longer chat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChatRoom : MonoBehaviour
{
	/// <summary>
	/// Global and Local use fixed tab buttons; Club and Game first join a named channel through
	/// ChatManager.
	/// </summary>
	public enum RoomType { Global, Club, Local, Game }
	public RoomType roomType;

	public UIInput userInput;
	public UILabel connectedLabel;
	public UILabel notConnectedLabel;
	public UIButtonMessageParam sendButton;
	/// <summary>
	/// Channel key used for sending, for looking up cached history in ChatManager.chatMsgs and for
	/// matching incoming batches; when empty, LoadChat loads nothing.
	/// </summary>
	public string selectedChannelName;

	public UILabelDynamic currentChatLabel;

	public GameObject pmBtn, muteBtn;
	public GameObject inviteButton;
	private GameObject global, local;

	private GameObject onAr, onEn;
	/// <summary>
	/// Static, so shared by every ChatRoom instance and kept across disable; Init records here the
	/// room type it last set up.
	/// </summary>
	static RoomType lastSelectedRoom;
	/// <summary>
	/// Chooses whether a tab switch calls OnAR or OnEN and is passed to chatView for incoming
	/// batches; starts as EN.
	/// </summary>
	static LanguageCode lastSelectedLanguage = LanguageCode.EN;

	/// <summary>
	/// Set in OnSubscribeChannel once a subscription includes the current Photon room's channel.
	/// </summary>
	string photonRoomName;

	/// <summary>
	/// Points at the last ChatRoom to run Awake; a later instance overwrites it.
	/// </summary>
	public static ChatRoom Instance;

	/// <summary>
	/// Both status labels stay hidden until SetState decides which one applies.
	/// </summary>
	void Awake()
	{
		if (connectedLabel)
		{
			connectedLabel.gameObject.SetActive(false);
		}
		if (notConnectedLabel)
		{
			notConnectedLabel.gameObject.SetActive(false);
		}

		Instance = this;
	}

	/// <summary>
	/// Caches the tab buttons by child name; Init repeats the lookup when these are still null. The
	/// country tab's flag texture path is "flags/flag_" followed by ChatManager.MyCountry.
	/// </summary>
	void Start()
	{
		global = utiles.findChildByName(gameObject, "Global_button", false);
		local = utiles.findChildByName(gameObject, "Local_button", false);
		onAr = utiles.findChildByName(gameObject, "ar_button", false);
		onEn = utiles.findChildByName(gameObject, "eng_button", false);

		if (local)
		{
			UITextureDynamic flag = utiles.findChildByName<UITextureDynamic>(local, "Flag", false);
			if (flag)
			{
				flag.File = "flags/flag_" + ChatManager.MyCountry;
			}
		}
	}

	public ChatView chatView;
	/// <summary>
	/// Event subscriptions here are paired with removals in OnDisable, so a disabled panel receives
	/// no callbacks. Every enable resets the panel to PM action mode.
	/// </summary>
	void OnEnable()
	{
		ChatManager.OnChatConnected += OnChatConnected;
		ChatManager.OnChatStateChanged += OnChatStateChanged;
		ChatManager.OnSubscribeChannel += OnSubscribeChannel;
		ChatManager.OnReceiveChatMessage += OnReceiveChatMessage;

		if (InboxUIHandler.instance != null) InboxUIHandler.instance.Reset();
		chatView.ShowPMButton = true;
		chatView.ShowMuteButton = false;
		chatView.ShowInviteButton = false;
		Select(pmBtn, "send_msg_d");
		Deselect(muteBtn, "mute_icon1");
		Deselect(inviteButton, "game_invite");

		// Check if we are in a room already...
		if (inviteButton != null)
		{
			// The invite button is clickable only while inside a Photon room; outside one it shows
			// the greyed image.
			if (PhotonNetwork.room != null)
			{
				inviteButton.collider.enabled = true;
				utiles.findChildByName<UITextureDynamic>(inviteButton, "back_bg", false).File = "game_invite";
			}
			else
			{
				inviteButton.collider.enabled = false;
				utiles.findChildByName<UITextureDynamic>(inviteButton, "back_bg", false).File = "game_invite_d";
			}
		}

		chatView.ResetView();

		// Check if we can chat...
		// If the chat client exists but cannot chat, a reconnect is started and input stays
		// disabled; OnChatConnected will run Init once the client is back.
		if (ChatManager.Instance != null && ChatManager.Instance.chatClient != null)
		{
			if (!ChatManager.Instance.chatClient.CanChat)
			{
				ChatManager.Instance.Init();
				SetState(false);
				return;
			}
		}
		// Reached only when the client can chat or no client exists yet; Init then enables input
		// and loads the channel.
		StartCoroutine(Init());	

	}

	void OnDisable()
	{
		ChatManager.OnChatConnected -= OnChatConnected;
		ChatManager.OnChatStateChanged -= OnChatStateChanged;
		ChatManager.OnSubscribeChannel -= OnSubscribeChannel;
		ChatManager.OnReceiveChatMessage -= OnReceiveChatMessage;
	}

	/// <summary>
	/// Waits 0.2 s, then every frame until chatView is assigned, before enabling input. The Club
	/// branch sets no label or tab images and leaves lastSelectedRoom unchanged. The Game branch
	/// marks the Local tab image as selected.
	/// </summary>
	IEnumerator Init()
	{
		yield return new WaitForSeconds(.2f);
		while (chatView == null)
		{
			yield return null;
		}

		SetState(true);

		chatView.ClearView();
		if (roomType == RoomType.Global)
		{
			selectedChannelName = "Global";
			if (currentChatLabel)
			{
				currentChatLabel.TextKey = "Global Chat Room";
			}

			//Really bad band-aid fix due to having no internet cannot create a new instance of local / global chat. having to do this to get rid of null reference.
			if (!global)
				global = utiles.findChildByName(gameObject, "Global_button", false);
			Select(global, "world_chat_d");
			if (!local)
				local = utiles.findChildByName(gameObject, "Local_button", false);
			Deselect(local, "country_chat");
			lastSelectedRoom = roomType;
		}
		else if (roomType == RoomType.Local)
		{
			// The country channel is named by ChatManager.MyCountry, so players with the same
			// value share one channel.
			selectedChannelName = ChatManager.MyCountry;
			if (currentChatLabel)
			{
				currentChatLabel.TextKey = "Country Chat Room";
			}
			if (!global)
				global = utiles.findChildByName(gameObject, "Global_button", false);
			Deselect(global, "world_chat");
			if (!local)
				local = utiles.findChildByName(gameObject, "Local_button", false);
			Select(local, "country_chat_d");
			lastSelectedRoom = roomType;
		}
		else if (roomType == RoomType.Club)
		{
			// A club channel is joined only for a joined, active club, and is named after it.
			// Otherwise a notice is shown and selectedChannelName keeps its previous value, so
			// LoadChat below reloads whichever channel was shown before.
			if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null && DriftClubManager.instance.joinedClub.club_info.active)
			{
                selectedChannelName = DriftClubManager.instance.joinedClub.club_info.name;
				ChatManager.Instance.JoinChannel(selectedChannelName);
			}
			else
			{
				GuiManager.ShowYouAreNotInClubMessage();
			}
		}
		else if (roomType == RoomType.Game)
		{
            // Named after the current Photon room so everyone in that room shares the channel;
            // outside a room a fixed placeholder name is used.
            if (PhotonNetwork.room != null)
            {
                selectedChannelName = PhotonNetwork.room.name;
            }
            else
            {
                selectedChannelName = "InGameTemporaryRoom";
            }
            ChatManager.Instance.JoinChannel(selectedChannelName);
			
			if (currentChatLabel)
			{
				currentChatLabel.TextKey = "Game Chat Room";
			}
			if (!global)
				global = utiles.findChildByName(gameObject, "Global_button", false);
			Deselect(global, "world_chat");
			if (!local)
				local = utiles.findChildByName(gameObject, "Local_button", false);
			Select(local, "country_chat_d");
			lastSelectedRoom = roomType;
		}

		chatView.ClearView();
		LoadChat();
	}

	/// <summary>
	/// Trims the text, turns inner newlines into spaces and cuts it to maxChars. Example: "
	/// hi\nthere " becomes "hi there". Blank input sends nothing and leaves the field as it was.
	/// </summary>
	void DoSend()
	{
		// Do not allow empty or blank input
		string newInput = userInput.text.Trim();

		newInput = newInput.Replace("\n", " ");
		if (!string.IsNullOrEmpty(newInput))
		{
			// Example: with maxChars 5, "hello world" is sent as "hello".
			if (newInput.Length > userInput.maxChars)
			{
				newInput = newInput.Substring(0, userInput.maxChars);
			}
			ChatManager.Instance.DoSend(selectedChannelName, newInput);
			userInput.text = string.Empty;
			newInput = string.Empty;
		}
	}

	/// <summary>
	/// Does nothing outside a Photon room. Otherwise it switches the rows to invite mode, shows a
	/// how-to once (remembered under an EncryptedPlayerPrefs key), and calls Drag with a zero delta
	/// to redraw the visible rows without scrolling.
	/// </summary>
	void ShowInvite()
	{
		if (PhotonNetwork.room == null)
		{
			return;
		}
		chatView.ShowPMButton = false;
		chatView.ShowMuteButton = false;
		chatView.ShowInviteButton = true;
		Deselect(pmBtn, "send_msg1");
		Deselect(muteBtn, "mute_icon1");
		Select(inviteButton, "game_invite_p");
		if (chatView.ShowInviteButton)
		{
			int isUsed = EncryptedPlayerPrefs.GetInt("invite_friends_is_used", 0);
			if (isUsed == 0)
			{
				EncryptedPlayerPrefs.SetInt("invite_friends_is_used", 1);
				GuiManager.ShowHowToUseInvite();
			}
		}
		chatView.Drag(Vector2.zero);
	}

	/// <summary>
	/// The invite image is reset only inside a room; outside one it keeps the greyed image set in
	/// OnEnable. The mute how-to is shown once, like the invite one.
	/// </summary>
	void ShowMute()
	{
		chatView.ShowPMButton = false;
		chatView.ShowMuteButton = true;
		chatView.ShowInviteButton = false;
		Deselect(pmBtn, "send_msg1");
		Select(muteBtn, "mute_icon_d");
		if (PhotonNetwork.room != null)
		{
			Deselect(inviteButton, "game_invite");
		}
		if (chatView.ShowMuteButton)
		{
			int isUsed = EncryptedPlayerPrefs.GetInt("mute_friends_is_used", 0);
			if (isUsed == 0)
			{
				EncryptedPlayerPrefs.SetInt("mute_friends_is_used", 1);
				GuiManager.ShowHowToUseMute();
			}
		}
		chatView.Drag(Vector2.zero);
	}

	/// <summary>
	/// Returns the rows to PM mode and redraws them in place.
	/// </summary>
	void ShowPM()
	{
		chatView.ShowPMButton = true;
		chatView.ShowMuteButton = false;
		chatView.ShowInviteButton = false;
		Select(pmBtn, "send_msg_d");
		Deselect(muteBtn, "mute_icon1");
		if (PhotonNetwork.room != null)
		{
			Deselect(inviteButton, "game_invite");
		}
		chatView.Drag(Vector2.zero);
	}

	/// <summary>
	/// Like DoSend but without newline replacement or maxChars truncation.
	/// </summary>
	void DoSendInGame()
	{
		// Do not allow empty or blank input
		string newInput = userInput.text.Trim();
		if (!string.IsNullOrEmpty(newInput))
		{
			ChatManager.Instance.DoSend(selectedChannelName, newInput);
			userInput.text = string.Empty;
			newInput = string.Empty;
		}
	}

	/// <summary>
	/// One switch for the whole input area: field, send button collider and texture, and which
	/// status label is visible.
	/// </summary>
	void SetState(bool state)
	{
		// Set User Input state
		userInput.enabled = state;

		// Set Send button state
		sendButton.collider.enabled = state;
		if(state)
			utiles.findChildByName<UITextureDynamic>(sendButton, "texture").File = "btn_blue";
		else
			utiles.findChildByName<UITextureDynamic>(sendButton, "texture").File = "btn_grey";

		// Show / Hide State Labels
		if (connectedLabel)
		{
			connectedLabel.gameObject.SetActive(state);
		}
		if (notConnectedLabel)
		{
			notConnectedLabel.gameObject.SetActive(!state);
		}
	}

	/// <summary>
	/// Cached history for the channel is rendered at once, and Drag runs 0.1 s later. Without a
	/// cache, ChatManager.LoadChat fills chatView itself. Nothing happens without a ChatManager or
	/// a channel name.
	/// </summary>
	void LoadChat()
	{
		if (ChatManager.Instance != null && !string.IsNullOrEmpty(selectedChannelName))
		{
			if (ChatManager.Instance.chatMsgs.ContainsKey(selectedChannelName))
			{
				List<object> chatMessages = ChatManager.Instance.chatMsgs[selectedChannelName];
				chatView.LoadChat(selectedChannelName, null, chatMessages.ToArray(), LanguageCode.EN);
				// Invoke needs a parameterless method by name, hence the Drag wrapper below.
				Invoke("Drag", 0.1f);
			}
			else
			{
				ChatManager.Instance.LoadChat(selectedChannelName, chatView);
			}
		}
	}

	void Drag()
	{
		chatView.Drag(Vector2.zero);
	}

    public void ClearChat()
    {
        chatView.ClearView();
    }

	/// <summary>
	/// Seconds since the last client check, and the check period.
	/// </summary>
	float elapsed = 0;
	float interval = 6;
	/// <summary>
	/// Example: at 60 fps elapsed passes 6 after about 361 frames, then resets to 0. Re-enabling
	/// input is left to OnChatConnected.
	/// </summary>
	void Update ()
	{
		elapsed += Time.deltaTime;
		if (elapsed > interval)
		{
			elapsed = 0;

			if (ChatManager.Instance != null && ChatManager.Instance.chatClient != null)
			{
				if (!ChatManager.Instance.chatClient.CanChat)
				{
					ChatManager.Instance.Init();
					SetState(false);
				}
			}

		}
	}

	/// <summary>
	/// Clicking the tab that is already active does nothing; otherwise Init reruns for the new room
	/// type. OnLocal and OnGame follow the same pattern.
	/// </summary>
	public void OnGlobal()
	{
		if (roomType == RoomType.Global)
		{
			return;
		}
		roomType = RoomType.Global;
		StartCoroutine(Init());
		if (lastSelectedLanguage == LanguageCode.AR)
		{
			OnAR();
		}
		else
		{
			OnEN();
		}
	}

	public void OnLocal()
	{
		if (roomType == RoomType.Local)
		{
			return;
		}
		roomType = RoomType.Local;
		StartCoroutine(Init());
		if (lastSelectedLanguage == LanguageCode.AR)
		{
			OnAR();
		}
		else
		{
			OnEN();
		}
	}

	public void OnGame()
	{
		if (roomType == RoomType.Game)
		{
			return;
		}
		roomType = RoomType.Game;
		StartCoroutine(Init());
		if (lastSelectedLanguage == LanguageCode.AR)
		{
			OnAR();
		}
		else
		{
			OnEN();
		}
	}

	public void OnAR()
	{
	}

	public void OnEN()
	{
	}

	/// <summary>
	/// Select and Deselect do the same thing; the look depends only on the image name passed in. A
	/// null button is ignored.
	/// </summary>
	void Select(GameObject btn, string image)
	{
		if (btn != null)
		{
			utiles.findChildByName<UITextureDynamic>(btn, "back_bg", false).File = image;
		}
	}

	void Deselect(GameObject btn, string image)
	{
		if (btn != null)
		{
			utiles.findChildByName<UITextureDynamic>(btn, "back_bg", false).File = image;
		}
	}

	/// <summary>
	/// Fires after a reconnect and reruns Init, which re-enables input and reloads the channel.
	/// </summary>
	void OnChatConnected()
	{
		StartCoroutine(Init());
	}

	/// <summary>
	/// Only disables input; enabling comes back through OnChatConnected.
	/// </summary>
	void OnChatStateChanged(ExitGames.Client.Photon.Chat.ChatState state)
	{
		// If disconnected...
		// Check if we can chat...
		if (!ChatManager.Instance.chatClient.CanChat)
		{
			SetState(false);
		}
	}

	/// <summary>
	/// In Club mode, once the club channel is joined, club members are added as chat friends. In
	/// Game mode, a join notice is sent to the room's channel. For every room type, if the
	/// subscribed channels include the current room's name, SendJoinRoomMessage also runs, so Game
	/// mode sends both.
	/// </summary>
	void OnSubscribeChannel(string[] channels, bool[] results)
	{
		// Subscribe to Friends Online
		if (roomType == RoomType.Club)
		{
			if (ChatManager.Instance.JoinedChannels.Contains(selectedChannelName))
			{
                if (DriftClubManager.instance != null && DriftClubManager.instance.joinedClub != null)
                {
                    if (DriftClubManager.instance.joinedClub.members.Count > 0)
                    {
                        ChatManager.Instance.chatClient.AddFriends(DriftClubManager.instance.joinedClub.GetMemberInfo());
                    }
                }
           }
		}
		else if (roomType == RoomType.Game)
		{
			if (PhotonNetwork.room != null && System.Array.IndexOf(channels, PhotonNetwork.room.name) >= 0)
			{
				// Inform everyone on our channel about having joined the game
				ChatManager.Instance.DoSend(PhotonNetwork.room.name, "[00FF00]has joined the room!");
				photonRoomName = PhotonNetwork.room.name;
			}
		}

		if (PhotonNetwork.room != null && System.Array.IndexOf(channels, PhotonNetwork.room.name) >= 0)
		{
			ChatManager.Instance.SendJoinRoomMessage(PhotonNetwork.room.name);
			photonRoomName = PhotonNetwork.room.name;
		}
	}

	/// <summary>
	/// Each entry of messages is cast to ChatMessage here, so a batch is expected to hold
	/// ChatMessage instances. A batch for the selected channel is loaded exactly once, in the final
	/// check.
	/// </summary>
	void OnReceiveChatMessage(string channelName, string[] senders, object[] messages)
	{
		if (chatView == null)
		{
			Debug.LogError("chatView == null");
			return;
		}
		// A join or leave notice on a channel other than Global and the selected one is loaded into
		// the view too; the selected channel's batch is loaded below.
		if (channelName != "Global")
		{
			string lastMsg = string.Empty;
			string lastSenderName = string.Empty;

			if (messages != null && messages.Length > 0)
			{
				ChatMessage chatMessage = (ChatMessage)messages[messages.Length - 1];
				lastMsg = chatMessage.Message;
				lastSenderName = chatMessage.SenderName;
			}

			if ((lastMsg.Contains("[00FF00]has joined the room!") || lastMsg.Contains("[FF0000]has left the room!")) && channelName != selectedChannelName)
			{
				chatView.LoadChat(selectedChannelName, senders, messages, lastSelectedLanguage);
			}
		}

		if (!string.IsNullOrEmpty(selectedChannelName) && selectedChannelName.Equals(channelName))
		{
			chatView.LoadChat(selectedChannelName, senders, messages, lastSelectedLanguage);
		}
	}

	/// <summary>
	/// Acts only when the lobby GUI state is "ChatJoin" and this client is not the master. If the
	/// master has marked the game as started, this player marks itself started and loads the room's
	/// gameTrack level. Otherwise Manager commands for the current scene are removed.
	/// </summary>
	public void OnJoinedRoom()
	{
		if (NetworkLobby.guiState != "ChatJoin")
		{
			return;
		}

		if (PhotonNetwork.isMasterClient)
		{
			return;
		}

		PhotonNetwork.SetLevelPrefix(0);

		// Check if masterClient has started the game
		if (!PhotonNetwork.masterClient.customProperties.ContainsKey("gameStarted"))
		{
			// A missing key is written only into the local copy, so the bool unboxing below always
			// finds a value.
			PhotonNetwork.masterClient.customProperties["gameStarted"] = false;
		}
		if ((bool)PhotonNetwork.masterClient.customProperties["gameStarted"])
		{
			// set us in an established state...
			PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "gameStarted", true } });

			// Load the level and sync
			string level = (string)PhotonNetwork.room.customProperties["gameTrack"];
			// Started on NetworkLobby's instance, so the load keeps running if this panel is
			// deactivated.
			NetworkLobby.Instance.StartCoroutine(NetworkLobby.Instance.LoadLevel(level, 1, (float)PhotonNetwork.time));
		}
		else
		{
			// Host proably disconnected, clean up eventual use of Manager commands...
			Manager mgr = FindObjectOfType(typeof(Manager)) as Manager;
			if (mgr)
			{
				mgr.RemoveAllCommandsAfterScene(Application.loadedLevelName);
			}
		}
	}
}

/*
 * Renders chat history as a fixed pool of ChatIcon rows over a flat list holding one slot per text
 * line. LoadChat copies ChatMessageV2, ChatMessage or IMMessage objects into new ChatMessage
 * objects, skipping muted senders. It measures each copy through the first row and pads the list
 * with null placeholders for its extra lines. Drag turns scroll movement into a top index and
 * rotates the row pool, and updateMessagesList positions each row. While enabled, the view also
 * refreshes a room list, either from web rooms or from the Photon lobby, and asks every row to
 * update its room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.Chat;

public class ChatView : MonoBehaviour
{
	public string DownLoadedText;
	private GuiManager gui;

	public UIInputDynamic userInput;

	private class SupportRespond
	{
		public ChatMessage[] Messages;
		public int NextUpdate;
		public bool Reset;
		public string Error;
	}

	/// <summary>
	/// After LoadChat, newest first, each message preceded by linesCount null placeholders.
	/// </summary>
	public List<ChatMessage> supportMessages = new List<ChatMessage>();

	/// <summary>
	/// count is the length of supportMessages including placeholders; index is the top slot shown,
	/// kept within 0..count-rowsCount.
	/// </summary>
	public int count = 100;
	public int index;
	public int rowsCount = 5;
	public int realCount;

	public float updateTimer;
	public float updateInterval = 5;
	public GameObject iconPrefab;

	public UIScrollBar scrollbar;

	/// <summary>
	/// The row pool in display order; Drag rotates it.
	/// </summary>
	public List<ChatIcon> children = new List<ChatIcon>();
	public Vector2 uiScale = Vector2.one;

	/// <summary>
	/// y is the row height and the distance of one scroll step; x is each row's horizontal
	/// position.
	/// </summary>
	public Vector3 cellSize;

	public bool InGame = false;

	public UILabel GlobalChatLabel;
	public UILabel GameChatLabel;

	public UICamera chatCamera;
	public float bigCameraSize = 1;
	public float smallCameraSize = 1.3f;
	public UIDragChatView chatDrag;
	public Transform bigTL, bigBR;
	public Transform smallTL, smallBR;
	public Transform smallBG;
	public Collider bigChatCollider, smallChatCollider;

	public GameObject anchor;

	private string userInputMsg = string.Empty;

	/// <summary>
	/// Found lazily on first access and cleared in OnDisable, so the next access searches the scene
	/// again.
	/// </summary>
	private static ChatView _instance = null;
	public static ChatView instance {
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ChatView>();
			}

			return _instance;
		}
	}

	private string starTime = string.Empty;
	private string myProfileName;

	/// <summary>
	/// Starting the timer at the interval makes the first Update pass its threshold immediately.
	/// </summary>
	void Awake()
	{
		updateTimer = updateInterval;
		StartCoroutine(NetworkLobby.getServerTime());
	}

	void Start()
	{
	}

	/// <summary>
	/// Caches the player's name, used for instant messages sent by this user.
	/// </summary>
	public void Init()
	{
		myProfileName = PlayerPrefsWrapper.GetString("playerName", string.Empty);
	}

	void OnEnable()
	{
		Init();
		updateTimer = updateInterval;
		downloadingNews = false;

		if (scrollbar)
		{
			scrollbar.onChange += OnScrollBarChange;
		}

		// Web mode registers onRoomsUpdate as a callback; otherwise, when not in game, the lobby
		// is polled. OnDisable stops whichever one UseWebRooms selects.
		if (NetworkLobby.UseWebRooms)
		{
			NetworkLobby.DoFetchingWebRooms(onRoomsUpdate);
		}
		else if (!InGame)
		{
			// Started by name so that StopCoroutine with the same string can stop it.
			StartCoroutine("DoFetchingRooms");
		}
	}

	void OnDisable()
	{
		_instance = null;
		StopCoroutine("SendUserText");

		if (scrollbar)
		{
			scrollbar.onChange -= OnScrollBarChange;
		}

		if (NetworkLobby.UseWebRooms)
		{
			NetworkLobby.StopFetchingWebRooms(onRoomsUpdate);
		}
		else
		{
			StopCoroutine("DoFetchingRooms");
		}
	}

	void OnDestroy()
	{
		Debug.Log("On Destroy");
	}

	/// <summary>
	/// Connects if the peer was only created, then waits in 0.2 s steps for a connection and for
	/// the lobby. It then loops until stopped: it waits while the room list is empty, refreshes,
	/// and pauses 2 s.
	/// </summary>
	IEnumerator DoFetchingRooms()
	{
		if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated)
		{
			PhotonNetwork.ConnectUsingSettings(NetworkLobby.photonVersion);
		}
		while (!PhotonNetwork.connected)
		{
			yield return new WaitForSeconds(0.2f);
		}
		while (PhotonNetwork.connectionStateDetailed != PeerState.JoinedLobby)
		{
			yield return new WaitForSeconds(0.2f);
		}
		while (true)
		{
			while (PhotonNetwork.GetRoomList().Length == 0)
			{
				yield return new WaitForSeconds(1);
			}
			onRoomsUpdate();
			yield return new WaitForSeconds(2);
		}
	}

	void onRoomsUpdate()
	{
		if (NetworkLobby.UseWebRooms)
		{
			NetworkLobby.getSortedRoomsList(ref webRooms);
		}
		else
		{
			NetworkLobby.getSortedRoomsList(ref rooms);
		}

        if (children != null)
        {
            for (int i = 0; i < children.Count; i++)
            {
                children[i].UpdateRoom();
            }
        }
	}

	/// <summary>
	/// Resetting updateTimer to the interval makes the next Update pass the threshold, provided
	/// downloadingNews is false.
	/// </summary>
	void DoSend()
	{
		if (!string.IsNullOrEmpty(userInput.text))
		{
			userInputMsg = userInput.text;
			userInput.text = string.Empty;
			updateTimer = updateInterval;
		}
	}

	void OnScrollBarChange(UIScrollBar sb)
	{

	}

	/// <summary>
	/// Fills rows from slot index-1 onward. A null placeholder decrements j, so the same row takes
	/// the next slot. yIter still advances, so a row's height follows its line offset. Example:
	/// cellSize.y 20, yIter 2, linesCount 2 gives y = -20 * (2 - 1) = -20. Rows past the end get
	/// null.
	/// </summary>
	void updateMessagesList()
	{
		int fulfilled = 0;
		int i = this.index - 1;
		int yIter = -1;

		for (int j = 0; j < children.Count; j++)
		{
			if (supportMessages.Count > i && i >= 0)
			{
				ChatMessage msg = supportMessages[i];
				if (msg == null)
				{
					j--;
				}
				else
				{
					children[j].setChatMessage(msg, i + 1);
					children[j].transform.localPosition =
						new Vector3(cellSize.x, -cellSize.y * (yIter - msg.linesCount * 0.5f), children[j].transform.localPosition.z);
				}
			}
			else
			{
				children[j].setChatMessage(null, i + 1);
			}

			i++;
			yIter++;
		}

		// Example: rowsCount 5, count 20, index 3 gives barSize 0.25 and target 3/15 = 0.2. Lerp
		// clamps Time.time to 1, so once a second has passed the value is set directly.
		if (scrollbar)
		{
			if (count > rowsCount)
			{
				float barSize = (float)rowsCount / count;
				scrollbar.barSize = barSize;
				float res = (float)index / (count - rowsCount);
				scrollbar.scrollValue = Mathf.Lerp(scrollbar.scrollValue, res, Time.time);
			}
			else
			{
				scrollbar.barSize = 1;
				scrollbar.scrollValue = 0;
			}
		}
	}

	/// <summary>
	/// realCount counts real messages; count includes placeholders.
	/// </summary>
	void DoFilling()
	{
		realCount = 0;

		for (int i = 0; i < supportMessages.Count; i++)
		{
			if (supportMessages[i] != null)
			{
				realCount++;
			}
		}

		count = supportMessages.Count;

		Drag(Vector2.zero);
	}

	/// <summary>
	/// Loading empty arrays rebuilds an empty list, so count becomes 0 and every row is cleared.
	/// </summary>
	public void ClearView()
	{
		supportMessages.Clear();
		LoadChat(string.Empty, new string[0], new object[0]);
	}

    public void LoadChat(ChatChannel chatChannel, LanguageCode lang)
    {
        supportMessages.Clear();
        LoadChat(chatChannel.Name, chatChannel.Senders.ToArray(), chatChannel.Messages.ToArray(), lang);
    }

    /// <summary>
    /// Renders only after every message reports itself loaded.
    /// </summary>
    public void LoadChat(ChatChannel chatChannel)
    {
        supportMessages.Clear();
        StartCoroutine(waitLoading(chatChannel.Name, chatChannel.Senders.ToArray(), chatChannel.Messages.ToArray()));
    }

	/// <summary>
	/// Senders and messages of channel1 come first; because LoadChat inserts each at the front,
	/// channel2's messages end up above them.
	/// </summary>
	public void LoadChat(string chatName, ChatChannel chatChannel1, ChatChannel chatChannel2)
	{
		supportMessages.Clear();

		List<string> senders = new List<string>();
		if (chatChannel1 != null && chatChannel1.Senders != null)
		{
			senders.AddRange(chatChannel1.Senders);
		}
		if (chatChannel2 != null && chatChannel2.Senders != null)
		{
			senders.AddRange(chatChannel2.Senders);
		}
		List<object> messages = new List<object>();
		if (chatChannel1 != null && chatChannel1.Messages != null)
		{
			messages.AddRange(chatChannel1.Messages);
		}
		if (chatChannel2 != null && chatChannel2.Messages != null)
		{
			messages.AddRange(chatChannel2.Messages);
		}

		StartCoroutine(waitLoading(chatName, senders.ToArray(), messages.ToArray()));
	}

	/// <summary>
	/// Polls once a frame per unloaded message; a message that never loads keeps this waiting.
	/// </summary>
	IEnumerator waitLoading(string channelName, string[] senders, object[] messages)
	{
		for (int i = 0; i < messages.Length; i++)
		{
			ChatMessage message = (ChatMessage)messages[i];
			if (message == null)
			{
				continue;
			}
			while (!message.GetIsLoaded())
			{
				yield return null;
			}
		}

		LoadChat(channelName, senders, messages);
	}

	public void LoadIMChat(List<IMMessage> iMsgs)
	{
		supportMessages.Clear();
		LoadChat(null, null, iMsgs.ToArray());
	}

	/// <summary>
	/// Appends to supportMessages, so callers clear it first when replacing the view. Types are
	/// matched exactly by GetType, so any other type is skipped.
	/// </summary>
	public void LoadChat(string channelName, string[] senders, object[] messages, LanguageCode lang = LanguageCode.EN)
	{
		if (children.Count == 0)
		{
			Debug.LogError("---ATTENTION : CHIDLREN COUNT IS 0");
			Init();
		}

		for (int j = 0; j < messages.Length; j++)
		{
			object message = messages[j];
			if (message == null)
			{
				continue;
			}
			if (message.GetType() == typeof(ChatMessageV2))
			{
				ChatMessageV2 chatMessage = (ChatMessageV2)message;
				// Check if we have muted the sender
				if (ChatManager.Instance.MutedFriends.Contains(chatMessage.SenderId))
				{
					continue;
				}
                // A V2 message is kept when it has no receiver or this user is its sender or
                // receiver.
                if (string.IsNullOrEmpty(chatMessage.ReceiverId) || chatMessage.SenderId == ConfigFile.UserId || chatMessage.ReceiverId == ConfigFile.UserId)
                {
                    lock (chatMessage)
                    {
                        ChatMessageV2 cM = new ChatMessageV2();
                        cM.SetIsLoaded(chatMessage.GetIsLoaded());
                        cM.SenderId = chatMessage.SenderId;
                        cM.SenderName = chatMessage.SenderName;
                        cM.Message = chatMessage.Message;
                        // Time is parsed as a long and divided by 1000. Example: "12345" becomes
                        // "12". A non-numeric Time throws.
                        cM.TimeInSeconds = (long.Parse(chatMessage.Time) / 1000).ToString();
                        // The first row serves as a measuring tool: showing the copy there yields
                        // its line count. updateMessagesList overwrites the row later.
                        children[0].setChatMessage(cM, j);
                        cM.linesCount = children[0].linesCount.ToInt();

                        cM.ReceiverId = chatMessage.ReceiverId;
                        cM.ReceiverName = chatMessage.ReceiverName;
                        cM.Type = chatMessage.Type;
                        cM.RefreshJoinMessage(false, false);
                        if (chatMessage.Type == ChatMessageType.RoomJoinable && chatMessage.SenderId != ConfigFile.UserId)
                        {
                            // We received a private message, subscribe to our chatpartner for online status...
                            ChatManager.Instance.chatClient.AddFriends(new string[] { chatMessage.SenderId });
                        }

                        // Inserting at the front reverses the input order, so the newest message
                        // ends up first.
                        supportMessages.Insert(0, cM);
                    }
                }
			}
			else if (message.GetType() == typeof(ChatMessage))
			{
				ChatMessage chatMessage = (ChatMessage)message;

				// Check if we have muted the sender
				lock (chatMessage)
				{
					// A muted sender skips the message; continue also releases the lock.
					if (ChatManager.Instance.MutedFriends.Contains(chatMessage.SenderId))
					{
						continue;
					}

					ChatMessage cM = new ChatMessage();

					cM.SetIsLoaded(chatMessage.GetIsLoaded());
					cM.SenderId = chatMessage.SenderId;
					cM.SenderName = chatMessage.SenderName;
					cM.Message = chatMessage.Message;
					cM.TimeInSeconds = (long.Parse(chatMessage.Time) / 1000).ToString();
					children[0].setChatMessage(cM, j);
					cM.linesCount = children[0].linesCount.ToInt();
					supportMessages.Insert(0, cM);

					cM.SetData(chatMessage.GetData());
				}
			}
			else if (message.GetType() == typeof(IMMessage))
			{
				IMMessage iMMsg = (IMMessage)message;
				lock (iMMsg)
				{
					ChatMessage cM = new ChatMessage();
					cM.SenderId = iMMsg.userID;
					cM.SenderName = iMMsg.name;
					// The user's own instant messages show the cached profile name.
					if (cM.SenderId.Equals(ConfigFile.UserId))
					{
						cM.SenderName = myProfileName;
					}
					cM.Message = iMMsg.message;
					cM.TimeInSeconds = (long.Parse(iMMsg.time) / 1000).ToString();
					children[0].setChatMessage(cM, j);
					cM.linesCount = children[0].linesCount.ToInt();
					supportMessages.Insert(0, cM);
				}
				// No need to subscribe for online status on this one, since it is only used for notifications...
			}
		}

		// Example: A with 2 lines and B with 1 line, in that input order, are stored as [B, A].
		// The padded list is [null, B, null, null, A], with previewsLines 0 for B and 1 for A.
		List<ChatMessage> newMsgs = new List<ChatMessage>();
		int counter = 0;
		for (int i = 0; i < supportMessages.Count; i++)
		{
			if (supportMessages[i] == null)
			{
				continue;
			}
			for (int j = 0; j < supportMessages[i].linesCount; j++)
			{
				newMsgs.Add(null);
			}
			newMsgs.Add(supportMessages[i]);
			supportMessages[i].previewsLines = counter;
			counter += supportMessages[i].linesCount;
		}

		supportMessages.Clear();
		supportMessages.AddRange(newMsgs);

		DoFilling();
	}

	/// <summary>
	/// With uiScale at one, the large delta only shrinks offsetY toward zero while index stays at
	/// 0, and the top clamp ends at offset 0.
	/// </summary>
	public void ResetView()
	{
		index = 0;
		Drag(new Vector2(1000, -1000));
	}

	public bool showShortMessage = false;
	public bool ShowInviteButton;
	public bool ShowMuteButton;
	public bool ShowPMButton;
	private float lastScrollValue;

	public List<RoomInfo> rooms = new List<RoomInfo>();
	public List<WebRoomInfo> webRooms = new List<WebRoomInfo>();

	private IEnumerator SendUserText()
	{
		yield break;
	}
	bool downloadingNews = false;
	public bool selectedIsNull = false;

	/// <summary>
	/// Once downloadingNews is set, the timer stops until OnEnable clears the flag.
	/// </summary>
	public void Update()
	{
		if (!downloadingNews)
		{
			updateTimer += Time.deltaTime;
			if (updateTimer > updateInterval)
			{
				downloadingNews = true;
				StartCoroutine(SendUserText());
			}
		}
	}

    /// <summary>
    /// Each whole cell of offset moves index by one, in the direction of the offset's sign, within
    /// 0..count-rowsCount; the remainder stays as the offset. Example: cellSize.y 20, offsetY 45,
    /// index 0, count 10, rowsCount 5 give index 2 and offset 5. Rows are redrawn afterwards.
    /// </summary>
    public void Drag(Vector2 delta)
    {
        Vector2 diff = Vector2.Scale(delta, uiScale);

        float offsetY = transform.localPosition.y + diff.y;

        if (count > rowsCount)
        {
            while (Mathf.Abs(offsetY) > cellSize.y)
            {
                int oldindex = index;
                index = Mathf.Clamp(index + (offsetY > 0 ? 1 : -1), 0, count - rowsCount);
                int delt = index - oldindex;
                if (delt != 0)
                {
                    oldindex = Mathf.Clamp(index, 0, count - rowsCount);

                    // The pool rotates only when the new top slot holds a real message. Scrolling
                    // down moves the front row to the back, and scrolling up does the reverse.
                    selectedIsNull = supportMessages[oldindex] == null;
                    if (supportMessages[oldindex] != null)
                    {
                        if (delt > 0)
                        {
                            ChatIcon f = children[0];
                            children.Remove(f);
                            children.Add(f);
                        }
                        else
                        {
                            ChatIcon f = children[children.Count - 1];
                            children.Remove(f);
                            children.Insert(0, f);
                        }
                    }
                }
                offsetY = Mathf.MoveTowards(offsetY, 0, cellSize.y);
            }

            // At either end the offset may not pull past the list.
            if (index == 0)
            {
                offsetY = Mathf.Max(offsetY, 0);
            }

            if (index >= count - rowsCount)
            {
                offsetY = Mathf.Min(offsetY, 0);
            }
        }
        else
        {
            index = 0;
            offsetY = 0;
        }

        transform.localPosition = new Vector3(transform.localPosition.x, offsetY, transform.localPosition.z);

        updateMessagesList();
    }

    public void Scroll(float delta)
    {
    }

    /// <summary>
    /// Uses GetComponentsInChildren's default, so only active ChatIcon rows get the message.
    /// </summary>
    public void HideAllChatOptions()
    {
        ChatIcon[] chatIcons = GetComponentsInChildren<ChatIcon>();
        for (int j = 0; j < chatIcons.Length; j++)
        {
            chatIcons[j].gameObject.SendMessage("HideMessageOptions");
        }
    }
}

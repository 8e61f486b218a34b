// Not part of the game: builds the objects that the main-menu scene would hold, wired as the scene
// wires them, since no engine loads scenes here. The example and the tests use it.
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using ExitGames.Client.Photon.Chat;
using System.Text.RegularExpressions;
using UnityEngine;

public class MainMenuScene
{
	public NetworkLobby lobby;
	public ChatManager chatManager;
	public ChatRoom chatRoom;
	public ChatView chatView;
	public InboxManager inboxManager;
	public InboxUIHandler inbox;
	public InboxChatRoom inboxChat;
	public DriverSelector2 driver;
	public DriverSelector bundledDriver;

	// Points every server at the stand-ins on this machine: the web server listens on loopback, at
	// GAME_WEB_PORT (or the given port, 0 = a free one); photon, chat, IM and token run in-process.
	public static string PointServersHere (int port = -1)
	{
		string url = port < 0 ? GameWebServer.Start () : GameWebServer.Start (port);
		PlayerPrefs.SetString ("ServerUrl", url);
		PlayerPrefs.SetString ("InformationServer", url);
		return url;
	}

	public static GameObject Go (string name, Transform parent = null, bool active = true)
	{
		GameObject g = new GameObject (name);
		if (!active)
			g.SetActive (false);
		if (parent != null)
			g.transform.parent = parent;
		return g;
	}

	public static UILabel Label (string name, Transform parent)
	{
		return Go (name, parent).AddComponent<UILabel> ();
	}

	// An NGUI button: a collider for clicks, its "texture" and "back_bg" images, and the message it
	// sends to target.
	public static UIButtonMessageParam Button (string name, Transform parent, GameObject target = null, string function = null)
	{
		GameObject b = Go (name, parent);
		b.AddComponent<BoxCollider> ();
		Go ("texture", b.transform).AddComponent<UITextureDynamic> ();
		Go ("back_bg", b.transform).AddComponent<UITextureDynamic> ();
		UIButtonMessageParam button = b.AddComponent<UIButtonMessageParam> ();
		button.target = target;
		button.functionName = function;
		return button;
	}

	// A skinned mesh with a plain material of its own.
	public static Renderer Mesh (string name, Transform parent, string shader = "Diffuse")
	{
		Renderer r = Go (name, parent).AddComponent<SkinnedMeshRenderer> ();
		r.material = new Material (Shader.Find (shader));
		return r;
	}

	// A blank texture named path, stored as Resources.Load (path) returns it.
	public static Texture2D Blank (string path)
	{
		Texture2D blank = new Texture2D (1, 1);
		blank.name = path;
		Host.StoreAsset (path, blank);
		return blank;
	}

	static ChatIcon.LangeGuiItems RowItems (GameObject row, string side)
	{
		Transform t = Go (side, row.transform).transform;
		ChatIcon.LangeGuiItems items = new ChatIcon.LangeGuiItems ();
		items.messageOut = Go ("out", t);
		items.messageIn = Go ("in", t);
		items.messageOptions = Go ("options", t);
		items.messageOptions.AddComponent<BoxCollider> ();
		items.messageOptions.AddComponent<ChatOptions> ().Popup = Go ("popup", items.messageOptions.transform);
		items.report = Button ("report", t, row, "DoReport").gameObject;
		items.invite = Button ("invite", t, row, "DoInvite").gameObject;
		items.join = Button ("join", t, row, "DoJoin").gameObject;
		items.mute = Button ("mute", t, row, "DoMute").gameObject;
		items.pm = Button ("pm", t, row, "DoPM").gameObject;
		items.messageName = Label ("name", t);
		items.messageText = Label ("text", t);
		items.messageTime = Label ("time", t);
		items.messageTime.gameObject.AddComponent<LocalizeContainer> ().defaultValue = "now";
		return items;
	}

	// A chat list of rowCount reused rows; the rows wake when the view's object is activated.
	public static ChatView ChatList (Transform parent, int rowCount, bool isPM)
	{
		GameObject viewGo = Go ("ChatView", parent, false);
		ChatView view = viewGo.AddComponent<ChatView> ();
		view.rowsCount = 5;
		view.cellSize = new Vector3 (0, 0.1f, 0);
		view.scrollbar = Go ("Scrollbar", parent).AddComponent<UIScrollBar> ();
		for (int i = 0; i < rowCount; i++) {
			GameObject row = Go ("Row" + i, viewGo.transform);
			ChatIcon icon = row.AddComponent<ChatIcon> ();
			icon.backImage = Go ("back", row.transform);
			icon.backImage.AddComponent<UIWidget> ();
			icon.LeftToRight = RowItems (row, "LeftToRight");
			icon.RightToLeft = RowItems (row, "RightToLeft");
			icon.isPM = isPM;
			view.children.Add (icon);
		}
		return view;
	}

	public static MainMenuScene Build ()
	{
		MainMenuScene s = new MainMenuScene ();
		s.lobby = Go ("NetworkLobby").AddComponent<NetworkLobby> ();
		s.chatManager = Go ("ChatManager").AddComponent<ChatManager> ();
		Object.DontDestroyOnLoad (s.chatManager.gameObject); // the chat outlives levels
		Go ("GUIManager").AddComponent<GUIManager> ();
		Go ("DriftClubManager").AddComponent<DriftClubManager> ();
		s.inboxManager = Go ("InboxManager").AddComponent<InboxManager> ();
		s.inboxManager.notificationIcon = Go ("InboxBadge");
		s.BuildChatPanel ();
		s.BuildInbox ();
		s.BuildDriver ();
		s.BuildBundledDriver ();
		return s;
	}

	void BuildChatPanel ()
	{
		GameObject panel = Go ("ChatPanel", null, false);
		Transform t = panel.transform;
		chatRoom = panel.AddComponent<ChatRoom> ();
		chatRoom.userInput = Go ("Input", t).AddComponent<UIInput> ();
		chatRoom.userInput.maxChars = 140;
		chatRoom.sendButton = Button ("Send", t, panel, "DoSend");
		chatRoom.connectedLabel = Label ("Connected", t);
		chatRoom.notConnectedLabel = Label ("NotConnected", t);
		chatRoom.currentChatLabel = Label ("Title", t).gameObject.AddComponent<UILabelDynamic> ();
		chatRoom.pmBtn = Button ("PM", t, panel, "ShowPM").gameObject;
		chatRoom.muteBtn = Button ("Mute", t, panel, "ShowMute").gameObject;
		chatRoom.inviteButton = Button ("Invite", t, panel, "ShowInvite").gameObject;
		Button ("Global_button", t, panel, "OnGlobal");
		Go ("Flag", Button ("Local_button", t, panel, "OnLocal").transform).AddComponent<UITextureDynamic> ();
		Button ("Game_button", t, panel, "OnGame");
		Button ("ar_button", t, panel, "OnAR");
		Button ("eng_button", t, panel, "OnEN");
		chatView = ChatList (t, 6, false);
		chatView.anchor = panel;
		UIDragChatView drag = Go ("DragArea", t).AddComponent<UIDragChatView> ();
		drag.chatView = chatView;
		chatView.chatDrag = drag;
		chatRoom.chatView = chatView;
		chatView.gameObject.SetActive (true);
		panel.SetActive (true);
	}

	static T Page<T> (string name, Transform parent, string[] rowLabels) where T : MonoBehaviour
	{
		GameObject page = Go (name, parent, false);
		GameObject row = Go ("Row", page.transform);
		row.AddComponent<BoxCollider> ();
		foreach (string label in rowLabels)
			Label (label, row.transform);
		Go ("online", row.transform);
		return page.AddComponent<T> ();
	}

	static Tab AddTab (string name, Transform tabs, GameObject page)
	{
		Tab tab = Go (name, tabs).AddComponent<Tab> ();
		tab.page = page;
		return tab;
	}

	// The inbox sits under its GUI camera, which stays off until the inbox is shown.
	void BuildInbox ()
	{
		GameObject camera = Go ("InboxCamera", null, false);
		GameObject root = Go ("Inbox", camera.transform);
		inbox = root.AddComponent<InboxUIHandler> ();
		Transform t = root.transform;
		inbox.guiCamera = camera;
		inbox.adBannerBg = Go ("AdBannerBg", t);
		inbox.bgGarage = Go ("GarageBg", t);
		inbox.tabs = Go ("Tabs", t).transform;
		inbox.globalChatRoom = Go ("GlobalChat", t, false);

		inbox.inbox = Page<InboxPage> ("InboxPage", t, new string[] { "name", "unread" });
		inbox.friends = Page<FriendsPage> ("FriendsPage", t, new string[] { "name", "unread" });
		inbox.settings = Page<SettingsPage> ("SettingsPage", t, new string[] { "name" });
		foreach (InboxHandler page in new InboxHandler[] { inbox.inbox, inbox.friends, inbox.settings }) {
			Transform row = page.transform.GetChild (0);
			page.itemPrefab = page == (InboxHandler)inbox.settings ? row.gameObject.AddComponent<BlockInboxItem> () : row.gameObject.AddComponent<InboxItem> ();
			page.grid = page.transform;
		}
		inbox.news = Page<NewsPage> ("NewsPage", t, new string[] { "title" });
		inbox.news.itemPrefab = inbox.news.transform.GetChild (0).gameObject.AddComponent<NewsItem> ();
		Go ("unread", inbox.news.itemPrefab.transform);
		inbox.news.grid = inbox.news.transform;
		GameObject details = Go ("NewsDetails", t, false);
		inbox.newsDetails = details.AddComponent<NewsDetails> ();
		inbox.newsDetails.titleLabel = Label ("title", details.transform);
		inbox.newsDetails.messageLabel = Label ("message", details.transform);

		GameObject chat = Go ("InboxChatRoom", t, false);
		Transform c = chat.transform;
		inboxChat = chat.AddComponent<InboxChatRoom> ();
		inboxChat.userInput = Go ("Input", c).AddComponent<UIInput> ();
		inboxChat.userInput.maxChars = 140;
		inboxChat.chatView = ChatList (c, 6, true);
		inboxChat.chatView.gameObject.SetActive (true);
		inboxChat.connectedLabel = Label ("Connected", c);
		inboxChat.notConnectedLabel = Label ("NotConnected", c);
		inboxChat.chatNameLabel = Label ("ChatName", c);
		inboxChat.sendButton = Button ("Send", c, chat, "DoSend");
		inboxChat.addFriendButton = Button ("AddFriend", c, chat, "DoAddFriend");
		inboxChat.deleteFriendButton = Button ("DeleteFriend", c, chat, "DoDeleteFriend");
		inboxChat.muteFriendButton = Button ("MuteFriend", c, chat, "DoMuteFriend");
		inboxChat.blockFriendButton = Button ("BlockFriend", c, chat, "DoBlockFriend");
		inboxChat.playWithMeButton = Button ("PlayWithMe", c, chat, "DoPlay");
		inboxChat.pendingFriendRequest = Go ("Pending", c);
		GameObject profile = Go ("Profile", c);
		profile.AddComponent<BoxCollider> ();
		inboxChat.profileButton = profile.AddComponent<LoadUserProfile> ();
		inboxChat.profileButton.nameLabel = Label ("name", profile.transform);
		inboxChat.profileButton.onlineMark = Go ("online", profile.transform);
		inbox.chatRoom = inboxChat;

		inbox.globalChatButton = AddTab ("GlobalTab", inbox.tabs, inbox.globalChatRoom).gameObject;
		inbox.inboxButton = AddTab ("InboxTab", inbox.tabs, inbox.inbox.gameObject).gameObject;
		inbox.friendsReqButton = AddTab ("FriendsTab", inbox.tabs, inbox.friends.gameObject).gameObject;
		inbox.newsButton = AddTab ("NewsTab", inbox.tabs, inbox.news.gameObject).gameObject;
		AddTab ("SettingsTab", inbox.tabs, inbox.settings.gameObject);
	}

	// The driver of the garage, with a blank placeholder for each texture it offers.
	void BuildDriver ()
	{
		GameObject racer = Go ("Driver", null, false);
		racer.AddComponent<Animation> ();
		driver = racer.AddComponent<DriverSelector2> ();
		string[] parts = { "body", "face", "helmet", "flag" };
		string[][] textures = new string[parts.Length][];
		Transform[] meshes = new Transform[parts.Length];
		for (int i = 0; i < parts.Length; i++) {
			meshes[i] = Mesh (parts[i], racer.transform).transform;
			textures[i] = new string[] { "drivers/" + parts[i] + "_0", "drivers/" + parts[i] + "_1" };
			foreach (string name in textures[i])
				Blank (name);
		}
		driver.body = meshes[0];
		driver.face = meshes[1];
		driver.helmet = meshes[2];
		driver.flag = meshes[3];
		driver.body_textures = textures[0];
		driver.face_textures = textures[1];
		driver.helmet_textures = textures[2];
		driver.flag_textures = textures[3];
		racer.SetActive (true);
	}

	// A driver whose body textures come from the asset bundles under StreamingAssets, which ship with
	// the example: each bundle file names the Resources path of its main asset, stored here. It stands
	// aside from the menu's buttons, before the main camera, so a click on it reaches it.
	void BuildBundledDriver ()
	{
		GameObject list = Go ("allBodyTextures");
		list.AddComponent<DriverBodyTextures> ().textures = new string[] { "drivers/body_0", "drivers/body_1" };
		Host.StoreAsset ("drivers/allBodyTextures", list);
		GameObject preview = Go ("DriverPreview", null, false);
		preview.transform.position = new Vector3 (10, 0, 0);
		preview.AddComponent<BoxCollider> ();
		Go ("MainCamera").AddComponent<Camera> ().transform.position = new Vector3 (10, 0, -5);
		bundledDriver = preview.AddComponent<DriverSelector> ();
		bundledDriver.bodyMesh = Mesh ("body", preview.transform).gameObject;
		bundledDriver.loadingLabel = Label ("Loading", preview.transform);
		preview.SetActive (true);
	}

	// Runs frames until the chat panel shows a channel that the chat has joined (at most seconds of
	// game time).
	public bool WaitForChat (float seconds = 5)
	{
		for (float t = 0; t < seconds; t += 0.02f) {
			Settle (0.02f, chatManager);
			string channel = chatRoom.selectedChannelName;
			if (chatManager.JoinedChannels != null && !string.IsNullOrEmpty (channel) && chatManager.JoinedChannels.Contains (channel))
				return true;
		}
		return false;
	}

	// Types a line into the chat panel and clicks its send button, then lets a second pass.
	public void Send (string line)
	{
		chatRoom.userInput.text = line;
		chatRoom.sendButton.SendMessage ("OnClick");
		Settle (1, chatManager);
	}

	// Runs the loop for seconds of game time. The game decodes chat messages off the main thread,
	// well within an engine's frame; frames here take no time, so each one waits for the decoding of
	// what has arrived.
	public static void Settle (float seconds, params ChatManager[] managers)
	{
		for (float t = 0; t < seconds; t += 0.02f) {
			Host.Frame ();
			Stopwatch watch = Stopwatch.StartNew ();
			while (!Decoded (managers) && watch.ElapsedMilliseconds < 5000)
				Thread.Sleep (1);
		}
	}

	static bool Decoded (ChatManager[] managers)
	{
		foreach (ChatManager manager in managers)
			if (manager.chatClient != null)
				foreach (Dictionary<string, ChatChannel> channels in new[] { manager.chatClient.PublicChannels, manager.chatClient.PrivateChannels })
					foreach (ChatChannel channel in channels.Values)
						foreach (object message in channel.Messages)
							if (message is ChatMessage && !((ChatMessage)message).GetIsLoaded ())
								return false;
		return true;
	}

	// The rows that a chat view (the chat panel's by default) shows, top to bottom.
	public List<ChatIcon> Shown (ChatView view = null)
	{
		return (view ?? chatView).children.FindAll (row => row.currentChatMessage != null && row.transform.localScale.y != 0);
	}

	// The rows as the chat view shows them, top to bottom: name and first line, then elapsed time.
	public List<string> Rows (ChatView view = null)
	{
		return Shown (view).ConvertAll (row => {
			ChatIcon.LangeGuiItems items = row.Current;
			string text = items.messageName.text + (items.messageText.text.Length > 0 ? " " + items.messageText.text : "");
			return Regex.Replace (text, @"\[[0-9A-Fa-f#-]*\]", "") + " (" + items.messageTime.text + ")";
		});
	}
}

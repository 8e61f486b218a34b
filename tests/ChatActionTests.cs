/*
 * Exercises the chat actions reached from rows and the panel toolbar: reporting, muting, private
 * messages, game invites and joins, room channel notices, and friend and group requests exchanged
 * with a second chat client held in bob. Every test calls MainMenuWithBob, has bob publish or send
 * something, lets it arrive with Settle or Pump, and then drives the UI through the shared
 * helpers. Row finds the shown row by sender id, Click fires a button's OnClick, and Answer checks
 * the open dialog's text before confirming it. Results are read back from the rows, from
 * GameWebServer, IMServer and PhotonServer, or from the channel messages bob's client received.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon.Chat;
using LitJson;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class ChatActionTests : GameTest
{
	/// <summary>
	/// Publishes on Global through bob's DoSend, wrapped in As, then settles half a second so the
	/// line is among this client's shown rows before Row looks it up.
	/// </summary>
	void Say (string text)
	{
		As ("bob", () => bob.DoSend ("Global", text));
		Settle (0.5f);
	}

	ChatIcon Row (string senderId)
	{
		// List.Find returns null when no shown row came from senderId, and the join test's invite
		// addressed to carl relies on that null.
		return scene.Shown ().Find (r => r.currentChatMessage.SenderId == senderId);
	}

	static void Click (GameObject button)
	{
		// Unity's SendMessage calls OnClick on the components of the button object, so the
		// button's own handler decides what follows.
		button.SendMessage ("OnClick");
	}

	static void Answer (string text, string typed = null)
	{
		// Fails when the current dialog shows other text, so each call both checks which prompt
		// opened and confirms it; typed goes to OK, and the private message step passes the
		// message body this way and then expects it at IMServer.
		Assert.Equal (text, GuiManager.Current.Text);
		GuiManager.Current.OK (typed);
	}

	void Enter (string room, Hashtable properties)
	{
		// The room is opened on PhotonServer before it is joined by name; the final assert stops
		// here if the join did not finish within the 0.1 second settle.
		PhotonServer.OpenRoom (room, 1, 8, properties);
		PhotonNetwork.JoinRoom (room);
		Settle (0.1f);
		Assert.Equal (room, PhotonNetwork.room.name);
	}

	[Fact]
	public void ReportingALinePostsItWithTheChannelsMessagesAsJsonToTheServer ()
	{
		MainMenuScene.PointServersHere (0);
		MainMenuWithBob ();
		Say ("you drive like a cow");
		Row ("bob").SendMessage ("DoReport"); // what its report button sends; rows keep that button hidden
		Answer ("Report this message?");
		Settle (0.1f);
		// Assert.Single both requires that the one confirmation produced exactly one post and
		// returns that post for the field checks.
		GameWebServer.Post report = Assert.Single (GameWebServer.Posts);
		Assert.Equal ("/post_report.jsp", report.Path);
		Assert.Equal (new[] { "me", "REPORT_CHAT_CONTENT", "bob", "you drive like a cow" }, new[] { report.Fields ["reporterId"], report.Fields ["type"], report.Fields ["targetId"], report.Fields ["message"] });
		// The content field is JSON text, and element 0 of the parsed array must carry the
		// reported line under Message.
		Assert.Equal ("you drive like a cow", (string)JsonMapper.ToObject (report.Fields ["content"]) [0] ["Message"]);
	}

	[Fact]
	public void MutingASenderTakesHisLinesOffTheRows ()
	{
		MainMenuWithBob ();
		scene.Send ("hi all");
		Say ("spam");
		// Mute mode opens a hint dialog first, and only after it is answered does bob's row offer
		// its mute button.
		Click (scene.chatRoom.muteBtn);
		Answer ("Tap a player's mute button to hide their messages.");
		Click (Row ("bob").Current.mute);
		Answer ("Mute Bob?");
		Settle (0.1f);
		// The confirmation removes bob's earlier line from the rows, and the repeat check after a
		// further line from bob shows that his new lines are filtered too.
		Assert.Equal (new[] { "Player : hi all (now)" }, scene.Rows ());
		Say ("more spam");
		Assert.Equal (new[] { "Player : hi all (now)" }, scene.Rows ());
	}

	[Fact]
	public void PrivateMessageFromARowReachesTheSenderUnlessHeIsBlocked ()
	{
		MainMenuWithBob ();
		Say ("anyone?");
		Click (Row ("bob").Current.pm);
		Answer ("Message to Bob", "hi bob");
		Assert.Contains (IMServer.Messages ("bob"), m => m.From == "me" && m.Text == "hi bob");
		IMServer.Block ("me", "bob");
		Settle (0.1f);
		// After the block, the same button opens a refusal dialog instead of the message prompt,
		// and Assert.Single confirms bob still holds only the first message.
		Click (Row ("bob").Current.pm);
		Answer ("Bob is blocked.");
		Assert.Single (IMServer.Messages ("bob"));
	}

	[Fact]
	public void InvitingARowsSenderPublishesAGameInvite ()
	{
		MainMenuWithBob ();
		Say ("up for a race?");
		// Invites work only from inside a room: while out of rooms the invite button does nothing,
		// as the toolbar test checks, so r1 is entered first.
		Enter ("r1", null);
		Click (scene.chatRoom.inviteButton);
		Answer ("Tap a player's invite button to invite them to your game.");
		Click (Row ("bob").Current.invite);
		// The invite prompt shows only the name; confirming it puts our own notice in the newest
		// row, index 0, and publishes a ChatMessageV2 on Global.
		Answer ("Bob");
		Settle (0.5f);
		Assert.Equal ("You invited Bob to play with you. (now)", scene.Rows () [0]);
		Pump ();
		// Pump lets bob's client take in the publish; Type 1 is the same value InvitedBy publishes
		// for an invite, and RoomName carries the room we are in.
		ChatMessageV2 invite = (ChatMessageV2)bob.chatClient.PublicChannels ["Global"].Messages.Last ();
		Assert.Equal (new object[] { 1, "me", "bob", "r1" }, new object[] { invite.Type, invite.SenderId, invite.ReceiverId, invite.RoomName });
	}

	[Fact]
	public void ToolbarModesPickTheRowButtonsAndEachHintShowsOnce ()
	{
		MainMenuWithBob ();
		scene.Send ("mine");
		Say ("his");
		// Visibility of the pm, mute and invite buttons on a row, in that order. Trace: pm mode is
		// the default; invite while out of a room opens no hint and changes nothing; mute shows
		// its hint and puts the mute button on bob's row only; pm restores the default; a second
		// mute opens no hint; inside r1 invite shows its own hint once; our own rows never get a
		// button.
		Func<string, bool[]> buttons = id => new[] { Row (id).Current.pm.activeSelf, Row (id).Current.mute.activeSelf, Row (id).Current.invite.activeSelf };
		Assert.Equal (new[] { true, false, false }, buttons ("bob"));
		Click (scene.chatRoom.inviteButton);
		Assert.Empty (GuiManager.Dialogs);
		Assert.Equal (new[] { true, false, false }, buttons ("bob"));
		Click (scene.chatRoom.muteBtn);
		Answer ("Tap a player's mute button to hide their messages.");
		Assert.Equal (new[] { false, true, false }, buttons ("bob"));
		Assert.Equal (new[] { false, false, false }, buttons ("me"));
		Click (scene.chatRoom.pmBtn);
		Assert.Equal (new[] { true, false, false }, buttons ("bob"));
		Click (scene.chatRoom.muteBtn);
		Assert.Empty (GuiManager.Dialogs);
		Enter ("r1", null);
		Click (scene.chatRoom.inviteButton);
		Answer ("Tap a player's invite button to invite them to your game.");
		Assert.Equal (new[] { false, false, true }, buttons ("bob"));
		Assert.Equal (new[] { false, false, false }, buttons ("me"));
		Click (scene.chatRoom.pmBtn);
		Click (scene.chatRoom.inviteButton);
		Assert.Empty (GuiManager.Dialogs);
		Assert.Equal (new[] { false, false, true }, buttons ("bob"));
	}

	static void Open (string room, int players, bool playing, Hashtable master = null)
	{
		// The room's properties say whether its game is playing and which track it runs, "track_"
		// plus the room name. master goes to OpenRoom as well: the started-game test sets
		// gameStarted in it, and the refused-token test reads that flag back from
		// PhotonNetwork.masterClient.
		PhotonServer.OpenRoom (room, players, 4, new Hashtable { { "gameIsPlaying", playing }, { "gameTrack", "track_" + room } }, master);
	}

	// Bob plays in room and invites a player to it, as ChatManager.DoInvite would from his game.
	ChatIcon InvitedBy (string room, string to = "me")
	{
		As ("bob", () => {
			// The Playing status carries the room name, which the join tests vary to switch the
			// join button on and off.
			bob.chatClient.SetOnlineStatus (ChatUserStatus.Playing, room);
			bob.chatClient.PublishMessage ("Global", new ChatMessageV2 { SenderId = "bob", SenderName = "bob", Type = 1, Message = "Invite", Time = NetworkLobby.ServerTime.ToString (), ReceiverId = to, ReceiverName = to, RoomName = room });
		});
		Settle (2.2f);
		// Null when the invite names someone else, because such rows are not shown.
		return Row ("bob");
	}

	void Join (ChatIcon row)
	{
		// Fails before clicking if the row offers no join, so a hidden button shows up here rather
		// than as a wrong dialog text.
		Assert.True (row.Current.join.activeSelf);
		Click (row.Current.join);
		Answer ("Join bob's game?");
		Settle (0.2f);
	}

	[Fact]
	public void JoiningAFriendsStartedGameFromHisInviteLoadsItsTrack ()
	{
		MainMenuWithBob ();
		// gameStarted set in the master's properties makes the join load the room's track; the
		// refused-token test leaves it unset and expects no track to load.
		Open ("r1", 2, true, new Hashtable { { "gameStarted", true } });
		// An invite addressed to carl leaves no row from bob, so invites meant for others stay
		// hidden.
		Assert.Null (InvitedBy ("r1", "carl"));
		ChatIcon row = InvitedBy ("r1");
		Assert.Equal ("bob invited you to play (now)", scene.Rows () [0]);
		Join (row);
		Assert.Equal ("r1", PhotonNetwork.room.name);
		Assert.Equal ("track_r1", Application.loadedLevelName);
		Hashtable mine = PhotonNetwork.player.customProperties;
		Assert.Equal (new object[] { false, false, false, false }, new[] { mine ["SessionVip"], mine ["SessionSandKing"], mine ["SessionBeast"], mine ["SessionClubCar"] });
	}

	[Fact]
	public void JoinButtonShowsOnlyForAnOpenPlayingRoomOfTheSenderWhileWeAreOutOfRooms ()
	{
		MainMenuWithBob ();
		Open ("full", 4, true);
		Open ("waiting", 1, false);
		Open ("open", 1, true);
		Open ("mine", 1, true);
		// Sets bob's Playing status to room, waits, and returns the top row text prefixed with
		// "join " when the join button is visible, so one string covers both the label and the
		// button.
		Func<string, string> status = room => {
			As ("bob", () => bob.chatClient.SetOnlineStatus (ChatUserStatus.Playing, room));
			Settle (2.2f);
			return (Row ("bob").Current.join.activeSelf ? "join " : "") + scene.Rows () [0];
		};
		InvitedBy ("full");
		// Trace: the full room and the room not yet playing both give the wait text without join;
		// the open playing room gives join; bob going plain Online hides join; it returns for the
		// open room; and once we are in a room ourselves the text points to garage chat and join
		// is gone.
		Assert.Equal ("bob invited you..please wait (now)", status ("full"));
		Assert.Equal ("bob invited you..please wait (now)", status ("waiting"));
		Assert.Equal ("join bob invited you to play (now)", status ("open"));
		As ("bob", () => bob.chatClient.SetOnlineStatus (ChatUserStatus.Online));
		Settle (2.2f);
		Assert.False (Row ("bob").Current.join.activeSelf);
		Assert.Equal ("join bob invited you to play (now)", status ("open"));
		PhotonNetwork.JoinRoom ("mine");
		Assert.Equal ("bob invited you ,go to garage chat (now)", status ("open"));
	}

	[Fact]
	public void ARefusedTokenJoinsNothingAndAGameNotStartedByItsMasterLoadsNoTrack ()
	{
		MainMenuWithBob ();
		Open ("r1", 2, true);
		ChatIcon row = InvitedBy ("r1");
		// The queued "expired" reply makes the first Join end at an error dialog with no room; the
		// second Join then enters r1.
		InAppRecieptManager.NextReply = new TokenReply { Error = "expired" };
		Join (row);
		Answer ("Online play is not available: expired");
		Assert.Null (PhotonNetwork.room);
		Join (row);
		Assert.Equal ("r1", PhotonNetwork.room.name);
		Assert.False ((bool)PhotonNetwork.masterClient.customProperties ["gameStarted"]);
		// r1 was opened without a gameStarted flag in the master's properties, so joining it
		// leaves the track unloaded.
		Assert.NotEqual ("track_r1", Application.loadedLevelName);
	}

	static string[] Lines (System.Collections.Generic.IEnumerable<object> messages)
	{
		// Casts each element to ChatMessage; an element of another type throws
		// InvalidCastException.
		return messages.Select (m => ((ChatMessage)m).SenderId + " " + ((ChatMessage)m).Message).ToArray ();
	}

	[Fact]
	public void AFreeRoomsChannelHearsWhenWeJoinAndLeaveTheRoom ()
	{
		MainMenuWithBob ();
		// Bob listens on free1 so the notices we publish there can be read back from his client at
		// the end.
		As ("bob", () => bob.JoinChannel ("free1"));
		// A Race room joins no chat channel of its name and sends nothing, so lastMessage is still
		// null after leaving it.
		Enter ("race1", new Hashtable { { "RoomType", "Race" } });
		PhotonNetwork.LeaveRoom ();
		Settle (1.1f);
		Assert.DoesNotContain ("race1", scene.chatManager.JoinedChannels);
		Assert.Null (scene.chatManager.lastMessage);
		// A Free room's chat channel has the room's name and is joined as soon as the room is
		// entered.
		Enter ("free1", new Hashtable { { "RoomType", "Free" } });
		Assert.Contains ("free1", scene.chatManager.JoinedChannels);
		Settle (1.1f);
		Assert.Contains ("Player : has joined the room! (now)", scene.Rows ());
		PhotonNetwork.LeaveRoom ();
		Settle (0.2f);
		Assert.DoesNotContain ("free1", scene.chatManager.JoinedChannels);
		Pump ();
		// Distinct drops repeated notices, so the check covers which notices bob got and in what
		// order, not how many copies arrived.
		Assert.Equal (new[] { "me [00FF00]has joined the room!", "me [FF0000]has left the room!" }, Lines (bob.chatClient.PublicChannels ["free1"].Messages).Distinct ());
	}

	[Fact]
	public void JoinAndLeaveNoticesLeaveTheGlobalListBackInTheMainMenuOnly ()
	{
		MainMenuWithBob ();
		// The join and leave notices are plain Global lines sent by bob, colour codes included.
		Say ("[00FF00]has joined the room!");
		Say ("gg");
		Say ("[FF0000]has left the room!");
		Host.LoadLevel ("track1");
		// While a track is loaded all three lines stay in chatMsgs; loading MainMenu again strips
		// the two notices and keeps "bob gg".
		Assert.Equal (3, Lines (scene.chatManager.chatMsgs ["Global"]).Length);
		Host.LoadLevel ("MainMenu");
		Assert.Equal (new[] { "bob gg" }, Lines (scene.chatManager.chatMsgs ["Global"]));
	}

	T Reply<T> () where T : MessageClass
	{
		// Our answers to bob arrive on his private channel "bob:me"; Pump first so the newest one
		// is there.
		Pump ();
		return (T)bob.chatClient.PrivateChannels ["bob:me"].Messages.Last ();
	}

	[Fact]
	public void AFriendRequestOverChatAcceptedAddsTheFriendAndRejectedRemovesHimEachWithAReply ()
	{
		MainMenuWithBob ();
		// Confirming the request adds bob and sends an accepting AddFriendMessage; the second
		// request is cancelled instead, which removes him and sends a rejecting reply.
		As ("bob", () => bob.SendAddFriendRequest ("me"));
		Settle (0.1f);
		Answer ("Bob wants to add you as friend");
		Assert.Equal (new[] { "bob" }, FriendsManager.Instance.Friends);
		AddFriendMessage reply = Reply<AddFriendMessage> ();
		Assert.True (reply.Accept);
		Assert.Equal ("Player accepted your friend request", reply.Message);
		As ("bob", () => bob.SendAddFriendRequest ("me"));
		Settle (0.1f);
		GuiManager.Current.Cancel ();
		Assert.DoesNotContain ("bob", FriendsManager.Instance.Friends);
		Assert.True (Reply<AddFriendMessage> ().Reject);
	}

	[Fact]
	public void RepliesToOurFriendRequestAddOrRemoveTheFriendWithoutADialog ()
	{
		MainMenuWithBob ();
		// Accept adds bob and reject removes him, neither opening a dialog. The foreach variable
		// is captured per pass in C# 5 and later, so each lambda sends its own value.
		foreach (bool accept in new[] { true, false }) {
			As ("bob", () => bob.chatClient.SendPrivateMessage ("me", new AddFriendMessage { Sender = "bob", Accept = accept, Reject = !accept }));
			Settle (0.1f);
			Assert.Equal (accept, FriendsManager.Instance.Friends.Contains ("bob"));
		}
		Assert.Empty (GuiManager.Dialogs);
	}

	static Group Drifters (string member)
	{
		// Group g1, named Drifters, with member as its only member.
		Group group = new Group { GroupId = "g1", GroupName = "Drifters" };
		group.Members.Add (member);
		return group;
	}

	[Fact]
	public void AGroupInviteAcceptedJoinsTheGroupChannelAndRejectedLeavesIt ()
	{
		MainMenuWithBob ();
		GroupsManager.Instance.MyGroups ["g1"] = Drifters ("bob");
		// g2 is not in MyGroups, so this invite opens no dialog.
		As ("bob", () => bob.SendInviteGroupRequest ("me", "g2"));
		Settle (0.1f);
		Assert.Empty (GuiManager.Dialogs);
		As ("bob", () => bob.SendInviteGroupRequest ("me", "g1"));
		GroupsManager.Instance.MyGroups.Clear (); // those were bob's: the groups are one per process
		Settle (0.1f);
		// Accepting adds bob's g1 to our groups, joins its chat channel and replies with an
		// accepting InviteMessage; the later cancel leaves MyGroups["g1"] null, leaves the channel
		// and replies with a rejection.
		Answer ("Bob wants to add you in group : Drifters");
		Settle (0.1f);
		Assert.Equal (new[] { "bob" }, GroupsManager.Instance.MyGroups ["g1"].Members);
		Assert.Contains ("g1", scene.chatManager.JoinedChannels);
		Assert.True (Reply<InviteMessage> ().Accept);
		As ("bob", () => bob.SendInviteGroupRequest ("me", "g1"));
		Settle (0.1f);
		GuiManager.Current.Cancel ();
		Settle (0.1f);
		Assert.Null (GroupsManager.Instance.MyGroups ["g1"]);
		Assert.DoesNotContain ("g1", scene.chatManager.JoinedChannels);
		Assert.True (Reply<InviteMessage> ().Reject);
	}

	[Fact]
	public void TheGroupPickerInvitesAndTheAcceptAddsTheMember ()
	{
		MainMenuWithBob ();
		// A SelectRoom prefab carrying SelectGroup is stored with Host before CreateSelectGroupGUI
		// runs; the picker is then found with FindObjectOfType.
		GameObject prefab = MainMenuScene.Go ("SelectRoom");
		prefab.AddComponent<SelectGroup> ();
		Host.StoreAsset ("SelectRoom", prefab);
		GroupsManager.Instance.MyGroups ["g1"] = Drifters ("me");
		scene.chatManager.CreateSelectGroupGUI ("bob");
		SelectGroup picker = GameObject.FindObjectOfType<SelectGroup> ();
		Assert.Equal ("Drifters", picker.groups.Single ().GroupName);
		picker.Choose ("g1");
		Pump ();
		// Choosing a group closes the picker and raises the invite dialog on bob's side, its
		// Target being bob's object rather than ours.
		Assert.Null (GameObject.FindObjectOfType<SelectGroup> ());
		Assert.Equal (bob.gameObject, Assert.Single (GuiManager.Dialogs).Target);
		Assert.Equal ("Player wants to add you in group : Drifters", GuiManager.Current.Text);
		As ("bob", () => { bob.gameObject.SetActive (true); GuiManager.Current.OK (); bob.gameObject.SetActive (false); }); // bob accepts
		Settle (0.1f);
		// Bob's acceptance appends him after me in g1's member list.
		Assert.Equal (new[] { "me", "bob" }, GroupsManager.Instance.MyGroups ["g1"].Members);
	}
}

/*
 * Checks the main menu's chat manager and panel: connecting and picking channels, sending and
 * filtering lines, row layout, channel and club switching, drag scrolling, member status and the
 * options popup. Most tests build a MainMenuScene and inject lines with Receive, which publishes
 * from our own client on Global under another sender id and time. They then settle the scene's
 * chat manager and compare s.Rows(), which lists rows newest first as "NAME : text (age)". Lines
 * reads the raw texts of a channel, and Click, Reopen, Club and Options drive the panel the way
 * its buttons and the game do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Xunit;

public class ChatTests : GameTest
{
	static List<string> Lines (ChatManager m, string channel = "Global")
	{
		List<object> msgs;
		// Message texts of a channel in stored order; a channel with no received lines gives an
		// empty list rather than a KeyNotFoundException.
		return m.chatMsgs.TryGetValue (channel, out msgs) ? msgs.Select (x => ((ChatMessage)x).Message).ToList () : new List<string> ();
	}

	// A line from senderId that arrives on Global, stamped secondsAgo; a ChatMessageV2 when receiverId is given.
	static void Receive (MainMenuScene s, string senderId, string text, long secondsAgo = 0, string receiverId = null)
	{
		// An empty receiverId still yields a ChatMessageV2, and such lines show as public; only
		// null yields a plain ChatMessage.
		ChatMessage m = receiverId == null ? new ChatMessage () : new ChatMessageV2 { ReceiverId = receiverId };
		m.SenderId = senderId;
		// Rows show the upper-cased name, BOB, while SenderId stays bob.
		m.SenderName = senderId.ToUpper ();
		m.Message = text;
		// Time is server milliseconds as text: with secondsAgo 7200 it is (ServerTimeSeconds -
		// 7200) * 1000, shown as "(2 h)"; 5400 shows "(1 h)" and 30 still "(now)".
		m.Time = ((NetworkLobby.ServerTimeSeconds - secondsAgo) * 1000).ToString ();
		// Asserting PublishMessage's result makes a refused publish fail here rather than as a
		// missing row.
		Assert.True (s.chatManager.chatClient.PublishMessage ("Global", m));
		MainMenuScene.Settle (0.1f, s.chatManager);
	}

	static ChatIcon Shown (MainMenuScene s, string text)
	{
		// Single throws unless exactly one shown row has that text, so each test keeps its texts
		// distinct.
		return s.Shown ().Single (r => r.currentChatMessage.Message == text);
	}

	static void Click (MainMenuScene s, string button)
	{
		// Finds the named child of the chat panel, fires its OnClick, then settles half a second
		// for the switch to take effect.
		utiles.findChildByName (s.chatRoom.gameObject, button, false).SendMessage ("OnClick");
		MainMenuScene.Settle (0.5f, s.chatManager);
	}

	// Sets the room type and opens the chat panel again, as the game does when it shows the panel.
	static void Reopen (MainMenuScene s, ChatRoom.RoomType type)
	{
		s.chatRoom.roomType = type;
		// Turning the panel off and on runs Unity's disable and enable handling again with the new
		// roomType.
		s.chatRoom.gameObject.SetActive (false);
		s.chatRoom.gameObject.SetActive (true);
		MainMenuScene.Settle (0.5f, s.chatManager);
	}

	static DriftClubManager Club (bool active, params string[] members)
	{
		// The club is the joined one of a new DriftClubManager; its name, Racers, becomes the club
		// chat channel, and each member gets only a user id.
		DriftClubManager m = MainMenuScene.Go ("DriftClub").AddComponent<DriftClubManager> ();
		m.joinedClub = new Club ();
		m.joinedClub.club_info.name = "Racers";
		m.joinedClub.club_info.active = active;
		foreach (string id in members)
			m.joinedClub.members.Add (new ClubMember { user_id = id });
		return m;
	}

	// The options button of a row, shown on other players' lines.
	static ChatOptions Options (ChatIcon row)
	{
		// Rows for our own lines hide this button, as the options test checks, so asking for it on
		// such a row fails here.
		Assert.True (row.Current.messageOptions.activeSelf);
		return row.Current.messageOptions.GetComponent<ChatOptions> ();
	}

	[Fact]
	public void ALineSentOnOneClientArrivesRebuiltInAnotherClientsChat ()
	{
		MainMenuScene s = MainMenuWithBob ();
		Assert.Contains ("Global", bob.JoinedChannels);
		// Bob's object is on (his coroutines run) while the tests drive his Update.
		bob.gameObject.SetActive (true);
		s.chatManager.DoSend ("Global", "hello bob");
		Pump ();
		ChatMessage got = (ChatMessage)Assert.Single (bob.chatMsgs["Global"]);
		// NotSame shows bob holds an object built from the received data, not ours; GetIsLoaded
		// and GetData confirm that rebuild filled it.
		Assert.NotSame (s.chatManager.chatMsgs["Global"][0], got);
		Assert.True (got.GetIsLoaded ());
		Assert.NotNull (got.GetData ());
		Assert.Equal (new[] { "me", "Player", "hello bob" }, new[] { got.SenderId, got.SenderName, got.Message });
		// Time must parse as a positive number no later than the current server time.
		Assert.InRange (long.Parse (got.Time), 1, NetworkLobby.ServerTime);
	}

	[Fact]
	public void ChatConnectsAndJoinsGlobalAndTheCountryChannel ()
	{
		MainMenuScene s = MainMenu ("SE");
		Assert.Equal ("SE", ChatManager.MyCountry);
		// SE adds a country channel after Global, and the flag texture path is built from the same
		// code.
		Assert.Equal (new[] { "Global", "SE" }, s.chatManager.JoinedChannels);
		Assert.Equal ("me", s.chatManager.chatClient.UserId);
		Assert.True (s.chatRoom.connectedLabel.gameObject.activeSelf);
		Assert.False (s.chatRoom.notConnectedLabel.gameObject.activeSelf);
		Assert.Equal ("flags/flag_SE", utiles.findChildByName<UITextureDynamic> (s.chatRoom.gameObject, "Flag", false).File);
	}

	[Fact]
	public void ALostChatConnectionDisablesThePanelUntilItReconnects ()
	{
		MainMenuScene s = MainMenu ();
		MainMenuScene.Settle (0.5f, s.chatManager);
		// After Disconnect the panel shows the not-connected label and the send button's collider
		// is off; within 6.5 seconds of settling the client reconnects, rejoins Global and both
		// are restored.
		s.chatManager.chatClient.Disconnect ();
		MainMenuScene.Settle (0.1f, s.chatManager);
		Assert.True (s.chatRoom.notConnectedLabel.gameObject.activeSelf);
		Assert.False (s.chatRoom.sendButton.collider.enabled);
		MainMenuScene.Settle (6.5f, s.chatManager);
		Assert.True (s.chatManager.chatClient.CanChat);
		Assert.Contains ("Global", s.chatManager.JoinedChannels);
		Assert.True (s.chatRoom.connectedLabel.gameObject.activeSelf);
		Assert.True (s.chatRoom.sendButton.collider.enabled);
	}

	[Fact]
	public void WithoutACountryOrWithTheDefaultFlagOnlyGlobalIsJoined ()
	{
		MainMenuScene s = MainMenu ();
		// With the default flag as country only Global is joined; an empty Country pref, read
		// again by Init, gives an empty MyCountry and still only Global.
		Assert.Equal (ConfigFile.defaultFlag, ChatManager.MyCountry);
		Assert.Equal (new[] { "Global" }, s.chatManager.JoinedChannels);
		PlayerPrefs.SetString ("Country", "");
		s.chatManager.Init ();
		MainMenuScene.Settle (0.3f, s.chatManager);
		Assert.Equal ("", ChatManager.MyCountry);
		Assert.Equal (new[] { "Global" }, s.chatManager.JoinedChannels);
	}

	[Fact]
	public void ALineTypedInThePanelIsSentTrimmedOnOneLine ()
	{
		MainMenuScene s = MainMenu ();
		// Trace: "  hello\nworld \n" becomes "hello world", the inner newline turning into a space
		// and the outer whitespace trimmed; the input box is cleared after sending.
		s.Send ("  hello\nworld \n");
		Assert.Equal (new[] { "hello world" }, Lines (s.chatManager));
		Assert.Equal ("", s.chatRoom.userInput.text);
		Assert.Equal (new[] { "Player : hello world (now)" }, s.Rows ());
	}

	[Fact]
	public void BlankLinesStayLongOnesAreCutAndRepeatsWaitForTheInterval ()
	{
		MainMenuScene s = MainMenu ();
		// Trace with maxChars 5: " \n " is blank, so nothing is sent and the input keeps it;
		// "abcdefgh" goes out cut to "abcde"; an immediate second "abcde" is logged as SPAM and
		// dropped. Moving lastMessage.Time back past ChatInterval lets the same text through.
		s.chatRoom.userInput.maxChars = 5;
		s.Send (" \n ");
		Assert.Equal (" \n ", s.chatRoom.userInput.text);
		s.Send ("abcdefgh");
		s.Send ("abcde");
		Assert.True (Logged ("Error", "SPAM"));
		Assert.Equal (new[] { "abcde" }, Lines (s.chatManager));
		s.chatManager.lastMessage.Time = DateTime.Now.AddSeconds (-NetworkChecker.ChatInterval - 1);
		s.Send ("abcde");
		// DoSendInGame trims the ends but keeps the inner newline and is not cut to maxChars,
		// giving "a\nlong line".
		s.chatRoom.userInput.text = " a\nlong line ";
		s.chatRoom.SendMessage ("DoSendInGame");
		MainMenuScene.Settle (0.2f, s.chatManager);
		Assert.Equal (new[] { "abcde", "abcde", "a\nlong line" }, Lines (s.chatManager));
	}

	[Fact]
	public void AReceivedLineIsShownInARowMarkedAsIncoming ()
	{
		MainMenuScene s = MainMenu ();
		Receive (s, "bob", "hi there");
		s.Send ("mine");
		// Rows list newest first, and our own name shows as Player.
		Assert.Equal (new[] { "Player : mine (now)", "BOB : hi there (now)" }, s.Rows ());
		ChatIcon.LangeGuiItems bobs = Shown (s, "hi there").Current, mine = Shown (s, "mine").Current;
		// The incoming and outgoing markers exclude each other on every row.
		Assert.True (bobs.messageIn.activeSelf && !bobs.messageOut.activeSelf);
		Assert.True (mine.messageOut.activeSelf && !mine.messageIn.activeSelf);
	}

	[Fact]
	public void MutedSendersAndOthersPrivateLinesAreNotShown ()
	{
		MainMenuScene s = MainMenu ();
		// Trace: both of muted bob's lines are hidden, plain and ChatMessageV2; carl's line to dan
		// is hidden; the lines to me, from me to dan, and with an empty receiver are shown.
		s.chatManager.MutedFriends.Add ("bob");
		Receive (s, "bob", "muted");
		Receive (s, "bob", "muted v2", 0, "");
		Receive (s, "carl", "to dan", 0, "dan");
		Receive (s, "carl", "to me", 0, "me");
		Receive (s, "me", "from me", 0, "dan");
		Receive (s, "carl", "public", 0, "");
		Assert.Equal (new[] { "CARL : public (now)", "ME : from me (now)", "CARL : to me (now)" }, s.Rows ());
	}

	[Fact]
	public void RowsShowArabicRightToLeftTheAgeAndTakeASlotPerExtraLine ()
	{
		MainMenuScene s = MainMenu ();
		// Ages of two hours, an hour and a half, and thirty seconds; rows come newest first.
		Receive (s, "bob", "one\ntwo\nthree", 7200);
		Receive (s, "bob", "مرحبا", 5400);
		Receive (s, "bob", "new", 30);
		List<string> rows = s.Rows ();
		Assert.Equal ("BOB : new (now)", rows[0]);
		// The Arabic row puts the name after the message, so only the suffix is compared.
		Assert.EndsWith (" : BOB (1 h)", rows[1]);
		// The three-line message renders as "one two\nthree".
		Assert.Equal ("BOB : one two\nthree (2 h)", rows[2]);
		ChatIcon arabic = Shown (s, "مرحبا");
		// The Arabic row switches Current to the RightToLeft item set, hides the left-to-right
		// name and turns on mFixArabic.
		Assert.Same (arabic.RightToLeft, arabic.Current);
		Assert.False (arabic.LeftToRight.messageName.gameObject.activeSelf);
		Assert.True (arabic.RightToLeft.messageText.mFixArabic);
		List<ChatMessage> slots = s.chatView.supportMessages;
		// supportMessages holds a slot per message plus a null slot for each extra line: the new
		// line, the Arabic line, then two nulls ahead of the three-line message, whose linesCount
		// is 2; realCount counts only the three messages.
		Assert.Equal (new[] { false, false, true, true, false }, slots.Select (m => m == null));
		Assert.Equal (2, slots[4].linesCount);
		Assert.Equal (3, s.chatView.realCount);
	}

	[Fact]
	public void TheChannelButtonsSwitchTheRows ()
	{
		MainMenuScene s = MainMenu ("SE");
		s.Send ("hello");
		s.chatManager.DoSend ("SE", "hej");
		MainMenuScene.Settle (0.1f, s.chatManager);
		Assert.Equal (new[] { "Player : hello (now)" }, s.Rows ());
		// Local_button selects the country channel SE under the "Country Chat Room" label and
		// shows only its lines.
		Click (s, "Local_button");
		Assert.Equal ("SE", s.chatRoom.selectedChannelName);
		Assert.Equal ("Country Chat Room", s.chatRoom.currentChatLabel.TextKey);
		Assert.Equal (new[] { "Player : hej (now)" }, s.Rows ());
		s.chatManager.DoSend ("SE", "[00FF00]has joined the room!");
		MainMenuScene.Settle (0.1f, s.chatManager);
		// The join notice shows without its colour code, as a normal row of the country channel.
		Assert.Equal (new[] { "Player : has joined the room! (now)", "Player : hej (now)" }, s.Rows ());
		// Game_button joins InGameTemporaryRoom, which has no lines yet.
		Click (s, "Game_button");
		Assert.Equal ("InGameTemporaryRoom", s.chatRoom.selectedChannelName);
		Assert.Contains ("InGameTemporaryRoom", s.chatManager.JoinedChannels);
		Assert.Empty (s.Rows ());
		Click (s, "Global_button");
		Assert.Equal (new[] { "Player : hello (now)" }, s.Rows ());
	}

	[Fact]
	public void ClubChatNeedsAnActiveJoinedClub ()
	{
		MainMenuScene s = MainMenu ();
		// Trace: with no club manager a "You are not in a club." dialog opens; with an inactive
		// club a second dialog opens and Global stays selected; once the club is active no further
		// dialog opens and Racers is selected and joined.
		Reopen (s, ChatRoom.RoomType.Club);
		Assert.Equal ("You are not in a club.", GuiManager.Current.Text);
		DriftClubManager club = Club (false);
		Reopen (s, ChatRoom.RoomType.Club);
		Assert.Equal (2, GuiManager.Dialogs.Count);
		Assert.Equal ("Global", s.chatRoom.selectedChannelName);
		club.joinedClub.club_info.active = true;
		Reopen (s, ChatRoom.RoomType.Club);
		Assert.Equal (2, GuiManager.Dialogs.Count);
		Assert.Equal ("Racers", s.chatRoom.selectedChannelName);
		Assert.Contains ("Racers", s.chatManager.JoinedChannels);
	}

	[Fact]
	public void DraggingTheChatAreaScrollsByWholeCellsWithinBothEnds ()
	{
		MainMenuScene s = MainMenu ();
		UIDragChatView drag = s.chatView.chatDrag;
		Receive (s, "bob", "m0");
		// With a single message the drag cannot scroll, so index and offset stay 0.
		drag.SendMessage ("OnDrag", new Vector2 (0, 0.25f));
		Assert.Equal (0, s.chatView.index);
		Assert.Equal (0, s.chatView.transform.localPosition.y);
		for (int i = 1; i < 8; i++)
			Receive (s, "bob", "m" + i);
		List<ChatIcon> rows = new List<ChatIcon> (s.chatView.children);
		// With eight lines the oldest, m0, is out of the rows.
		Assert.DoesNotContain ("BOB : m0 (now)", s.Rows ());
		// Trace: a 0.25 drag moves index to 2 with 0.05 left as offset and rotates the row objects
		// so rows[2] comes first; a drag of 10 stops at index 3 with no offset and m0 back in
		// view; a drag of -10 stops at 0 and restores the original order.
		drag.SendMessage ("OnDrag", new Vector2 (0, 0.25f));
		Assert.Equal (2, s.chatView.index);
		Assert.Equal (0.05f, s.chatView.transform.localPosition.y, 3);
		Assert.Same (rows[2], s.chatView.children[0]);
		drag.SendMessage ("OnDrag", new Vector2 (0, 10));
		Assert.Equal (3, s.chatView.index);
		Assert.Equal (0, s.chatView.transform.localPosition.y);
		Assert.Contains ("BOB : m0 (now)", s.Rows ());
		drag.SendMessage ("OnDrag", new Vector2 (0, -10));
		Assert.Equal (0, s.chatView.index);
		Assert.Equal (0, s.chatView.transform.localPosition.y);
		Assert.Equal (rows, s.chatView.children);
	}

	[Fact]
	public void ClubMembersAreWatchedWithTheirStatusMessageAndUnknownOrDepartedUsersAreOffline ()
	{
		MainMenuScene s = MainMenuWithBob ();
		DriftClubManager club = Club (true, "bob");
		Reopen (s, ChatRoom.RoomType.Club);
		// Reopening as club chat starts watching bob, and his status is mirrored onto the club
		// member record.
		Assert.Equal (ChatUserStatus.Online, s.chatManager.GetUserStatus ("bob"));
		Assert.Equal (ChatUserStatus.Online, club.joinedClub.members[0].status);
		// The Playing status message "Room1" shows in GetMemberStatus and in playingOnline; after
		// bob quits he is Offline in both places, yet his member status entry remains.
		bob.chatClient.SetOnlineStatus (ChatUserStatus.Playing, "Room1");
		Settle (0.1f);
		Assert.Equal (ChatUserStatus.Playing, s.chatManager.GetUserStatus ("bob"));
		Assert.Equal ("Room1", s.chatManager.GetMemberStatus ("bob").message);
		Assert.Equal (ChatUserStatus.Playing, s.chatManager.playingOnline["bob"].status);
		bob.OnApplicationQuit ();
		Settle (0.1f);
		Assert.Equal (ChatUserStatus.Offline, s.chatManager.GetUserStatus ("bob"));
		Assert.Equal (ChatUserStatus.Offline, club.joinedClub.members[0].status);
		Assert.NotNull (s.chatManager.GetMemberStatus ("bob"));
		// An id that was never watched yields status 0 and no member status.
		Assert.Equal (0, s.chatManager.GetUserStatus ("nobody"));
		Assert.Null (s.chatManager.GetMemberStatus ("nobody"));
	}

	[Fact]
	public void TheOptionsButtonTogglesItsPopupAndClosesTheOthersAsARowClickOrRedrawDoesAndOwnLinesHaveNoOptions ()
	{
		MainMenuScene s = MainMenu ();
		Receive (s, "bob", "a");
		Receive (s, "carl", "b");
		ChatOptions a = Options (Shown (s, "a")), b = Options (Shown (s, "b"));
		// Trace: opening a shows its popup; opening b closes a; b again closes b; a click on b's
		// row closes b's popup; a new row's redraw closes a's popup and clears isShowing; our own
		// line has no options button.
		a.SendMessage ("OnClick");
		Assert.True (a.Popup.activeSelf);
		b.SendMessage ("OnClick");
		Assert.False (a.Popup.activeSelf);
		Assert.True (b.Popup.activeSelf);
		b.SendMessage ("OnClick");
		Assert.False (b.Popup.activeSelf);
		b.SendMessage ("OnClick");
		Shown (s, "b").SendMessage ("OnClick");
		Assert.False (b.Popup.activeSelf);
		a.SendMessage ("OnClick");
		Receive (s, "me", "mine");
		Assert.False (a.Popup.activeSelf || a.isShowing);
		Assert.False (Shown (s, "mine").Current.messageOptions.activeSelf);
		Assert.True (Shown (s, "b").Current.messageOptions.activeSelf);
	}
}

/*
 * Exercises the signed-in main menu's inbox: tab choice, the friend, blocked and news lists,
 * private chat, friend actions, and joining a friend's Photon room. Each test seeds IMServer, and
 * for play tests PhotonServer, before Menu builds the scene. It then clicks by SendMessage and
 * runs Host briefly so server replies apply before asserting. Row helpers read only active "Row"
 * children and join label texts with "|".
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class InboxTests : GameTest
{
	MainMenuScene s;

	public InboxTests ()
	{
		// Runs after the GameTest constructor's resets, so "bob" exists in every test.
		IMServer.AddUser ("bob", "Bob", true);
	}

	// The signed-in main menu loaded as level, the inbox manager signed in; by default Bob has sent "hi".
	void Menu (string level = "garage", bool hi = true)
	{
		// The level is loaded before the scene is built. The banner tests vary it between
		// "garage", "mainmenu" and "race".
		Host.LoadLevel (level);
		if (hi)
			IMServer.SendMessage ("bob", "me", "hi");
		// The 0.1 s run lets the inbox manager finish signing in. Calling Show before that only
		// asks the player to sign in.
		s = MainMenu ();
		Host.Run (0.1f);
	}

	static void Click (Component c, string message = "OnClick")
	{
		// The short run after the message lets any server reply land before the caller asserts.
		c.SendMessage (message);
		Host.Run (0.1f);
	}

	void Chat (string id = "bob")
	{
		// Opens the inbox, then the private chat with the given friend, running 0.1 s after each
		// step.
		s.inbox.Show ();
		Host.Run (0.1f);
		s.inbox.OpenChat (s.inboxManager.GetFriendById (id), s.inbox.inbox.gameObject);
		Host.Run (0.1f);
	}

	// The private chat's rows, top to bottom.
	string Rows ()
	{
		return string.Join ("|", s.Rows (s.inboxChat.chatView));
	}

	static List<Transform> Items (Component page)
	{
		List<Transform> rows = new List<Transform> ();
		// Inactive rows and children not named "Row…" are skipped.
		foreach (Transform row in page.transform)
			if (row.gameObject.activeSelf && row.name.StartsWith ("Row"))
				rows.Add (row);
		return rows;
	}

	static string Listed (Component page, string label = "name")
	{
		// Reads the named label child of each row: "name" by default, "title" for news rows.
		return string.Join ("|", Items (page).ConvertAll (r => r.Find (label).GetComponent<UILabel> ().text));
	}

	// Shows the inbox (again) and names the tab whose page is open.
	string Shown ()
	{
		// Pending replies land first, then Show plus one frame chooses the tab. Every tab with an
		// active page is returned, so two open pages would read "A|B".
		Host.Run (0.1f);
		s.inbox.Show ();
		Host.Frame ();
		List<string> open = new List<string> ();
		foreach (Tab tab in s.inbox.tabs.GetComponentsInChildren<Tab> ())
			if (tab.page.activeSelf)
				open.Add (tab.name);
		return string.Join ("|", open);
	}

	void Play (float seconds = 1)
	{
		// Refusal checks use 0.1 s after the click, and the watcher join uses 2 s.
		Host.Run (0.1f);
		s.inboxChat.playWithMeButton.SendMessage ("OnClick");
		Host.Run (seconds);
	}

	static void Room (string name, int players, int max, Hashtable props, Hashtable master = null)
	{
		// Sets the room as bob's current room, which is the room the play-with-me click tries to
		// join.
		PhotonServer.OpenRoom (name, players, max, props, master);
		IMServer.SetRoom ("bob", name);
	}

	[Fact]
	public void ShowOpensTheUnreadMessagesWithTheGarageBannerAndBackClosesIt ()
	{
		Menu ("mainmenu");
		// Unread mail opens InboxTab. The banner background shows at once, but the banner itself
		// only after about a second. OnBack hides it and the GUI camera and shows the chat room
		// again.
		Assert.Equal ("InboxTab", Shown ());
		Assert.True (InboxUIHandler.isVisible && s.inbox.adBannerBg.activeSelf && s.inbox.bgGarage.activeSelf);
		Assert.False (s.chatRoom.gameObject.activeSelf || AdManager.BannerShown);
		Host.Run (1);
		Assert.True (AdManager.BannerShown);
		s.inbox.OnBack ();
		Assert.False (InboxUIHandler.isVisible || s.inbox.guiCamera.activeSelf || AdManager.BannerShown);
		Assert.True (s.chatRoom.gameObject.activeSelf);
	}

	[Fact]
	public void ShowBeforeTheInboxSignedInAsksToSignInAndStaysClosed ()
	{
		// No sign-in has happened here, so Show sets signInAsked and leaves the inbox closed.
		MainMenuScene.Build ().inbox.Show ();
		Assert.True (NetworkChecker.Instance.signInAsked);
		Assert.False (InboxUIHandler.isVisible);
	}

	[Fact]
	public void TabIsTheLastOneElseUnreadMessagesElseRequestsElseNewsElseGlobalChat ()
	{
		// Without "hi", an empty inbox opens GlobalTab. Each item added then outranks the last:
		// news, a friend request, an unread message. After SettingsTab is clicked and the inbox
		// closed, that last tab wins even over unread mail.
		Menu ("garage", false);
		Assert.Equal ("GlobalTab", Shown ());
		IMServer.PostNews ("Cup", "Sunday");
		Assert.Equal ("NewsTab", Shown ());
		IMServer.AddFriend ("bob", "me");
		Assert.Equal ("FriendsTab", Shown ());
		IMServer.SendMessage ("bob", "me", "hi");
		Assert.Equal ("InboxTab", Shown ());
		s.inbox.tabs.Find ("SettingsTab").SendMessage ("OnClick");
		s.inbox.OnClose ();
		Assert.Equal ("SettingsTab", Shown ());
	}

	[Fact]
	public void OutsideTheGarageNoBannerIsShownNorDestroyed ()
	{
		// In "race" no banner appears even after 1.1 s, and closing the inbox leaves a banner
		// shown elsewhere in place.
		Menu ("race");
		s.inbox.Show ();
		Host.Run (1.1f);
		Assert.False (AdManager.BannerShown || s.inbox.adBannerBg.activeSelf || s.inbox.bgGarage.activeSelf);
		AdManager.ShowPMBannerAd (GoogleMobileAds.Api.AdPosition.Top);
		s.inbox.OnClose ();
		Assert.True (AdManager.BannerShown);
	}

	[Fact]
	public void InboxListsFriendsWithMessagesNotBlockedAndDropsThemWhenThatChanges ()
	{
		// carol is a friend without messages, so she is only listed once she writes. dave is
		// blocked, so his message never lists him. Blocking bob later drops him from the rows and
		// from friends.
		IMServer.AddUser ("carol", "Carol");
		IMServer.AddFriend ("carol", "me");
		IMServer.SendMessage ("dave", "me", "hey");
		IMServer.Block ("me", "dave");
		Menu ();
		s.inbox.Show ();
		Host.Run (0.1f);
		Assert.Equal ("Bob", Listed (s.inbox.inbox));
		IMServer.SendMessage ("carol", "me", "yo");
		Host.Run (0.1f);
		Assert.Equal ("Bob|Carol", Listed (s.inbox.inbox));
		IMServer.Block ("me", "bob");
		Host.Run (0.1f);
		Assert.Equal ("Carol", Listed (s.inbox.inbox));
		Assert.Equal ("carol", Assert.Single (s.inbox.inbox.friends).friendID);
	}

	[Fact]
	public void PrivateChatShowsTheHistorySendsReceivesAndClosesBackToTheList ()
	{
		// Opening the chat clears the notification icon. Rows put the newest at the top. The sent
		// " hey\nthere " is trimmed with its line break turned into a space, and carol's "psst"
		// stays out of bob's chat.
		IMServer.SendMessage ("me", "bob", "yo");
		Menu ();
		s.inbox.Show ();
		Host.Run (0.1f);
		Assert.True (s.inboxManager.notificationIcon.activeSelf);
		Click (Items (s.inbox.inbox)[0]);
		Assert.Equal ("Bob : hi (now)|Player : yo (now)", Rows ());
		Assert.False (s.inboxManager.notificationIcon.activeSelf);
		s.inboxChat.userInput.text = " hey\nthere ";
		Click (s.inboxChat.sendButton);
		IMServer.SendMessage ("bob", "me", "sure");
		IMServer.SendMessage ("carol", "me", "psst");
		Host.Run (0.1f);
		Assert.Equal ("Bob : sure (now)|Player : hey there (now)|Bob : hi (now)|Player : yo (now)", Rows ());
		Assert.Equal ("hey there", IMServer.Messages ("bob")[2].Text);
		Click (s.inboxChat, "OnClose");
		Assert.False (s.inboxChat.gameObject.activeSelf);
		Assert.True (s.inbox.inbox.gameObject.activeSelf);
	}

	[Fact]
	public void SendSkipsBlankTextAndCutsTheTrimmedTextToMaxChars ()
	{
		Menu ();
		Chat ();
		// Blank text sends nothing, so "me" still has only bob's "hi". Two spaces, 138 x's, "\nyz
		// ", trimmed and joined, give 138 x's plus " yz" (141 chars), cut to 140, leaving " y".
		// The input is then cleared.
		s.inboxChat.userInput.text = " \n ";
		Click (s.inboxChat.sendButton);
		Assert.Single (IMServer.Messages ("me"));
		s.inboxChat.userInput.text = "  " + new string ('x', 138) + "\nyz ";
		Click (s.inboxChat.sendButton);
		Assert.Equal (new string ('x', 138) + " y", IMServer.Messages ("me")[1].Text);
		Assert.Equal ("", s.inboxChat.userInput.text);
	}

	[Fact]
	public void ChatHistoryIsShownOldestFirstWhateverOrderItComesIn ()
	{
		Menu ();
		Chat ();
		List<IMMessage> msgs = new List<IMMessage> ();
		// Times are in milliseconds; t=3 is 3600 s ago ("1 h") and t=1 is 10800 s ago ("3 h").
		// Given in order 3,1,2, rows read m3,m2,m1 while msgs[0] is still m3, so the caller's list
		// is not reordered.
		foreach (int t in new[] { 3, 1, 2 })
			msgs.Add (new IMMessage { userID = "bob", to = "me", name = "Bob", message = "m" + t, time = ((InboxManager.ServerTimeInSeconds - 3600 * (4 - t)) * 1000).ToString () });
		s.inboxChat.LoadChat (s.inboxManager.GetFriendById ("bob"), msgs);
		Assert.Equal ("Bob : m3 (1 h)|Bob : m2 (2 h)|Bob : m1 (3 h)", Rows ());
		Assert.Equal ("m3", msgs[0].message);
	}

	[Fact]
	public void BackFromAChatKeepsTheInboxOpenAndTheNextChatStartsFromItsOwnHistory ()
	{
		// carol is a friend with no history, so after going back from bob's chat her chat opens
		// empty and then shows only her new "yo".
		IMServer.AddUser ("carol", "Carol");
		IMServer.AddFriend ("carol", "me");
		Menu ();
		Chat ();
		s.inbox.OnBack ();
		Assert.True (InboxUIHandler.isVisible && s.inbox.inbox.gameObject.activeSelf);
		Assert.False (s.inboxChat.gameObject.activeSelf);
		Chat ("carol");
		Assert.Equal ("", Rows ());
		IMServer.SendMessage ("carol", "me", "yo");
		Host.Run (0.1f);
		Assert.Equal ("Carol : yo (now)", Rows ());
	}

	[Fact]
	public void AddFriendFromTheChatAsksThenSendsTheRequest ()
	{
		Menu ();
		Chat ();
		// The click opens a dialog naming Bob, and OK sends the request. Bob's contact for "me"
		// then reads RequestReceived, the pending marker shows and the add button hides.
		Click (s.inboxChat.addFriendButton);
		Assert.Contains ("Bob", GuiManager.Current.Text);
		GuiManager.Current.OK ();
		Host.Run (0.1f);
		Assert.Equal (IMServer.FriendState.RequestReceived, IMServer.ContactOf ("bob", "me").State);
		Assert.True (s.inboxChat.pendingFriendRequest.activeSelf);
		Assert.False (s.inboxChat.addFriendButton.gameObject.activeSelf);
	}

	[Fact]
	public void DeletingAFriendAsksThenEndsItRemovesTheChatAndRefreshesTheList ()
	{
		IMServer.AddFriend ("bob", "me");
		IMServer.AddFriend ("me", "bob");
		Menu ();
		s.inbox.Show ();
		Host.Run (0.1f);
		Click (Items (s.inbox.inbox)[0]);
		Click (s.inboxChat.deleteFriendButton);
		// Cancel leaves the friendship. OK ends it, removes the messages, closes the chat and
		// shows the now-empty list.
		GuiManager.Current.Cancel ();
		Assert.Equal (IMServer.FriendState.Friends, IMServer.ContactOf ("bob", "me").State);
		Click (s.inboxChat.deleteFriendButton);
		GuiManager.Current.OK ();
		Host.Run (0.1f);
		Assert.Equal (IMServer.FriendState.None, IMServer.ContactOf ("bob", "me").State);
		Assert.Empty (IMServer.Messages ("me"));
		Assert.False (s.inboxChat.gameObject.activeSelf);
		Assert.True (s.inbox.inbox.gameObject.activeSelf);
		Assert.Equal ("", Listed (s.inbox.inbox));
	}

	[Fact]
	public void MuteTogglesOnTheServerAndTheButtonFollowsItsAnswer ()
	{
		Menu ();
		Chat ();
		// The button image follows the server's answer: "inbox_mute_d" when muted, "inbox_mute"
		// when not.
		UITextureDynamic texture = s.inboxChat.muteFriendButton.GetComponentInChildren<UITextureDynamic> ();
		Click (s.inboxChat.muteFriendButton);
		Assert.True (IMServer.ContactOf ("me", "bob").Muted);
		Assert.Equal ("inbox_mute_d", texture.File);
		Click (s.inboxChat.muteFriendButton);
		Assert.False (IMServer.ContactOf ("me", "bob").Muted);
		Assert.Equal ("inbox_mute", texture.File);
	}

	[Fact]
	public void BlockingAsksThenTheServersBlockClosesTheChatAndRemovesIt ()
	{
		Menu ();
		s.inbox.Show ();
		Host.Run (0.1f);
		Click (Items (s.inbox.inbox)[0]);
		Click (s.inboxChat.blockFriendButton);
		// After OK, the server marks bob blocked, the chat closes, his messages go and the list is
		// empty.
		GuiManager.Current.OK ();
		Host.Run (0.1f);
		Assert.True (IMServer.ContactOf ("me", "bob").Blocked);
		Assert.False (s.inboxChat.gameObject.activeSelf);
		Assert.Empty (IMServer.Messages ("me"));
		Assert.Equal ("", Listed (s.inbox.inbox));
	}

	[Fact]
	public void PlayWithAFriendJoinsHisRoomAndLoadsTheTrackHisGameIsOn ()
	{
		// Version 1.0 is accepted and the master already has gameStarted, so the track loads at
		// once. The player carries a SessionToken, is not a watcher, and guiState is
		// "PMPlayWithMe".
		Room ("r1", 2, 4, new Hashtable { { "version", 1.0 }, { "gameTrack", "track1" } }, new Hashtable { { "gameStarted", true } });
		Menu ();
		Chat ();
		Play ();
		Assert.Equal ("r1", PhotonNetwork.room.name);
		Assert.NotNull (PhotonNetwork.player.customProperties["SessionToken"]);
		Assert.Null (PhotonNetwork.player.customProperties["watcher"]);
		Assert.Equal ("PMPlayWithMe", NetworkLobby.guiState);
		Assert.Equal ("track1", Application.loadedLevelName);
	}

	[Fact]
	public void PlayRefusesAMissingOldNewerFullOrBlockedRoomWithItsNotice ()
	{
		Menu ();
		Chat ();
		// With no room the play button cannot be clicked. A listed web room with no Photon room
		// logs "null room" without throwing. Versions 0.5 and 2.0, a 4/4 room, and
		// sessionIsBlocked each give their notice, and the client stays in the lobby.
		Assert.False (s.inboxChat.playWithMeButton.collider.enabled);
		IMServer.SetRoom ("bob", "gone");
		NetworkLobby.WebRooms.Add (new WebRoomInfo { GameId = "gone" });
		Play (0.1f);
		Assert.True (Logged ("Error", "null room"));
		Assert.False (Logged ("Exception", ""));
		Room ("old", 1, 4, new Hashtable { { "version", 0.5 } });
		Play (0.1f);
		Assert.Contains ("older version", GuiManager.Current.Text);
		Room ("new", 1, 4, new Hashtable { { "version", 2.0 } });
		Play (0.1f);
		Assert.Contains ("Update the game", GuiManager.Current.Text);
		Room ("full", 4, 4, new Hashtable { { "version", 1.0 } });
		Play (0.1f);
		Assert.Contains ("full", GuiManager.Current.Text);
		Room ("late", 1, 4, new Hashtable { { "version", 1.0 }, { "sessionIsBlocked", true } });
		Assert.True (s.inboxChat.playWithMeButton.collider.enabled);
		Play (1);
		Assert.Contains ("two minutes", GuiManager.Current.Text);
		Assert.Equal (PeerState.JoinedLobby, PhotonNetwork.connectionStateDetailed);
	}

	[Fact]
	public void ARoomFullByItsOwnCountsIsJoinedAsWatcherUnlessItIsFree ()
	{
		// Photon counts say 1/4 but the room's own props say 8/8. A "Free" room is joined as a
		// player; once RoomType is removed from the same table, the join is as watcher with score
		// -1.
		Hashtable props = new Hashtable { { "version", 1.0 }, { "PlayersCount", 8 }, { "MaxPlayers", 8 }, { "RoomType", "Free" } };
		Room ("free", 1, 4, props);
		Menu ();
		Chat ();
		Play ();
		Assert.Equal ("free", PhotonNetwork.room.name);
		Assert.Null (PhotonNetwork.player.customProperties["watcher"]);
		props.Remove ("RoomType");
		Room ("r2", 1, 4, props);
		Play (2);
		Assert.Equal ("r2", PhotonNetwork.room.name);
		Assert.Equal (true, PhotonNetwork.player.customProperties["watcher"]);
		Assert.Equal (-1, PhotonNetwork.player.customProperties["score"]);
	}

	[Fact]
	public void ATokenErrorShowsOnlinePlayIsUnavailableAndTheNextTryAsksAgain ()
	{
		Room ("r1", 1, 4, new Hashtable { { "version", 1.0 } });
		Menu ();
		Chat ();
		// The preset token error is shown and no room is joined. The following Play, with no
		// preset reply, asks for a token again and joins r1.
		InAppRecieptManager.NextReply = new TokenReply { Error = "no network" };
		Play ();
		Assert.Contains ("no network", GuiManager.Current.Text);
		Assert.False (PhotonNetwork.inRoom);
		Play ();
		Assert.Equal ("r1", PhotonNetwork.room.name);
	}

	[Fact]
	public void JoinedRoomLoadsTheTrackOnlyOnceTheMasterStartedAndOnlyForPlayWithMe ()
	{
		Hashtable master = new Hashtable ();
		// The master's props start empty, so joining does not load the track. Once gameStarted is
		// set, OnJoinedRoom loads it only when guiState is "PMPlayWithMe".
		Room ("r1", 1, 4, new Hashtable { { "version", 1.0 }, { "gameTrack", "track1" } }, master);
		Menu ();
		Chat ();
		Play ();
		Assert.Equal ("r1", PhotonNetwork.room.name);
		Assert.Equal ("garage", Application.loadedLevelName);
		PhotonNetwork.masterClient.customProperties["gameStarted"] = true;
		NetworkLobby.guiState = "Lobby";
		s.inboxChat.OnJoinedRoom ();
		Host.Frame ();
		Assert.Equal ("garage", Application.loadedLevelName);
		NetworkLobby.guiState = "PMPlayWithMe";
		s.inboxChat.OnJoinedRoom ();
		Host.Frame ();
		Assert.Equal ("track1", Application.loadedLevelName);
	}

	[Fact]
	public void UnblockingFromTheBlockedRowUnblocksHimAndARowWithNoFriendThrows ()
	{
		Menu ();
		IMServer.Block ("me", "bob");
		Shown ();
		Click (s.inbox.tabs.Find ("SettingsTab"));
		Assert.Equal ("Bob", Listed (s.inbox.settings));
		// A BlockInboxItem with no friend throws ArgumentNullException on OnDelete, which is
		// logged as an exception. Deleting the real row unblocks bob, and his "hi" lists him in
		// the inbox again.
		MainMenuScene.Go ("Row").AddComponent<BlockInboxItem> ().SendMessage ("OnDelete");
		Assert.True (Logged ("Exception", "ArgumentNullException"));
		Click (Items (s.inbox.settings)[0], "OnDelete");
		Assert.False (IMServer.ContactOf ("me", "bob").Blocked);
		Assert.Equal ("", Listed (s.inbox.settings));
		Click (s.inbox.tabs.Find ("InboxTab"));
		Assert.Equal ("Bob", Listed (s.inbox.inbox));
	}

	[Fact]
	public void OpeningANewsItemShowsItMarksItReadAndBackListsItAsRead ()
	{
		// News is listed newest first ("Cup|Old"). Opening an item shows its text and marks it
		// read on the server, and after going back only the second row still shows "unread".
		IMServer.PostNews ("Old", "a");
		int id = IMServer.PostNews ("Cup", "Sunday");
		Menu ("garage", false);
		Assert.Equal ("NewsTab", Shown ());
		Host.Run (0.1f);
		Assert.Equal ("Cup|Old", Listed (s.inbox.news, "title"));
		Click (Items (s.inbox.news)[0]);
		Assert.Equal ("Sunday", s.inbox.newsDetails.messageLabel.text);
		Assert.True (IMServer.IsNewsRead ("me", id));
		s.inbox.OnBack ();
		Host.Frame ();
		Assert.True (s.inbox.news.gameObject.activeSelf);
		Assert.Equal (new[] { false, true }, Items (s.inbox.news).ConvertAll (r => r.Find ("unread").gameObject.activeSelf));
	}
}

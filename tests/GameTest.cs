// Test base: every test starts from an empty engine, servers and game statics, as after a fresh start.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	// Every log line of the test, as "Type: text".
	protected readonly List<string> logs = new List<string> ();
	protected MainMenuScene scene;
	protected ChatManager bob;

	protected GameTest ()
	{
		Host.Reset ();
		PhotonServer.Reset ();
		IMServer.Reset ();
		GuiManager.ClearGui ();
		AdManager.DestroyBannerAd ();
		InAppRecieptManager.NextReply = null;
		ChatManager.OnChatConnected = null;
		ChatManager.OnChatStateChanged = null;
		ChatManager.OnSubscribeChannel = null;
		ChatManager.OnReceiveChatMessage = null;
		ChatManager.MyCountry = string.Empty;
		ChatManager.enableChat = ChatManager.showChat = true;
		InboxManager.OnReceiveIMMessages = null;
		InboxManager.OnReceiveIMFriends = null;
		InboxManager.OnReceiveIMFriendMute = null;
		InboxManager.OnReceiveIMFriendRoomStatus = null;
		InboxManager.OnSocketError = null;
		InboxUIHandler.isVisible = false;
		NetworkLobby.guiState = null;
		NetworkLobby.WebRooms.Clear ();
		DriftClubManager.instance = null;
		NetworkChecker.Instance.signInAsked = false;
		Settings.Initialized = false;
		Translations.CurrentLanguage = LanguageCode.EN;
		ToggleUnlockButton.OnInAppVerificationComplete = null;
		NetworkRigidbody.all.Clear ();
		NumberPlateSetter.player_Area_plate = NumberPlateSetter.player_code_plate = NumberPlateSetter.player_number_plate = "";
		typeof (ComponentTunningList).GetField ("mInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, null);
		Application.RegisterLogCallback ((text, trace, type) => { lock (logs) logs.Add (type + ": " + text); });
	}

	public void Dispose ()
	{
		GameWebServer.Stop ();
	}

	protected bool Logged (string type, string part)
	{
		lock (logs)
			return logs.Exists (l => l.StartsWith (type + ": ") && l.Contains (part));
	}

	// The main-menu scene with chat joined, as the player "Player" signed in with user id "me".
	protected MainMenuScene MainMenu (string country = null)
	{
		PlayerPrefs.SetString ("UserId", "me");
		PlayerPrefs.SetString ("playerName", "Player");
		if (country != null)
			PlayerPrefs.SetString ("Country", country);
		Social.localUser.authenticated = true;
		scene = MainMenuScene.Build ();
		Assert.True (scene.WaitForChat ());
		return scene;
	}

	// MainMenu with a second chat user "bob": his manager is off the loop and runs, as him, in Pump.
	protected MainMenuScene MainMenuWithBob ()
	{
		MainMenu ();
		bob = MainMenuScene.Go ("Bob").AddComponent<ChatManager> ();
		bob.enabled = false;
		bob.gameObject.SetActive (false);
		ChatManager.Instance = scene.chatManager;
		As ("bob", bob.Init);
		Pump ();
		return scene;
	}

	// The prefs hold one user: ConfigFile.UserId and the player name are read at each access. Bob's
	// name ("Bob") is not his id.
	protected static void As (string id, Action act)
	{
		PlayerPrefs.SetString ("UserId", id);
		PlayerPrefs.SetString ("playerName", id == "me" ? "Player" : id == "bob" ? "Bob" : id);
		act ();
		PlayerPrefs.SetString ("UserId", "me");
		PlayerPrefs.SetString ("playerName", "Player");
	}

	protected void Pump ()
	{
		As ("bob", () => { for (int i = 0; i < 8; i++) bob.Update (); });
		Settle (0.1f);
	}

	protected void Settle (float seconds)
	{
		MainMenuScene.Settle (seconds, scene.chatManager, bob);
	}
}

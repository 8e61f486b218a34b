// Test base: every test starts from an empty engine, servers and game statics, as after a fresh start.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	// Every log line of the test, as "Type: text".
	protected readonly List<string> logs = new List<string> ();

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
		NetworkChecker.Instance.signInAsked = false;
		Settings.Initialized = false;
		Translations.CurrentLanguage = LanguageCode.EN;
		ToggleUnlockButton.OnInAppVerificationComplete = null;
		NetworkRigidbody.all.Clear ();
		Application.RegisterLogCallback ((text, trace, type) => { lock (logs) logs.Add (type + ": " + text); });
	}

	public virtual void Dispose ()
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
		MainMenuScene scene = MainMenuScene.Build ();
		Assert.True (scene.WaitForChat ());
		return scene;
	}
}

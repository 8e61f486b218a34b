using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class InboxTests : GameTest
{
	readonly ITestOutputHelper output;
	public InboxTests (ITestOutputHelper output) { this.output = output; }

	List<string> Rows (ChatView view)
	{
		List<string> rows = new List<string> ();
		foreach (ChatIcon row in view.children) {
			if (row.currentChatMessage == null || row.transform.localScale.y == 0)
				continue;
			ChatIcon.LangeGuiItems items = row.Currect;
			rows.Add (Regex.Replace (items.messageName.text + " " + items.messageText.text, @"\[[0-9A-Fa-f#-]*\]", ""));
		}
		return rows;
	}

	[Fact]
	public void Explore ()
	{
		Host.LoadLevel ("garage");
		IMServer.AddUser ("bob", "Bob", true);
		IMServer.SendMessage ("bob", "me", "hi");
		IMServer.SendMessage ("me", "bob", "yo");
		MainMenuScene s = MainMenu ();
		Host.Run (0.1f);
		output.WriteLine ("auth " + s.inboxManager.authenticated + " unread " + s.inboxManager.totalUnreadMsgsCount + " level " + Application.loadedLevelName);
		s.inbox.Show ();
		Host.Run (0.1f);
		output.WriteLine ("inbox page " + s.inbox.inbox.gameObject.activeSelf + " friends " + s.inbox.inbox.friends.Count + " global " + s.inbox.globalChatRoom.activeSelf + " anchor " + s.chatRoom.gameObject.activeSelf + " bg " + s.inbox.adBannerBg.activeSelf + " banner " + AdManager.BannerShown);
		Host.Run (1f);
		output.WriteLine ("banner " + AdManager.BannerShown);
		Transform row = s.inbox.inbox.transform.GetChild (1);
		output.WriteLine ("row " + row.name + " " + row.GetComponent<InboxItem> ().friend);
		row.SendMessage ("OnClick");
		Host.Run (0.1f);
		output.WriteLine ("chat " + s.inboxChat.gameObject.activeSelf + " " + string.Join ("|", Rows (s.inboxChat.chatView)));
		s.inboxChat.userInput.text = "  a\nb  ";
		s.inboxChat.sendButton.SendMessage ("OnClick");
		IMServer.SendMessage ("bob", "me", "back");
		Host.Run (0.1f);
		output.WriteLine ("chat " + string.Join ("|", Rows (s.inboxChat.chatView)));
		foreach (string l in logs) output.WriteLine (l);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pop-up dialogs, kept as a stack (the last one is on top). A confirm dialog sends its answer to
/// the GameObject it was opened for; a notice only shows its text. (In this file, not
/// GuiManager.cs: that name clashes with GUIManager.cs on case-insensitive file systems.)
/// </summary>
public class GuiManager
{
	public static List<GuiDialog> Dialogs = new List<GuiDialog> ();

	public static GuiDialog Current {
		get { return Dialogs.Count > 0 ? Dialogs [Dialogs.Count - 1] : null; }
	}

	public static void PushGui (GuiDialog dialog, string name)
	{
		dialog.Name = name;
		Dialogs.Remove (dialog);
		Dialogs.Add (dialog);
	}

	public static void ClearGui ()
	{
		Dialogs.Clear ();
	}

	public static void DestroyLastProgress ()
	{
		int i = Dialogs.FindLastIndex (d => d.Name == GuiDialog.Progress);
		if (i >= 0) {
			Dialogs.RemoveAt (i);
		}
	}

	static GuiDialog Show (string text, GameObject target = null, string[] ok = null, string cancel = null)
	{
		GuiDialog dialog = new GuiDialog (text, target, ok ?? new string[0], cancel);
		Dialogs.Add (dialog);
		return dialog;
	}

	// ---------------- confirm dialogs ----------------
	public static GuiDialog ShowReportMessage (GameObject target)
	{
		return Show ("Report this message?", target, new[] { "_DoReportOK" });
	}

	public static GuiDialog ShowMuteMessage (GameObject target, string name)
	{
		return Show ("Mute " + name + "?", target, new[] { "_DoMuteOK" });
	}

	public static GuiDialog ShowJoinMessage (GameObject target, string name)
	{
		return Show ("Join " + name + "'s game?", target, new[] { "_DoJoinOK" });
	}

	public static GuiDialog ShowInviteMessage (GameObject target, string text)
	{
		return Show (text, target, new[] { "_DoInviteOK", "OnInviteGroupAccepted" }, "OnInviteGroupRejected");
	}

	public static GuiDialog ShowAddFriendMessage (GameObject target, string text)
	{
		return Show (text, target, new[] { "_DoAddFriendOK", "OnAddFriendAccepted" }, "OnAddFriendRejected");
	}

	public static GuiDialog ShowDeleteFriendMessage (GameObject target, string name)
	{
		return Show ("Delete " + name + " from your friends?", target, new[] { "_DoDeleteFriendOk" });
	}

	public static GuiDialog ShowBlockFriendMessage (GameObject target, string name)
	{
		return Show ("Block " + name + "?", target, new[] { "_DoBlockFriendOK" });
	}

	/// <summary>
	/// Input dialog: OK sends "OnOK" with the typed text.
	/// </summary>
	public static GuiDialog ShowPrivateMessage (GameObject target, string text, string name)
	{
		GuiDialog dialog = Show ("Message to " + name, target, new[] { "OnOK" }, "OnCancel");
		dialog.Input = text;
		return dialog;
	}

	// ---------------- notices ----------------
	public static GuiDialog ShowUserIsBlockedMessage (GameObject target, string name)
	{
		return Show (name + " is blocked.", target);
	}

	public static GuiDialog CannotFindRoom ()
	{
		return Show ("Cannot find the room.");
	}

	public static GuiDialog ShowDriftClubIsNotAvailableInOffline ()
	{
		return Show ("Clubs are not available offline.");
	}

	public static GuiDialog ShowDriftOnlineIsNotAvailableForOffline (string error)
	{
		return Show ("Online play is not available: " + error);
	}

	public static GuiDialog ShowYouAreNotInClubMessage ()
	{
		return Show ("You are not in a club.");
	}

	public static GuiDialog ShowHowToUseInvite ()
	{
		return Show ("Tap a player's invite button to invite them to your game.");
	}

	public static GuiDialog ShowHowToUseMute ()
	{
		return Show ("Tap a player's mute button to hide their messages.");
	}

	public static GuiDialog ShowGameIsOldVersion ()
	{
		return Show ("This game runs an older version.");
	}

	public static GuiDialog ShowUpdateToJoin ()
	{
		return Show ("Update the game to join this room.");
	}

	public static GuiDialog ShowRoomIsFull ()
	{
		return Show ("The room is full.");
	}

	public static GuiDialog ShowLessThanTwoMinutesLeft ()
	{
		return Show ("Less than two minutes left in this session.");
	}
}

/// <summary>
/// One open dialog; OK and Cancel close it and answer as its buttons do.
/// </summary>
public class GuiDialog
{
	// PushGui name of a progress dialog, the one DestroyLastProgress closes.
	public const string Progress = "Progress";

	public string Name;
	public string Text;
	public GameObject Target;
	public string[] OkMessages;
	public string CancelMessage;
	// Text of the input box; null when the dialog has none.
	public string Input;

	public GuiDialog (string text, GameObject target, string[] okMessages, string cancelMessage)
	{
		Text = text;
		Target = target;
		OkMessages = okMessages;
		CancelMessage = cancelMessage;
	}

	public void OK (string typedText = null)
	{
		if (typedText != null) {
			Input = typedText;
		}
		GuiManager.Dialogs.Remove (this);
		foreach (string message in OkMessages) {
			Send (message, Input);
		}
	}

	public void Cancel ()
	{
		GuiManager.Dialogs.Remove (this);
		if (CancelMessage != null) {
			Send (CancelMessage, null);
		}
	}

	void Send (string message, string text)
	{
		if (Target == null) {
			return;
		}
		if (text != null) {
			Target.SendMessage (message, text, SendMessageOptions.DontRequireReceiver);
		} else {
			Target.SendMessage (message, SendMessageOptions.DontRequireReceiver);
		}
	}
}

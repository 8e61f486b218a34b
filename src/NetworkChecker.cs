using UnityEngine;

/// <summary>
/// Connection checks and scene checks shared by the chat and inbox screens.
/// </summary>
public class NetworkChecker
{
	public static readonly NetworkChecker Instance = new NetworkChecker ();

	/// <summary>
	/// Set once the player has been asked to sign in.
	/// </summary>
	public bool signInAsked;

	/// <summary>
	/// Seconds within which the same chat line is not sent again.
	/// </summary>
	public static float ChatInterval {
		get { return ChatManager.chatMessageInterval; }
	}

	/// <summary>
	/// The game's servers run on this machine, so they are always reachable.
	/// </summary>
	public static bool CheckInternetConnection ()
	{
		return true;
	}

	/// <summary>
	/// The garage is the main menu scene, where the player's car is shown.
	/// </summary>
	public static bool IsGarage (string levelName)
	{
		if (string.IsNullOrEmpty (levelName)) {
			return false;
		}
		string name = levelName.ToLower ();
		return name.Contains ("mainmenu") || name.Contains ("garage");
	}

	public void AskSignIn ()
	{
		signInAsked = true;
		Debug.Log ("Sign in to use the inbox");
	}
}

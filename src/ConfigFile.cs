using UnityEngine;

/// <summary>
/// Build settings and the player's id.
/// </summary>
public static class ConfigFile
{
	/// <summary>
	/// Application id the chat client connects with.
	/// </summary>
	public static string ChatAppId = "racing-chat";

	/// <summary>
	/// Country code of a player who has chosen no country; it has no chat channel of its own.
	/// </summary>
	public const string defaultFlag = "default";

	/// <summary>
	/// Release build: debug shortcuts (such as joining rooms without a session token) are off.
	/// </summary>
	public const bool underDebugging = false;

	/// <summary>
	/// Base url of the game's information server: the "InformationServer" pref, else the
	/// GAME_INFORMATION_SERVER environment variable, else a server on this machine.
	/// </summary>
	public static string InformationServer {
		get {
			string url = PlayerPrefsWrapper.GetString ("InformationServer", string.Empty);
			if (string.IsNullOrEmpty (url)) {
				url = System.Environment.GetEnvironmentVariable ("GAME_INFORMATION_SERVER");
			}
			if (string.IsNullOrEmpty (url)) {
				url = "http://localhost:8087";
			}
			return url;
		}
	}

	/// <summary>
	/// The player's id, made once and kept in the "UserId" pref.
	/// </summary>
	public static string UserId {
		get {
			string id = PlayerPrefs.GetString ("UserId", string.Empty);
			if (string.IsNullOrEmpty (id)) {
				id = System.Guid.NewGuid ().ToString ("N");
				PlayerPrefs.SetString ("UserId", id);
				PlayerPrefs.Save ();
			}
			return id;
		}
	}
}

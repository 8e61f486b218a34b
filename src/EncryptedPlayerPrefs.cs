using UnityEngine;

/// <summary>
/// Prefs for values the player should not edit. No cipher is written here: each value is kept as is
/// under its own key in PlayerPrefs.
/// </summary>
public static class EncryptedPlayerPrefs
{
	public static string GetString (string key, string defaultValue)
	{
		return PlayerPrefs.GetString (key, defaultValue);
	}

	public static void SetString (string key, string value)
	{
		PlayerPrefs.SetString (key, value);
	}

	public static int GetInt (string key, int defaultValue)
	{
		return PlayerPrefs.GetInt (key, defaultValue);
	}

	public static void SetInt (string key, int value)
	{
		PlayerPrefs.SetInt (key, value);
	}

	public static void Save ()
	{
		PlayerPrefs.Save ();
	}
}

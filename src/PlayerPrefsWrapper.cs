using UnityEngine;

/// <summary>
/// Prefs kept per profile. A key is read from the current profile, then from "Common", then from the
/// global profile ""; it is written to the current profile. In PlayerPrefs a profile key is stored as
/// profile + "." + key, a key of the global profile as the plain key.
/// </summary>
public static class PlayerPrefsWrapper
{
	const string CurrentProfileKey = "CurrentProfile";
	const string DefaultProfile = "Default";

	public static string GetCurrentProfile ()
	{
		return PlayerPrefs.GetString (CurrentProfileKey, DefaultProfile);
	}

	static string ProfileKey (string profile, string key)
	{
		return string.IsNullOrEmpty (profile) ? key : profile + "." + key;
	}

	/// <summary>
	/// The stored key the value is read from, or null when no profile holds the key.
	/// </summary>
	static string FindKey (string key)
	{
		string[] profiles = { GetCurrentProfile (), "Common", string.Empty };
		for (int i = 0; i < profiles.Length; i++) {
			string fullKey = ProfileKey (profiles [i], key);
			if (PlayerPrefs.HasKey (fullKey)) {
				return fullKey;
			}
		}
		return null;
	}

	public static string GetString (string key, string defaultValue = "")
	{
		string fullKey = FindKey (key);
		return fullKey == null ? defaultValue : PlayerPrefs.GetString (fullKey, defaultValue);
	}

	public static float GetFloat (string key, float defaultValue)
	{
		string fullKey = FindKey (key);
		return fullKey == null ? defaultValue : PlayerPrefs.GetFloat (fullKey, defaultValue);
	}

	public static void SetString (string key, string value)
	{
		SetStringToProfile (GetCurrentProfile (), key, value);
	}

	public static void SetInt (string key, int value)
	{
		SetIntToProfile (GetCurrentProfile (), key, value);
	}

	public static void Save ()
	{
		PlayerPrefs.Save ();
	}

	public static bool HasKeyInProfile (string profile, string key)
	{
		return PlayerPrefs.HasKey (ProfileKey (profile, key));
	}

	public static void SetFloatToProfile (string profile, string key, float value)
	{
		PlayerPrefs.SetFloat (ProfileKey (profile, key), value);
	}

	public static void SetIntToProfile (string profile, string key, int value)
	{
		PlayerPrefs.SetInt (ProfileKey (profile, key), value);
	}

	public static void SetStringToProfile (string profile, string key, string value)
	{
		PlayerPrefs.SetString (ProfileKey (profile, key), value);
	}

	/// <summary>
	/// An icon is kept as the name of its texture, which is what texture prefs are read back as
	/// (see SetTextureFromPlayerPref).
	/// </summary>
	public static void SetIconToProfile (string profile, string key, Texture2D value)
	{
		PlayerPrefs.SetString (ProfileKey (profile, key), value.name);
	}
}

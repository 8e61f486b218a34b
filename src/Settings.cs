/// <summary>
/// Volumes shared by every ControlAudioVolume; read from prefs once, then Initialized is set.
/// </summary>
public static class Settings
{
	public static bool Initialized;
	public static float MusicVolume;
	public static float SFXVolume;
	public static float VoiceVolume;
}

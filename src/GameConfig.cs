/// <summary>
/// Build identity, as the store build is stamped.
/// </summary>
public static class GameConfig
{
	public static string bundleIdentifier = "com.example.racing";
	public static string bundleVersion = "1.0";
}

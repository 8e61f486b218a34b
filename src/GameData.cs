/// <summary>
/// The player's game progress.
/// </summary>
public class GameData
{
	public static GameData Current = new GameData ();

	public int rank;
}

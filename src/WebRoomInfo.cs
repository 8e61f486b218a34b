using System.Collections.Generic;

/// <summary>
/// A game room as the web room list describes it.
/// </summary>
public class WebRoomInfo
{
	public class RoomCreateOptions
	{
		public int MaxPlayers;
		public Dictionary<string, object> CustomProperties = new Dictionary<string, object> ();
	}

	public string GameId;
	/// <summary>
	/// Number of players in the room.
	/// </summary>
	public int ActorNr;
	public string Region;
	public RoomCreateOptions CreateOptions = new RoomCreateOptions ();

	public string GetRegionCode ()
	{
		return Region;
	}
}

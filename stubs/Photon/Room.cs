// Stand-in for the Photon Unity Networking room and player types (RoomInfo, Room, PhotonPlayer); the
// Photon SDK can't be had here. Rooms live in the in-process lobby (PhotonServer).
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer> ();
	internal int lastActorNr;

	public string name { get; private set; }

	public int playerCount {
		get { return players.Count; }
	}

	public int maxPlayers { get; private set; }

	public Hashtable customProperties { get; private set; }

	internal RoomInfo (string name, int maxPlayers, Hashtable customProperties)
	{
		this.name = name;
		this.maxPlayers = maxPlayers;
		this.customProperties = customProperties;
	}
}

public class Room : RoomInfo
{
	internal Room (string name, int maxPlayers, Hashtable customProperties) : base (name, maxPlayers, customProperties)
	{
	}
}

public class PhotonPlayer
{
	/// <summary>
	/// The player's number in the room (-1 while not in one).
	/// </summary>
	public int ID { get; internal set; }

	public string name { get; internal set; }

	public Hashtable customProperties { get; private set; }

	internal PhotonPlayer (int id)
	{
		ID = id;
		name = string.Empty;
		customProperties = new Hashtable ();
	}

	/// <summary>
	/// Merges the string-keyed entries into customProperties; a null value removes its key.
	/// </summary>
	public void SetCustomProperties (Hashtable propertiesToSet)
	{
		foreach (KeyValuePair<object, object> entry in propertiesToSet) {
			if (!(entry.Key is string)) {
				continue;
			}
			if (entry.Value == null) {
				customProperties.Remove (entry.Key);
			} else {
				customProperties [entry.Key] = entry.Value;
			}
		}
	}

	/// <summary>
	/// The player's number.
	/// </summary>
	public override string ToString ()
	{
		return ID.ToString ();
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's link to the Photon lobby: connecting, the room lists, the server clock and loading a
/// room's level. Kept across levels.
/// </summary>
public class NetworkLobby : MonoBehaviour
{
	static NetworkLobby instance;

	public static NetworkLobby Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<NetworkLobby> ();
				if (instance == null) {
					instance = new GameObject ("NetworkLobby").AddComponent<NetworkLobby> ();
				}
			}
			return instance;
		}
	}

	public string state;
	public static string guiState;

	/// <summary>
	/// Game version rooms are matched on; -1 means offline.
	/// </summary>
	public static double version = 1;

	public static string photonVersion {
		get { return version.ToString (CultureInfo.InvariantCulture); }
	}

	/// <summary>
	/// There is no web room list server: rooms come from Photon.
	/// </summary>
	public static bool UseWebRooms = false;
	public static List<WebRoomInfo> WebRooms = new List<WebRoomInfo> ();
	public static bool FindingBestRegion = false;

	/// <summary>
	/// Server time in milliseconds, from Photon's clock.
	/// </summary>
	public static long ServerTime {
		get { return (long)(PhotonNetwork.time * 1000); }
	}

	public static long ServerTimeSeconds {
		get { return ServerTime / 1000; }
	}

	void Awake ()
	{
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// The clock is Photon's (see ServerTime), so there is nothing to fetch.
	/// </summary>
	public static IEnumerator getServerTime ()
	{
		yield break;
	}

	public static void Connect ()
	{
		if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated) {
			PhotonNetwork.ConnectUsingSettings (photonVersion);
		}
	}

	/// <summary>
	/// There is one Photon server, so every region leads to it.
	/// </summary>
	public static void Connect (string regionCode)
	{
		Connect ();
	}

	public static bool IsMultiplayer ()
	{
		return PhotonNetwork.inRoom;
	}

	/// <summary>
	/// The Photon room list, fullest rooms first.
	/// </summary>
	public static void getSortedRoomsList (ref List<RoomInfo> rooms)
	{
		rooms = PhotonNetwork.GetRoomList ().OrderByDescending (r => r.playerCount).ToList ();
	}

	public static void getSortedRoomsList (ref List<WebRoomInfo> rooms)
	{
		rooms = WebRooms.OrderByDescending (r => r.ActorNr).ToList ();
	}

	/// <summary>
	/// Hands the current web room list to onUpdate; no server sends later updates.
	/// </summary>
	public static void DoFetchingWebRooms (Action onUpdate)
	{
		onUpdate ();
	}

	/// <summary>
	/// Nothing keeps fetching (see DoFetchingWebRooms), so there is nothing to stop.
	/// </summary>
	public static void StopFetchingWebRooms (Action onUpdate)
	{
	}

	/// <summary>
	/// Loads a room's level with the given network level prefix.
	/// </summary>
	public IEnumerator LoadLevel (string level, short prefix, float time)
	{
		PhotonNetwork.SetLevelPrefix (prefix);
		Application.LoadLevel (level);
		yield break;
	}
}

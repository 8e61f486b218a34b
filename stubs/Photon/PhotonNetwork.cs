// Stand-in for the Photon Unity Networking client (PhotonNetwork, PeerState) and the game server it talks
// to; neither can be had here. The lobby is in-process: the host opens rooms with PhotonServer, and the
// connection moves on as frames run (a hidden PhotonHandler behaviour, kept across levels, drives it).
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public enum PeerState
{
	PeerCreated,
	ConnectingToMasterserver,
	Authenticated,
	JoinedLobby,
	Joining,
	Joined,
	Leaving
}

public static class PhotonNetwork
{
	static PeerState state = PeerState.PeerCreated;
	static PhotonPlayer localPlayer = new PhotonPlayer (-1);
	static Room currentRoom;
	static readonly List<GameObject> instantiated = new List<GameObject> ();

	public static bool connected {
		get { return state != PeerState.PeerCreated && state != PeerState.ConnectingToMasterserver; }
	}

	public static PeerState connectionStateDetailed {
		get { return state; }
	}

	public static bool inRoom {
		get { return state == PeerState.Joined; }
	}

	public static Room room {
		get { return currentRoom; }
	}

	public static PhotonPlayer player {
		get { return localPlayer; }
	}

	public static PhotonPlayer[] playerList {
		get { return currentRoom == null ? new PhotonPlayer[0] : currentRoom.players.ToArray (); }
	}

	/// <summary>
	/// The player of the room with the lowest number; null outside a room.
	/// </summary>
	public static PhotonPlayer masterClient {
		get {
			if (currentRoom == null) {
				return null;
			}
			PhotonPlayer master = null;
			foreach (PhotonPlayer p in currentRoom.players) {
				if (master == null || p.ID < master.ID) {
					master = p;
				}
			}
			return master;
		}
	}

	public static bool isMasterClient {
		get { return masterClient == localPlayer; }
	}

	public static string playerName {
		get { return localPlayer.name; }
		set { localPlayer.name = value; }
	}

	/// <summary>
	/// Server time in seconds; the in-process server's clock is the game clock.
	/// </summary>
	public static double time {
		get { return Time.time; }
	}

	public static bool ConnectUsingSettings (string gameVersion)
	{
		if (state != PeerState.PeerCreated) {
			Debug.LogWarning ("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
			return false;
		}
		state = PeerState.ConnectingToMasterserver;
		Later (delegate {
			state = PeerState.Authenticated;
			Host.Broadcast ("OnConnectedToPhoton");
		});
		Later (delegate {
			state = PeerState.JoinedLobby;
			Host.Broadcast ("OnJoinedLobby");
		});
		return true;
	}

	/// <summary>
	/// The rooms the lobby lists (empty while not connected).
	/// </summary>
	public static RoomInfo[] GetRoomList ()
	{
		return connected ? new List<RoomInfo> (PhotonServer.rooms).ToArray () : new RoomInfo[0];
	}

	/// <summary>
	/// Joins an open room that is not full on the next frame (OnJoinedRoom); otherwise
	/// OnPhotonJoinRoomFailed and the client stays in the lobby.
	/// </summary>
	public static bool JoinRoom (string roomName)
	{
		if (state != PeerState.JoinedLobby) {
			Debug.LogError ("JoinRoom() failed. Client is not in the lobby or not yet ready to call operations. Current state: " + state);
			return false;
		}
		if (string.IsNullOrEmpty (roomName)) {
			Debug.LogError ("JoinRoom() failed. A roomname is required.");
			return false;
		}
		state = PeerState.Joining;
		Later (delegate {
			Room r = PhotonServer.rooms.Find (x => x.name == roomName);
			if (r == null || (r.maxPlayers > 0 && r.playerCount >= r.maxPlayers)) {
				state = PeerState.JoinedLobby;
				Debug.LogWarning ("JoinRoom failed: room " + roomName + (r == null ? " does not exist" : " is full"));
				Host.Broadcast ("OnPhotonJoinRoomFailed");
				return;
			}
			r.lastActorNr++;
			localPlayer.ID = r.lastActorNr;
			r.players.Add (localPlayer);
			currentRoom = r;
			state = PeerState.Joined;
			Host.Broadcast ("OnJoinedRoom");
		});
		return true;
	}

	/// <summary>
	/// Leaves the room: on the next frame the objects this client instantiated are destroyed and
	/// OnLeftRoom is sent, the frame after the client is back in the lobby.
	/// </summary>
	public static bool LeaveRoom ()
	{
		if (currentRoom == null || state != PeerState.Joined) {
			Debug.LogWarning ("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one. State: " + state);
			return false;
		}
		state = PeerState.Leaving;
		Later (delegate {
			foreach (GameObject go in instantiated) {
				if (go != null) {
					Object.Destroy (go);
				}
			}
			instantiated.Clear ();
			currentRoom.players.Remove (localPlayer);
			currentRoom = null;
			localPlayer.ID = -1;
			state = PeerState.Authenticated;
			Host.Broadcast ("OnLeftRoom");
		});
		Later (delegate {
			state = PeerState.JoinedLobby;
			Host.Broadcast ("OnJoinedLobby");
		});
		return true;
	}

	/// <summary>
	/// Instantiates the prefab stored under that Resources path as this player's object: its
	/// PhotonViews are owned by this player and get the group; OnPhotonInstantiate is sent to it.
	/// </summary>
	public static GameObject Instantiate (string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		if (currentRoom == null) {
			Debug.LogError ("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state);
			return null;
		}
		GameObject prefab = Resources.Load (prefabName) as GameObject;
		if (prefab == null) {
			Debug.LogError ("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
			return null;
		}
		GameObject go = (GameObject)Object.Instantiate (prefab, position, rotation);
		PhotonView[] views = go.GetComponentsInChildren<PhotonView> ();
		if (views.Length == 0) {
			Object.Destroy (go);
			Debug.LogError ("Failed to Instantiate prefab: " + prefabName + ". Prefab must have a PhotonView component.");
			return null;
		}
		foreach (PhotonView view in views) {
			view.ownerId = localPlayer.ID;
			view.group = group;
		}
		instantiated.Add (go);
		go.SendMessage ("OnPhotonInstantiate", new PhotonMessageInfo (), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	/// <summary>
	/// The prefix tags the network messages sent from then on; no messages pass between clients of the
	/// in-process lobby, so there is nothing to tag.
	/// </summary>
	public static void SetLevelPrefix (short prefix)
	{
	}

	// ---- what runs on later frames ----

	class Step
	{
		public float at;
		public System.Action run;
	}

	static readonly Queue<Step> steps = new Queue<Step> ();
	static PhotonHandler handler;

	/// <summary>
	/// Queues a step of the connection; one step runs per frame, never in the frame that queued it.
	/// </summary>
	static void Later (System.Action run)
	{
		steps.Enqueue (new Step { at = Time.time, run = run });
		if (handler == null) {
			GameObject go = new GameObject ("PhotonMono");
			Object.DontDestroyOnLoad (go);
			handler = go.AddComponent<PhotonHandler> ();
		}
	}

	internal static void RunStep ()
	{
		if (steps.Count > 0 && Time.time > steps.Peek ().at) {
			steps.Dequeue ().run ();
		}
	}

	internal static void Reset ()
	{
		steps.Clear ();
		instantiated.Clear ();
		state = PeerState.PeerCreated;
		localPlayer = new PhotonPlayer (-1);
		currentRoom = null;
	}
}

/// <summary>
/// The hidden behaviour whose Update moves the connection on.
/// </summary>
class PhotonHandler : MonoBehaviour
{
	void Update ()
	{
		PhotonNetwork.RunStep ();
	}
}

/// <summary>
/// Host side (not part of Photon): the in-process lobby the example and the tests fill.
/// </summary>
public static class PhotonServer
{
	internal static readonly List<Room> rooms = new List<Room> ();

	/// <summary>
	/// Opens a room in the lobby holding playerCount other players numbered 1..playerCount; player 1
	/// is the master client and has masterProperties as custom properties.
	/// </summary>
	public static Room OpenRoom (string name, int playerCount, int maxPlayers, Hashtable customProperties, Hashtable masterProperties = null)
	{
		Room room = new Room (name, maxPlayers, customProperties ?? new Hashtable ());
		for (int i = 1; i <= playerCount; i++) {
			PhotonPlayer p = new PhotonPlayer (i);
			if (i == 1 && masterProperties != null) {
				p.SetCustomProperties (masterProperties);
			}
			room.players.Add (p);
		}
		room.lastActorNr = playerCount;
		rooms.Add (room);
		return room;
	}

	/// <summary>
	/// Forgets every room, the client's connection and player, the chat server and the registered types.
	/// </summary>
	public static void Reset ()
	{
		rooms.Clear ();
		PhotonNetwork.Reset ();
		ExitGames.Client.Photon.Chat.ChatServer.Reset ();
		Protocol.Reset ();
	}
}

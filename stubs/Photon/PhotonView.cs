// Stand-in for the Photon Unity Networking view types (Photon.MonoBehaviour, PhotonView, PhotonStream,
// PhotonMessageInfo); the Photon SDK can't be had here.
using System.Collections.Generic;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView {
			get { return GetComponent<PhotonView> (); }
		}
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	/// <summary>
	/// The number of the player owning this view; 0 is a scene view, owned by the master client.
	/// </summary>
	public int ownerId;
	public int group;

	public bool isMine {
		get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
	}
}

/// <summary>
/// What a view writes for the others, or reads back from what was written, value by value in order.
/// </summary>
public class PhotonStream
{
	readonly bool write;
	readonly List<object> data;
	int currentItem;

	public PhotonStream (bool write, object[] incomingData)
	{
		this.write = write;
		data = incomingData == null ? new List<object> () : new List<object> (incomingData);
	}

	public bool isWriting {
		get { return write; }
	}

	/// <summary>
	/// The number of values the stream holds.
	/// </summary>
	public int Count {
		get { return data.Count; }
	}

	public object[] ToArray ()
	{
		return data.ToArray ();
	}

	public void Serialize (ref Vector3 obj)
	{
		Pass (ref obj);
	}

	public void Serialize (ref Quaternion obj)
	{
		Pass (ref obj);
	}

	public void Serialize (ref float obj)
	{
		Pass (ref obj);
	}

	public void Serialize (ref int obj)
	{
		Pass (ref obj);
	}

	public void Serialize (ref bool obj)
	{
		Pass (ref obj);
	}

	void Pass<T> (ref T value)
	{
		if (write) {
			data.Add (value);
		} else if (currentItem < data.Count) {
			value = (T)data [currentItem];
			currentItem++;
		}
	}
}

/// <summary>
/// What comes with a network message; the scripts only take it as a parameter.
/// </summary>
public class PhotonMessageInfo
{
}

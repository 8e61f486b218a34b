using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This user's chat friends, by the user id their friend request came from; ChatManager is told of
/// each one added or removed.
/// </summary>
public class FriendsManager : MonoBehaviour
{
	private static FriendsManager instance;

	public static FriendsManager Instance {
		get {
			if (instance == null) {
				new GameObject ("FriendsManager").AddComponent<FriendsManager> ();
			}
			return instance;
		}
	}

	public List<string> Friends = new List<string> ();

	void Awake ()
	{
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	public void AddFriend (AddFriendMessage addFriend)
	{
		if (!Friends.Contains (addFriend.Sender)) {
			Friends.Add (addFriend.Sender);
			ChatManager.Instance.AddFriendCallBack (addFriend.Sender);
		}
	}

	public void RemoveFriend (string name)
	{
		if (Friends.Remove (name)) {
			ChatManager.Instance.RemoveFriendCallBack (name);
		}
	}
}

using UnityEngine;

/// <summary>
/// The profile button of the private chat: the friend's name and whether he is online.
/// </summary>
public class LoadUserProfile : MonoBehaviour
{
	public UILabel nameLabel;
	public GameObject onlineMark;
	IMResponeFriend friend;

	public void Setup (IMResponeFriend user)
	{
		friend = user;
		if (nameLabel)
			nameLabel.text = user.name;
		UpdateOnlineStatus ();
	}

	public void UpdateOnlineStatus ()
	{
		if (onlineMark)
			onlineMark.SetActive (friend != null && friend.isOnline);
	}
}

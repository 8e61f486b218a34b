using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "Invite to group" picker (the SelectRoom prefab): lists this user's groups; choosing one sends
/// the invite and closes the picker.
/// </summary>
public class SelectGroup : MonoBehaviour
{
	public List<Group> groups = new List<Group> ();
	private string userId;

	public void Setup (string userid)
	{
		userId = userid;
		groups = new List<Group> (GroupsManager.Instance.MyGroups.Values);
	}

	public void Choose (string groupId)
	{
		ChatManager.Instance.SendInviteGroupRequest (userId, groupId);
		Destroy (gameObject);
	}
}

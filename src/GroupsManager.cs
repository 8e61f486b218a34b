using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chat groups this user belongs to, by group id. Each group is a chat channel: adding or
/// removing one has ChatManager subscribe or unsubscribe it.
/// </summary>
public class GroupsManager : MonoBehaviour
{
	/// <summary>
	/// Groups by id; a missing id reads as null.
	/// </summary>
	public class GroupTable : Dictionary<string, Group>
	{
		public new Group this [string groupId] {
			get {
				Group group;
				TryGetValue (groupId, out group);
				return group;
			}
			set { base [groupId] = value; }
		}
	}

	private static GroupsManager instance;

	public static GroupsManager Instance {
		get {
			if (instance == null) {
				new GameObject ("GroupsManager").AddComponent<GroupsManager> ();
			}
			return instance;
		}
	}

	public GroupTable MyGroups = new GroupTable ();

	void Awake ()
	{
		instance = this;
		DontDestroyOnLoad (gameObject);
	}

	public void AddGroup (Group group)
	{
		MyGroups [group.GroupId] = group;
		ChatManager.Instance.SendMessage ("AddGroupCallBack", group.GroupId);
	}

	public void RemoveGroup (Group group)
	{
		if (MyGroups.Remove (group.GroupId)) {
			ChatManager.Instance.SendMessage ("RemoveGroupCallBack", group.GroupId);
		}
	}

	public void AddMember (string groupId, string member)
	{
		Group group = MyGroups [groupId];
		if (group != null && !group.Members.Contains (member)) {
			group.Members.Add (member);
		}
	}

	public void RemoveMember (string groupId, string member)
	{
		Group group = MyGroups [groupId];
		if (group != null) {
			group.Members.Remove (member);
		}
	}
}

using System.Collections.Generic;

/// <summary>
/// Lists the blocked users; their rows (BlockInboxItem) unblock them.
/// </summary>
public class SettingsPage : InboxHandler
{
	public override void OnReceiveIMFriend (List<IMResponeFriend> f)
	{
		friends.RemoveAll (x => f.Exists (y => y.friendID == x.friendID));
		friends.AddRange (f.FindAll (x => x.isBlocked));
		update = true;
	}
}

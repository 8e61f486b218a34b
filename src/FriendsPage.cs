using System.Collections.Generic;

/// <summary>
/// Lists the friends and the friend requests either way, blocked users left out.
/// </summary>
public class FriendsPage : InboxHandler
{
	public override void OnReceiveIMFriend (List<IMResponeFriend> f)
	{
		friends.RemoveAll (x => f.Exists (y => y.friendID == x.friendID));
		friends.AddRange (f.FindAll (x => !x.isBlocked && !x.canSendFriendRequest ()));
		update = true;
	}
}

/// <summary>
/// Lists the friends and the friend requests either way, blocked users left out.
/// </summary>
public class FriendsPage : InboxHandler
{
	protected override bool Shows (IMResponeFriend frnd)
	{
		return !frnd.isBlocked && !frnd.canSendFriendRequest ();
	}
}

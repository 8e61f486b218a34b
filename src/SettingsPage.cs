/// <summary>
/// Lists the blocked users; their rows (BlockInboxItem) unblock them.
/// </summary>
public class SettingsPage : InboxHandler
{
	protected override bool Shows (IMResponeFriend frnd)
	{
		return frnd.isBlocked;
	}
}

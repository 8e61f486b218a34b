using System.Collections.Generic;

/// <summary>
/// Private chat payloads; Accept / Reject mark a reply to an earlier request.
/// </summary>
public class InviteMessage : MessageClass
{
	public string Sender;
	public Group Group;
	public bool Accept;
	public bool Reject;
}

public class AddFriendMessage : MessageClass
{
	public string Sender;
	public bool Accept;
	public bool Reject;
}

public class ChallengeMessage : MessageClass
{
}

public class Group
{
	public string GroupId;
	public string GroupName;
	public List<string> Members = new List<string> ();
}

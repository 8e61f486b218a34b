using System.Collections.Generic;
using UnityEngine;

public enum ReportType
{
	REPORT_CHAT_CONTENT
}

public class ClubInfo
{
	public string name;
	public bool active;
}

public class ClubMember
{
	public string user_id;
	public int status;
}

public class Club
{
	public ClubInfo club_info = new ClubInfo ();
	public List<ClubMember> members = new List<ClubMember> ();

	/// <summary>
	/// The members' user ids, as the chat client takes them.
	/// </summary>
	public string[] GetMemberInfo ()
	{
		string[] ids = new string[members.Count];
		for (int i = 0; i < members.Count; i++) {
			ids [i] = members [i].user_id;
		}
		return ids;
	}
}

public class ClubReport
{
	public string reporterId;
	public ReportType type;
	public string targetId;
	public string clubId;
	public string extra;
	public string content;
	public string message;
}

/// <summary>
/// The club this user has joined (null when none), its members' chat status and reports made to
/// the club service. No club server is reachable here: the last report is kept in lastReport.
/// </summary>
public class DriftClubManager : MonoBehaviour
{
	public static DriftClubManager instance;

	public Club joinedClub;

	public ClubReport lastReport;

	void Awake ()
	{
		instance = this;
	}

	public void Report (string reporterId, ReportType type, string targetId, string clubId, string extra, string content, string message)
	{
		lastReport = new ClubReport {
			reporterId = reporterId, type = type, targetId = targetId, clubId = clubId,
			extra = extra, content = content, message = message
		};
		Debug.Log ("Report " + type + " of " + targetId + " by " + reporterId + " : " + message);
	}

	public void SetUserStatus (string user, int status)
	{
		if (joinedClub == null) {
			return;
		}
		ClubMember member = joinedClub.members.Find (m => m.user_id == user);
		if (member != null) {
			member.status = status;
		}
	}
}

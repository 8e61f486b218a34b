using System.Collections;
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

/// <summary>
/// The club this user has joined (null when none), its members' chat status and reports made to
/// the game's information server.
/// </summary>
public class DriftClubManager : MonoBehaviour
{
	public static DriftClubManager instance;

	public Club joinedClub;

	void Awake ()
	{
		instance = this;
	}

	public void Report (string reporterId, ReportType type, string targetId, string clubId, string extra, string content, string message)
	{
		WWWForm form = new WWWForm ();
		form.AddField ("reporterId", reporterId);
		form.AddField ("type", type.ToString ());
		form.AddField ("targetId", targetId);
		form.AddField ("clubId", clubId);
		form.AddField ("extra", extra);
		form.AddField ("content", content);
		form.AddField ("message", message);
		StartCoroutine (PostReport (new WWW (ConfigFile.InformationServer + "/post_report.jsp", form)));
	}

	IEnumerator PostReport (WWW www)
	{
		yield return www;
		if (!string.IsNullOrEmpty (www.error)) {
			Debug.LogError ("Report : " + www.error);
		}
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

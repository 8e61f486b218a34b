using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A page listing friends, one row each: `friends` holds what is listed, and the rows are built
/// again in Update whenever `update` is set. While enabled it hears InboxManager's friends events
/// and lists the friends that Shows keeps.
/// </summary>
public class InboxHandler : MonoBehaviour
{
	public List<IMResponeFriend> friends = new List<IMResponeFriend> ();
	public bool update;
	/// <summary>
	/// The row copied for each friend; when it sits in the page it is hidden there.
	/// </summary>
	public InboxItem itemPrefab;
	public Transform grid;
	public float rowHeight = 0.1f;

	List<GameObject> rows = new List<GameObject> ();

	protected void Start ()
	{
		update = true;
	}

	protected void OnEnable ()
	{
		InboxManager.OnReceiveIMFriends += OnReceiveIMFriend;
		// Starts from every friend known so far.
		if (InboxManager.instance != null)
			OnReceiveIMFriend (new List<IMResponeFriend> (InboxManager.instance.friends));
	}

	protected void OnDisable ()
	{
		InboxManager.OnReceiveIMFriends -= OnReceiveIMFriend;
	}

	protected void Update ()
	{
		if (update) {
			update = false;
			BuildRows (rows, itemPrefab.gameObject, grid, rowHeight, friends.Count);
			for (int i = 0; i < friends.Count; i++)
				rows [i].GetComponent<InboxItem> ().Setup (friends [i], gameObject);
		}
	}

	/// <summary>
	/// Drops the listed friends that f names again, then lists those of f that Shows keeps.
	/// </summary>
	public virtual void OnReceiveIMFriend (List<IMResponeFriend> f)
	{
		friends.RemoveAll (x => f.Exists (y => y.friendID == x.friendID));
		friends.AddRange (f.FindAll (Shows));
		update = true;
	}

	/// <summary>
	/// Whether the page lists this friend; this base lists every one.
	/// </summary>
	protected virtual bool Shows (IMResponeFriend frnd)
	{
		return true;
	}

	/// <summary>
	/// Puts in place of rows one shown copy of prefab per item under grid, rowHeight apart; the
	/// prefab itself is hidden.
	/// </summary>
	public static void BuildRows (List<GameObject> rows, GameObject prefab, Transform grid, float rowHeight, int count)
	{
		prefab.SetActive (false);
		foreach (GameObject row in rows)
			Destroy (row);
		rows.Clear ();
		for (int i = 0; i < count; i++) {
			GameObject row = (GameObject)Instantiate (prefab);
			row.transform.parent = grid;
			row.transform.localPosition = new Vector3 (0, -i * rowHeight, 0);
			row.SetActive (true);
			rows.Add (row);
		}
	}
}

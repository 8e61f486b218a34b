using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A page listing friends, one row each: `friends` holds what is listed, and the rows are built
/// again in Update whenever `update` is set. While enabled it hears InboxManager's friends events;
/// this base lists every friend it hears of, pages narrow that in OnReceiveIMFriend.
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
			BuildRows ();
		}
	}

	/// <summary>
	/// Replaces the listed friends with these, adding new ones.
	/// </summary>
	public virtual void OnReceiveIMFriend (List<IMResponeFriend> f)
	{
		friends.RemoveAll (x => f.Exists (y => y.friendID == x.friendID));
		friends.AddRange (f);
		update = true;
	}

	void BuildRows ()
	{
		itemPrefab.gameObject.SetActive (false);
		foreach (GameObject row in rows)
			Destroy (row);
		rows.Clear ();
		for (int i = 0; i < friends.Count; i++) {
			GameObject row = (GameObject)Instantiate (itemPrefab.gameObject);
			row.transform.parent = grid;
			row.transform.localPosition = new Vector3 (0, -i * rowHeight, 0);
			row.SetActive (true);
			row.GetComponent<InboxItem> ().Setup (friends [i], gameObject);
			rows.Add (row);
		}
	}
}

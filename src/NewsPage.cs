using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists the news, newest first, one NewsItem row each, built whenever the page opens.
/// </summary>
public class NewsPage : MonoBehaviour
{
	public NewsItem itemPrefab;
	public Transform grid;
	public float rowHeight = 0.1f;

	List<GameObject> rows = new List<GameObject> ();

	void OnEnable ()
	{
		foreach (GameObject row in rows)
			Destroy (row);
		rows.Clear ();
		itemPrefab.gameObject.SetActive (false);
		if (InboxManager.instance == null)
			return;
		List<IMNews> news = new List<IMNews> (InboxManager.instance.news);
		news.Sort ((x, y) => y.time.CompareTo (x.time));
		for (int i = 0; i < news.Count; i++) {
			GameObject row = (GameObject)Instantiate (itemPrefab.gameObject);
			row.transform.parent = grid;
			row.transform.localPosition = new Vector3 (0, -i * rowHeight, 0);
			row.SetActive (true);
			row.GetComponent<NewsItem> ().Setup (news [i]);
			rows.Add (row);
		}
	}
}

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
		List<IMNews> news = InboxManager.instance != null ? new List<IMNews> (InboxManager.instance.news) : new List<IMNews> ();
		news.Sort ((x, y) => y.time.CompareTo (x.time));
		InboxHandler.BuildRows (rows, itemPrefab.gameObject, grid, rowHeight, news.Count);
		for (int i = 0; i < news.Count; i++)
			rows [i].GetComponent<NewsItem> ().Setup (news [i]);
	}
}

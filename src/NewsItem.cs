using UnityEngine;

/// <summary>
/// One row of the news page: the "title" label and the "unread" marker; a click opens the news.
/// </summary>
public class NewsItem : MonoBehaviour
{
	public IMNews news;

	public void Setup (IMNews item)
	{
		news = item;
		UILabel title = utiles.findChildByName<UILabel> (gameObject, "title", true);
		if (title)
			title.text = item.title;
		GameObject unread = utiles.findChildByName (gameObject, "unread", true);
		if (unread)
			unread.SetActive (!item.isRead);
	}

	void OnClick ()
	{
		InboxUIHandler.instance.OpenNews (news);
	}
}

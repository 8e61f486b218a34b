using UnityEngine;

/// <summary>
/// One news item in full.
/// </summary>
public class NewsDetails : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel messageLabel;
	public IMNews news;

	public void Setup (IMNews item)
	{
		news = item;
		gameObject.SetActive (true);
		titleLabel.text = item.title;
		messageLabel.text = item.message;
	}
}

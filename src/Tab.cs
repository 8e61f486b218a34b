using UnityEngine;

/// <summary>
/// A tab button of the inbox: a click shows its page, hides the pages of the other tabs beside it
/// and tells InboxUIHandler. With activateOnStart it clicks itself when it starts.
/// </summary>
public class Tab : MonoBehaviour
{
	public GameObject page;
	public bool activateOnStart;

	void Start ()
	{
		if (activateOnStart)
			OnClick ();
	}

	void OnClick ()
	{
		foreach (Tab tab in transform.parent.GetComponentsInChildren<Tab> ()) {
			if (tab.page != null)
				tab.page.SetActive (tab == this);
		}
		InboxUIHandler.instance.SendMessage ("OnTabSelect", gameObject);
	}
}

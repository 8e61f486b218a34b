using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the localized text of TextKey on the UILabel of its object. There are no translation
/// tables, so a key's text is the key itself.
/// </summary>
public class UILabelDynamic : MonoBehaviour
{
	static List<UILabelDynamic> all = new List<UILabelDynamic> ();

	string textKey;

	public string TextKey {
		get { return textKey; }
		set {
			textKey = value;
			Apply ();
		}
	}

	void Awake ()
	{
		all.Add (this);
	}

	void OnDestroy ()
	{
		all.Remove (this);
	}

	void Apply ()
	{
		if (string.IsNullOrEmpty (textKey)) {
			return;
		}
		UILabel label = GetComponent<UILabel> ();
		if (label != null) {
			label.text = textKey;
		}
	}

	/// <summary>
	/// Sets the text of every label again, after the language or the config has changed.
	/// </summary>
	public static void Refresh ()
	{
		all.RemoveAll (l => l == null);
		for (int i = 0; i < all.Count; i++) {
			all [i].Apply ();
		}
	}
}

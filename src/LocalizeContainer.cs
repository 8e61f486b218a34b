using UnityEngine;

/// <summary>
/// Holds the localized text a label falls back to.
/// </summary>
public class LocalizeContainer : MonoBehaviour
{
	public string defaultValue;

	public string DefaultValue ()
	{
		return defaultValue;
	}
}

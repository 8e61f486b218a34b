using UnityEngine;

/// <summary>
/// NGUI button that, when clicked, sends functionName with param to target (its own object when
/// target is not set).
/// </summary>
public class UIButtonMessageParam : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	public string param;

	void OnClick ()
	{
		if (!enabled || string.IsNullOrEmpty (functionName)) {
			return;
		}
		GameObject go = target != null ? target : gameObject;
		go.SendMessage (functionName, param, SendMessageOptions.DontRequireReceiver);
	}
}

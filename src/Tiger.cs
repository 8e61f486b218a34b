using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The tiger riding on a car; Events holds the event names it was sent, in order.
/// </summary>
public class Tiger : MonoBehaviour {
	public List<string> Events = new List<string> ();
}

using UnityEngine;

/// <summary>
/// Marks an object that ChatOnClick may pick to chat with.
/// </summary>
public class DialogSystemComponent : MonoBehaviour {
}

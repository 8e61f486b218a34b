using UnityEngine;

/// <summary>
/// Moves the cloth of a ghutra helmet while racing; the customizer's preview removes it.
/// </summary>
public class GhutraAnimation : MonoBehaviour {
}

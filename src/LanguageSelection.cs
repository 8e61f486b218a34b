/*
 * Unity component that needs a UIPopupList on the same GameObject. Start, UpdateList and
 * OnLanguageSelection each do nothing but write the same error message to the console.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Language Selection"), RequireComponent(typeof(UIPopupList))]
public class LanguageSelection : MonoBehaviour
{
    private UIPopupList mList;

    public LanguageSelection()
    {
    }

    private void Start()
    {
        Debug.LogError("Not used any more");
    }

    private void UpdateList()
    {
        Debug.LogError("Not used any more");
    }

    private void OnLanguageSelection(string language)
    {
        Debug.LogError("Not used any more");
    }
}

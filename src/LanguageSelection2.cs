/*
 * Unity component that needs a UIPopupList alongside it. Its Start only logs an error-level
 * message to the console.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Language Selection2"), RequireComponent(typeof(UIPopupList))]
public class LanguageSelection2 : MonoBehaviour
{
    private UIPopupList mList;

    public LanguageSelection2()
    {
    }

    private void Start()
    {
        Debug.LogError("THIS IS USED");
    }
}

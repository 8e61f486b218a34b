/*
 * Drives the options button on one chat row: Setup hides it on the user's own messages. A click
 * closes every row's popup through the hierarchy, then toggles this one.
 */
using UnityEngine;


public class ChatOptions : MonoBehaviour
{
	public GameObject Popup;

	public bool isShowing;
	ChatMessage chatMsg;

	void Start ()
	{

	}

	/// <summary>
	/// Must be called before use, because OnClick and the visibility both depend on chatMsg.
	/// </summary>
	public void Setup(ChatMessage msg){
		chatMsg = msg;
		this.gameObject.SetActive(!chatMsg.SenderId.Equals (ConfigFile.UserId));

	}

	void OnClick ()
	{
		Debug.Log ("Show Chat options");

		
		// Hide runs on every row's options, this one too, so the state is read first.
		bool show = !isShowing;
		SendMessageUpwards ("HideAllChatOptions");
		
		isShowing = show;
		Popup.SetActive (isShowing);

	}
	
	void DoReport(){
		Debug.Log ("DoReport");
	}

	public void Hide(){
		isShowing = false;
		Popup.SetActive (false);
	}
	
	void EnableButton(GameObject go){
		go.collider.enabled =true;
		utiles.findChildByName<UITextureDynamic>(go,"texture",false).File = "GoldBlackButtoonL";
	}
	
	void DisableButton(GameObject go){
		go.collider.enabled =false;
		utiles.findChildByName<UITextureDynamic>(go,"texture",false).File = "GoldBlackButtoonL _d";
	}
}

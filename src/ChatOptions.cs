using UnityEngine;


public class ChatOptions : MonoBehaviour
{
	public GameObject Popup;

	public bool isShowing;
	ChatMessage chatMsg;

	void Start ()
	{

	}

	public void Setup(ChatMessage msg){
		chatMsg = msg;
		this.gameObject.SetActive(!chatMsg.SenderId.Equals (ConfigFile.UserId));

	}

	void OnClick ()
	{
		Debug.Log ("Show Chat options");

		
		SendMessageUpwards ("HideAllChatOptions");
		
		isShowing = !isShowing;
		Popup.SetActive (isShowing);

	}
	
	void DoReport(){
		Debug.Log ("DoReport");
	}

	public void Hide(){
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

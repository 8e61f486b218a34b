/*
 * Lets a left click pick an object within rayLength that carries a DialogSystemComponent, then
 * turns this object and the picked one to face each other over several frames. Update dispatches
 * on state. Idle raycasts on a click, StartAiming records the pick in oldPickedObject, and Aiming
 * rotates both objects each frame until the picked object is within 5 degrees of its target, then
 * moves to ShowDialogs.
 */
using UnityEngine;

public class ChatOnClick : MonoBehaviour {
	enum ChattingState {
		Idle,
		StartAiming,
		Aiming,
		ShowDialogs,
		MeStart,
		MeChatting,
		ChatWithStart,
		ChatWithChatting,
		ChatWithEnd
	}

	public enum DialogSelectingMode { FirstEnabled, Random }

	public float rayLength;
	public float AimSpeed;
	public DialogSelectingMode dialogSelecting;

	GameObject oldPickedObject;
	GameObject currentPickedObject;
	ChattingState state;
	// Use this for initialization
	void Start () {
		state = ChattingState.Idle;
		switch(this.dialogSelecting){
		case DialogSelectingMode.FirstEnabled:
			break;
		case DialogSelectingMode.Random:
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		switch(this.state){
		case ChattingState.Idle:
			UpdateIdle();
			break;
		case ChattingState.StartAiming:
			UpdateStartAiming();
			break;
		case ChattingState.Aiming:
			UpdateAiming();
			break;
		case ChattingState.ShowDialogs:
			UpdateShowDialog();
			break;
		}
	}
	void UpdateIdle(){
		if(Input.GetMouseButtonDown(0)){
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// The string form of GetComponent is used, so a hit counts only if a component with
			// that type name is attached.
			if (Physics.Raycast(ray, out hit, rayLength) && hit.collider.gameObject.GetComponent("DialogSystemComponent")){
				currentPickedObject = hit.collider.gameObject;
				Debug.Log("currentPickedObject  : " + currentPickedObject);
				state = ChattingState.StartAiming;
			}
		}
	}
	void UpdateStartAiming(){
		oldPickedObject = currentPickedObject;
		state = ChattingState.Aiming;
	}
	void UpdateAiming(){
		Vector3 targetVector = currentPickedObject.transform.position - this.transform.position;
		if (targetVector.sqrMagnitude > 0)
        {
			//rotateIt
			Quaternion q = Quaternion.LookRotation(targetVector, Vector3.up);
			// q2 looks back along the vector, so the picked object ends up facing this object.
			Quaternion q2 = Quaternion.LookRotation(-targetVector, Vector3.up);
            // The factor AimSpeed * deltaTime moves a fraction of the remaining angle each frame,
            // for example about 0.083 with AimSpeed 5 at 60 fps, so turning eases out and needs
            // the 5-degree threshold to finish.
            this.transform.rotation = Quaternion.Slerp(this.transform.rotation, q , AimSpeed * Time.deltaTime);
			currentPickedObject.transform.rotation = Quaternion.Slerp(currentPickedObject.transform.rotation, q2, AimSpeed * Time.deltaTime);

			float angle = Quaternion.Angle(currentPickedObject.transform.rotation, q2);
			if (Mathf.Abs(angle) < 5)
			{
				state = ChattingState.ShowDialogs;
			}
        }
	}
	void UpdateShowDialog(){

	}
}

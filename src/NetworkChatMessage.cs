using System;
using LitJson;
using System.Text;

using UnityEngine;


public class ChatMessage : MessageClass
{
    public string TimeInSeconds;
    
    public int linesCount;
    public int previewsLines;
    private byte[] data=null;

    public ChatMessage ()
	{
	}
    
    public string getString()
    {
        return "ChatMessage";
    }

    public void Show()
    {
    }


    public virtual void RefreshJoinMessage(bool joined,bool playing){
    }

    public byte[] GetData(){
		return data;
	}

	public void SetData(byte[] data){
		this.data = data;
	}

	public override void DoThreadJob ()
	{
		if (data == null) {
			Message="null";
			return;
		}
		string temp = Encoding.UTF8.GetString(data);
        ChatMessage temp2 = JsonMapper.ToObject<ChatMessage>(temp);
        Type = temp2.Type;
        SenderId = temp2.SenderId;
        SenderName = temp2.SenderName;
        Message = temp2.Message;
		ChannelName = temp2.ChannelName;
		Time = temp2.Time;
		TimeInSeconds = temp2.TimeInSeconds;
		linesCount = temp2.linesCount;
		previewsLines = temp2.previewsLines;
		SetIsLoaded(true);
	}

}


public class ChatMessageV2 : ChatMessage
{
	public string ReceiverId;
	public string ReceiverName;
	public string RoomName;
    public ChatMessageV2(){
	}
	
	public string getString()
	{
            return "ChatMessageV2";
	}
    
	public  void Show()
	{
	}

	public override void DoThreadJob ()
	{
        if (GetData() == null)
        {
	          return;
		}
        string temp = Encoding.UTF8.GetString(GetData());
		ChatMessageV2 temp2 = JsonMapper.ToObject<ChatMessageV2>(temp);
        Type = temp2.Type;
		SenderId = temp2.SenderId;
		SenderName = temp2.SenderName;
		Message = temp2.Message;
		ChannelName = temp2.ChannelName;
		Time = temp2.Time;
		TimeInSeconds = temp2.TimeInSeconds;
		linesCount = temp2.linesCount;
		previewsLines = temp2.previewsLines;
		ReceiverId = temp2.ReceiverId;
		ReceiverName = temp2.ReceiverName;
		RoomName = temp2.RoomName;
		SetIsLoaded(true);
	}

	public override void RefreshJoinMessage(bool joined,bool i_am_playing){

		if (Type == 1) {
			if (SenderId == ConfigFile.UserId) {
				Message = "[ffffff]You invited " + ReceiverName + " to play with you.";
			} else {
				if(i_am_playing) {
					Message = "[ffffff]" + SenderName + " invited you ,go to garage chat";
				}else if(joined){
					Message = "[ffffff]" + SenderName + " invited you to play";
				}else{
					Message = "[ffffff]" + SenderName + " invited you..please wait";
				}
			}
		}
	}
}

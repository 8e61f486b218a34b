/*
 * Defines the chat payloads that travel through Photon. Deserialize attaches raw bytes, and
 * DoThreadJob later decodes them on a worker thread into the same object that was already handed
 * out, then marks it loaded. ChatMessageV2 adds receiver and room fields and rewrites invite text
 * for the viewer.
 */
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

	/// <summary>
	/// Decodes into a temporary object and copies each field onto this instance. SetIsLoaded is
	/// called last, so a reader polling GetIsLoaded sees complete fields.
	/// </summary>
	public override void DoThreadJob ()
	{
		if (data == null) {
			Message="null";
			return;
		}
		string json = Encoding.UTF8.GetString(data);
        ChatMessage received = JsonMapper.ToObject<ChatMessage>(json);
        Type = received.Type;
        SenderId = received.SenderId;
        SenderName = received.SenderName;
        Message = received.Message;
		ChannelName = received.ChannelName;
		Time = received.Time;
		TimeInSeconds = received.TimeInSeconds;
		linesCount = received.linesCount;
		previewsLines = received.previewsLines;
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

	/// <summary>
	/// Same as the base decode, and also copies ReceiverId, ReceiverName and RoomName.
	/// </summary>
	public override void DoThreadJob ()
	{
        if (GetData() == null)
        {
	          return;
		}
        string json = Encoding.UTF8.GetString(GetData());
		ChatMessageV2 received = JsonMapper.ToObject<ChatMessageV2>(json);
        Type = received.Type;
		SenderId = received.SenderId;
		SenderName = received.SenderName;
		Message = received.Message;
		ChannelName = received.ChannelName;
		Time = received.Time;
		TimeInSeconds = received.TimeInSeconds;
		linesCount = received.linesCount;
		previewsLines = received.previewsLines;
		ReceiverId = received.ReceiverId;
		ReceiverName = received.ReceiverName;
		RoomName = received.RoomName;
		SetIsLoaded(true);
	}

	/// <summary>
	/// Changes only RoomJoinable messages. The inviter sees "You invited …". Others see the garage
	/// hint when already playing, an invitation when joined, and otherwise a wait message.
	/// </summary>
	public override void RefreshJoinMessage(bool joined,bool i_am_playing){

		if (Type == ChatMessageType.RoomJoinable) {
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

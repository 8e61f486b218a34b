/// <summary>
/// Values of MessageClass.Type.
/// </summary>
public static class ChatMessageType
{
	// A "come and join my room" message, as ChatManager.DoInvite sends it.
	public const int RoomJoinable = 1;
}

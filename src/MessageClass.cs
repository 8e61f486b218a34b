/// <summary>
/// Base of every chat payload. The public fields are what LitJson writes and reads; the loaded flag
/// is set by DoThreadJob on a worker thread and read by the main loop.
/// </summary>
public class MessageClass
{
	public int Type;
	public string SenderId;
	public string SenderName;
	public string Message;
	public string ChannelName;
	public string Time;

	private volatile bool isLoaded;

	public bool GetIsLoaded ()
	{
		return isLoaded;
	}

	public void SetIsLoaded (bool loaded)
	{
		isLoaded = loaded;
	}

	/// <summary>
	/// Runs off the main thread (ThreadTasks.ScheduleTask); a message with nothing to decode is
	/// loaded at once.
	/// </summary>
	public virtual void DoThreadJob ()
	{
		SetIsLoaded (true);
	}
}

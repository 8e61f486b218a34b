/// <summary>
/// One collected cone of an online match: whether this player took it, and how many players were in.
/// </summary>
public class DriftOnlineConeCollect {
	public bool CollectedByMe;
	public int PlayerCount;
}

using System.Collections.Generic;

/// <summary>
/// Record of one online drift match: every cone collected while more than one player was in it.
/// </summary>
public class DriftOnlineMatch {
	public List<DriftOnlineConeCollect> PlayConeCollected = new List<DriftOnlineConeCollect> ();
}

// Stand-in for the Amazon GameCircle leaderboards client. No player is signed in: scores stay on
// this machine (they are dropped).

/// <summary>
/// GameCircle leaderboards.
/// </summary>
public static class AGSLeaderboardsClient
{
	/// <summary>
	/// Submits a score to a leaderboard. Not signed in, so nothing is sent.
	/// </summary>
	public static void SubmitScore(string leaderboardId, long score)
	{
	}
}

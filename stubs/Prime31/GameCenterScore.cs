// Stand-in for the Prime31 Game Center score record (no service returns one here).

/// <summary>
/// A score on a leaderboard (category).
/// </summary>
public class GameCenterScore
{
	public string category;
	public long value;
}

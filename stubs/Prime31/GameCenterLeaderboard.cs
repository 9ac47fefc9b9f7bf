// Stand-in for the Prime31 Game Center leaderboard record (no service returns one here).

/// <summary>
/// A leaderboard.
/// </summary>
public class GameCenterLeaderboard
{
}

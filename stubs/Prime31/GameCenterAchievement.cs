// Stand-in for the Prime31 Game Center achievement record (no service returns one here).

/// <summary>
/// An achievement and the player's progress (0..100).
/// </summary>
public class GameCenterAchievement
{
	public string identifier;
	public float percentComplete;
}

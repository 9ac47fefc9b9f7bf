// Stand-in for the Amazon GameCircle achievement record (the service never returns one here).

/// <summary>
/// An achievement as GameCircle reports it.
/// </summary>
public class AGSAchievement
{
}

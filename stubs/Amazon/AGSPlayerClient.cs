// Stand-in for the Amazon GameCircle player client. Nobody signs in on this machine: there is no
// local player.

/// <summary>
/// The signed-in GameCircle player.
/// </summary>
public static class AGSPlayerClient
{
	/// <summary>
	/// The signed-in player's ID: null, nobody is signed in.
	/// </summary>
	public static string GetPlayerId()
	{
		return null;
	}
}

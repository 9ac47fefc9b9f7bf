// Stand-in for the studio's native detector of the device's music player. No music player runs here.

/// <summary>
/// Tells whether the device plays its own music.
/// </summary>
public static class SellariaMediaDetector
{
	public static bool IsMusicPlaying()
	{
		return false;
	}
}

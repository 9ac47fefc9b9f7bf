// Stand-in for the Amazon GameCircle achievements client. No player is signed in: requests fail
// and progress stays on this machine (it is dropped).
using System;
using System.Collections.Generic;

/// <summary>
/// GameCircle achievements.
/// </summary>
public static class AGSAchievementsClient
{
	public static event Action<string> RequestAchievementsFailedEvent;
	public static event Action<List<AGSAchievement>> RequestAchievementsSucceededEvent;

	/// <summary>
	/// Asks for the player's achievements: fails, nobody is signed in.
	/// </summary>
	public static void RequestAchievements()
	{
		if (RequestAchievementsFailedEvent != null)
			RequestAchievementsFailedEvent("not signed in");
	}

	/// <summary>
	/// Reports progress (0..100). Not signed in, so nothing is sent.
	/// </summary>
	public static void UpdateAchievementProgress(string achievementId, float progress)
	{
	}
}

/*
 * Asset listing the configured achievements and leaderboards, each pairing an enum type with a
 * test and a release platform ID. GameCenterService loads it from Resources and reads one of the
 * two ID columns, chosen by build configuration.
 */
using UnityEngine;

public class GameCenterData : ScriptableObject {
	public enum AchievementType
	{
		ScarePigSaddler,
		HesABiter,
		QuickestInTheQuad,
		Quadzilla,
		ExtraCredit,
		/// <summary>
		/// Removing this member would shift the integer values of every member after it, and
		/// serialized assets store those integers.
		/// </summary>
		MonsterCash_DEPRECATED,
		ScareCollector,
		TechniqueIsFlawess,
		Scare101,
		Scare110,
		BigBucks,
		Zillionnaire,
		Bazillionnaire,
		SewerSprinter,
		ArtfulDodger,
		TunnelTrundler,
		CramSession,
		MULetterman,
		IWannaTouchEm,
		SoAwkward,
		ScareFrosh,
		Scare220,
		Scare330,
		GoodAtRemembering,
	}

	[System.Serializable]
	public class Achievement
	{
		public	AchievementType Type;
		public	string			GCTestID;
		public	string			GCReleaseID;
		public int				GCPoints;
		/// <summary>
		/// Number of progress steps that equals 100%; ReportAchievementCounter divides by it, so 3
		/// of 10 gives 0.3.
		/// </summary>
		public int				ProgressCounters;
		public int				HardCurrencyReward;
		public	string			Description;
	}

	public enum LeaderboardType
	{
		OverallScore,
		OverallLevel,
		OverallCoinsEarned,
		CatchArchieScore,
		HighestCatchArchieStageScore,
		ToxicityChallengeScore,
		HighestToxicityChallengeStageScore,
	}
	
	[System.Serializable]
	public class Leaderboard
	{
		public LeaderboardType  Type;
		public string			GCTestID;
		public string			GCReleaseID;
	}
	
    public Achievement[] Achievements;
    public Leaderboard[] Leaderboards;
}

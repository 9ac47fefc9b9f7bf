using System;
using System.Collections.Generic;

/// <summary>
/// Chase Archie settings, read from JSON through AssetBundleJSONDataLoader: the store links that the
/// share e-mail carries (SharePopup), the run's timing and scoring, and one LevelData per difficulty
/// (0 is the tutorial).
/// </summary>
[Serializable]
public class ChaseArchieGameManager_Data
{
	[Serializable]
	public class LevelData
	{
		/// <summary>Seconds to catch Archie.</summary>
		public float GameTime;
		/// <summary>Seconds to stay on Archie to win.</summary>
		public float RideTime;
		public float MainCharacterTopSpeed;
		public float ArchieRunSpeed;
		/// <summary>How fast the balance drifts while riding, in lean units per second.</summary>
		public float RideDriftSpeed;
		public int ScoreForOneStar;
		public int ScoreForTwoStar;
		public int ScoreForThreeStar;
	}

	public string AndroidAppUrlEmail;

	public string iOSAppUrlEmail;

	public float StartCountdownTime;
	public float EndSequenceStartBreakingDistance;
	public float EndFailSequenceEndBreakingDistance;
	public int DistanceScorePerMeter;
	public int RidingScorePerSecond;

	public List<LevelData> CALevelDatas;
}

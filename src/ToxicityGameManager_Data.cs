using System;
using System.Collections.Generic;

/// <summary>
/// Toxicity Challenge settings, read from JSON through AssetBundleJSONDataLoader: one LevelData per
/// difficulty (0 is the tutorial), the time bonuses, the hero's lane tuning and the pattern
/// library (TCPatterns).
/// </summary>
[Serializable]
public class ToxicityGameManager_Data
{
	[Serializable]
	public class LevelData
	{
		/// <summary>Indexed by zone id minus one.</summary>
		public float[] DistanceToTravelPerZone;
		public float MainCharacterTopSpeed;
		public float GameTime;
		public int ScoreForOneStar;
		public int ScoreForTwoStar;
		public int ScoreForThreeStar;
	}

	public List<LevelData> TCLevelDatas;

	/// <summary>Indexed by the run's urchin hits.</summary>
	public int[] TimeBonusPerUrchinHit;
	public int[] TimeBonusDifficultyMultiplierPerUrchinHit;
	public float TimeBonusMultiplicationAfterSecondChance;
	/// <summary>Share of the game time a second chance gives back.</summary>
	public float SecondChancesTimeRatio;

	/// <summary>Urchin hits (since the last second chance) that end the run.</summary>
	public int UrchinsToFail;
	public float LaneWidth;
	public float LaneChangeTime;
	public float Acceleration;
	public float JumpTime;
	public float JumpHeight;
	public float SlideTime;
	/// <summary>Share of the speed kept after an urchin hit.</summary>
	public float HitSpeedPercent;
	public float BrakeDistance;

	/// <summary>Pattern of each start block, keyed by its start level path and name.</summary>
	public Dictionary<string, TCPatterns.PatternDesc> TCPatternDescriptions;
	public List<TCPatterns.PatternDesc> ResourcePaths;
	public List<TCPatterns.SpawnableDesc> Spawnables;
}

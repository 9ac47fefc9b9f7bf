/*
 * Holds the player's lasting progress, preferences and current-run stats in one XML-serialized
 * object. It is reached through a lazily created static instance that is loaded from the app's
 * persistent data folder, completed by Init and written back by Save. Gameplay code calls the Add
 * and Increase methods, which update run and lifetime counters and report achievement counters and
 * leaderboard scores to GameCenterService; achievements and scores loaded from that service flow
 * back in and can only raise local counters. Each successful Save also runs UpdateCloudData, which
 * compares lifetime scores with the Whispersync game data map. It then either pushes the local XML
 * up or pulls the cloud XML down through UpdateLocalData, which reloads the instance from disk.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System;
using UnityEngine;


[Serializable]
public class GameData
{
	/// <summary>
	/// Save, Load, UpdateCloudData and UpdateLocalData all build the same path from this name under
	/// Application.persistentDataPath, and GameDataManager uses the same name, so they all share
	/// one file.
	/// </summary>
	private const string kSaveName = "savegamedata.xml";

	public PlayerData CurrentPlayerData;
	public RunData CurrentRunData;
	public CharacterLevelProgression CurrentCharacterLevelProgression;

	public PlayerPreferences Preferences;

	/// <summary>
	/// XmlSerializer skips static fields, so firstLaunch and the two totals last only for the
	/// session; Init, Save and the score methods copy the totals from CurrentPlayerData so the
	/// static UpdateCloudData can compare them with the cloud values.
	/// </summary>
	public static bool firstLaunch;
	public static float TotalCatchArchieScore;
	public static float TotalToxicityScore;

	/// <summary>
	/// Runs for every instance, including those XmlSerializer creates in Load and those made by
	/// ResetSave or GameDataManager, so each instance subscribes its own handlers to the service
	/// events.
	/// </summary>
	public GameData()
	{
		UnityService<GameCenterService>.Instance.OnAchievementsLoaded += OnAchievementsLoaded;
		UnityService<GameCenterService>.Instance.OnScoresLoaded += OnScoresLoaded;
	}

	/// <summary>
	/// Per-run results, also reused as the stored best result for each difficulty of each minigame
	/// in MiniGameBestData.LevelData.
	/// </summary>
	[Serializable]
	public class RunData
	{
		public bool Played;
		public bool Win;

		public int Coins;
		public int TotalScore;
		public int CoinScore;
		public float DistanceScore;
		public int DifficultyBonus;
		public int TimeBonus;
		public int Money;

		public bool HasLevelledUp;
		public int StarCount;

		public ScareCard ScareCardWon = ScareCard.NONE;

		public RunData()
		{
		}

		/// <summary>
		/// Folds another run into this stored best: each numeric field keeps the larger value, Win
		/// stays true once any merged run won, Played and HasLevelledUp take the incoming run's
		/// values, and ScareCardWon is left alone. For example, stored Coins 10 against incoming 7
		/// stays 10, while an incoming TotalScore of 900 over a stored 600 becomes 900.
		/// </summary>
		public void MergeBestData(RunData currentRunData)
		{
			Coins = Mathf.Max(Coins, currentRunData.Coins);
			CoinScore = Mathf.Max(CoinScore, currentRunData.CoinScore);
			DistanceScore = Mathf.Max(DistanceScore, currentRunData.DistanceScore);
			DifficultyBonus = Mathf.Max(DifficultyBonus, currentRunData.DifficultyBonus);
			TimeBonus = Mathf.Max(TimeBonus, currentRunData.TimeBonus);
			Money = Mathf.Max(Money, currentRunData.Money);
			StarCount = Mathf.Max(StarCount, currentRunData.StarCount);
			TotalScore = Mathf.Max(TotalScore, currentRunData.TotalScore);
	
			Played = currentRunData.Played;
			Win = this.Win || currentRunData.Win;
			HasLevelledUp = currentRunData.HasLevelledUp;
	
	
		  }
		}

  	/// <summary>
  	/// Lifetime player state; Coins and Money are spendable balances, while TotalCoins and
  	/// TotalMoney only grow through AddCoins and AddMoney. Once Init has padded the lists, they are
  	/// indexed by enum value: minigame, character and power-up type.
  	/// </summary>
  	[Serializable]
  	public  class PlayerData
	{
		public int TotalCoins;
		public int Coins;

		public int TotalMoney;
		public int Money;

		public int SecondChanceCount;

		public int LaunchCount;
		
		public int CurrentMovie;
		public GameManager.Characters CurrentCharacter;

		public List <int> MiniGamesUnlockDifficultyLevel;
		public List <MiniGameBestData> RunsBestData;
		public List<bool> CharacterLockStatus;

		public List<ScareCard>	 UnlockedScareCards;
		public List<ScareCard> NewUnlockedScareCards;
		public List<int> NewUnlockedCharacters;
		public List<string> NewUnlockedBoostLevel;
		public int NumberOfGamesSinceLastCard;

		/// <summary>
		/// Unlocked level per power-up type, indexed by (int)PowerupType, with -1 meaning none;
		/// IncreaseBoostItemLevel and AddScore write it.
		/// </summary>
		public List<int> BoostUnlockLevel;
		public bool HasNewCharacterUnlocked;
		public bool HasNewPowerUpUnlocked;
		public bool HasNewScareCardUnlocked;

		public float TotalCatchArchieScore;
		public float HighestCatchArchieScore;
		public int TotalFallOffOfArchie;
		public int TotalCatchArchieObstacleDodged;

		public float TotalToxicityScore;
		public float HighestToxicityScore;
		public int TotalToxicityLaneChanges;
		public int TotalToxicityUrchins;

		public PlayerData()
		{
		}

		/// <summary>
		/// Makes a new or just-deserialized object usable: null lists become empty, then each
		/// indexed list is padded up to its enum count without removing or overwriting entries.
		/// Older saves therefore gain defaults for newly added minigames, characters or power-ups.
		/// For example, a save with 3 minigame entries when Minigame.Count is 5 keeps those 3 and
		/// gains 2 locked ones.
		/// </summary>
		public void Init()
		{
			if (MiniGamesUnlockDifficultyLevel == null)
				MiniGamesUnlockDifficultyLevel = new List<int>();
			if (RunsBestData == null)
				RunsBestData = new List<MiniGameBestData>();
			if (CharacterLockStatus == null)
				CharacterLockStatus = new List<bool>();
			if (UnlockedScareCards == null)
				UnlockedScareCards = new List<ScareCard>();
			if (NewUnlockedScareCards == null)
				NewUnlockedScareCards = new List<ScareCard>();
			if (NewUnlockedBoostLevel == null)
				NewUnlockedBoostLevel = new List<string>();
			if (NewUnlockedCharacters == null)
				NewUnlockedCharacters = new List<int>();
			if (BoostUnlockLevel == null)
				BoostUnlockLevel = new List<int>();

			for (int i = 0; i < (int)GameManager.Minigame.Count; ++i)
			{
				if (MiniGamesUnlockDifficultyLevel.Count <= i)
					MiniGamesUnlockDifficultyLevel.Add(0);

				if (RunsBestData.Count <= i)
				{
					MiniGameBestData MiniGameBestData = new MiniGameBestData();
					// Only minigames 0 and 1 start unlocked, and only for entries created here,
					// not ones loaded from a save.
					MiniGameBestData.IsUnlocked = (i <= 1);

					RunsBestData.Add(MiniGameBestData);
				}

				// Called for loaded entries too, so their LevelData is also padded to
				// kNumDifficulty.
				RunsBestData[i].Init();
			}

			for (int i = 0; i < (int)GameManager.Characters.Count; ++i)
			{
				if (CharacterLockStatus.Count <= i)
					CharacterLockStatus.Add(i == 0);
			}

			for (int j = 0; j < (int)PowerupType.Count; j++)
			{
				if (BoostUnlockLevel.Count <= j)
					BoostUnlockLevel.Add(-1);
			}
		}

		/// <summary>
		/// Best results for one minigame, one RunData per difficulty index.
		/// </summary>
		[Serializable]
		public class MiniGameBestData
		{
			public List<RunData> LevelData;
			public bool IsUnlocked;

			public MiniGameBestData()
			{
			}

			/// <summary>
			/// Pads LevelData to GameManager.kNumDifficulty empty runs; extra stored entries are
			/// kept.
			/// </summary>
			public void Init()
			{
				if (LevelData == null)
					LevelData = new List<RunData>();

				for (int i = 0; i < GameManager.kNumDifficulty; ++i)
				{
					if (LevelData.Count <= i)
					{
						LevelData.Add(new RunData());
					}
				}
			}

			/// <summary>
			/// Sums TotalScore over every entry except LevelData[0]; totals 50, 100, 200 and 300
			/// return 600.
			/// </summary>
			public int GetTotalHighScore()
			{
				int score = 0;
				for (int i = 1; i < LevelData.Count; ++i)
				{
					score += LevelData[i].TotalScore;
				}
				return score;
			}

			/// <summary>
			/// Skips LevelData[0] as GetTotalHighScore does, summing StarCount instead.
			/// </summary>
			public int GetTotalStarCount()
			{
				int count = 0;
				for (int i = 1; i < LevelData.Count; ++i)
				{
					count += LevelData[i].StarCount;
				}
				return count;
			}

			/// <summary>
			/// Allows three stars per counted entry, so 4 entries give 9.
			/// </summary>
			public int GetMaximumStarCount()
			{
				return (LevelData.Count - 1) * 3;	// -1 for itemization level
			}
		}
	}

	/// <summary>
	/// Level is derived from CumulativeScore by RefreshLevel and stored so PlayerLevel can read it
	/// without recomputing.
	/// </summary>
	[Serializable]
	public class CharacterLevelProgression
	{
		public int Level;
		public long CumulativeScore;

		public CharacterLevelProgression()
		{
		}
	}

	[Serializable]
	public class PlayerPreferences
	{
		public bool RateMeAlreadyShowed;
		public bool PushNotificationPromptAlreadyShown;
		public bool ArePushNotificationsEnabled;

		public PlayerPreferences()
		{
		}
	}

	private static GameData _sInstance = null;
	/// <summary>
	/// Builds the singleton on first use: tries Load, falls back to a new object when there is no
	/// file or reading failed, and runs Init either way. Because Init increments LaunchCount, the
	/// first access in a session counts as one launch. Later accesses return the same object until
	/// ResetSave or a Load from UpdateLocalData replaces it.
	/// </summary>
	public static GameData Instance
	{
		get
		{
			if (_sInstance == null)
			{
				Load();
				if (_sInstance == null)
				{
					_sInstance = new GameData();
				}
				_sInstance.Init();
			}
			return _sInstance;
		}
	}

	public int PlayerLevel
	{
		get
		{
			// Reads the stored level, which changes only when RefreshLevel runs.
			return GetCurrentCharacterLevelProgression().Level;
		}
	}

	#region Public Methods

	/// <summary>
	/// Fills any null members, treats a zero LaunchCount as first launch, copies the lifetime Catch
	/// Archie and Toxicity totals into the static fields, and increments LaunchCount. When the
	/// count has just reached 1, it saves at once, which also runs the first cloud sync while
	/// firstLaunch is still true.
	/// </summary>
	public void Init()
	{
		CurrentPlayerData = CurrentPlayerData ?? new PlayerData();
		CurrentPlayerData.Init();

		CurrentRunData = CurrentRunData ?? new RunData();

		Preferences = Preferences ?? new PlayerPreferences();

		if (CurrentCharacterLevelProgression == null)
		{
			CurrentCharacterLevelProgression = new CharacterLevelProgression();
		}

		if (CurrentPlayerData.LaunchCount == 0) // If no value stored, this is the first launch
		{
			firstLaunch = true;
			TotalCatchArchieScore = CurrentPlayerData.TotalCatchArchieScore;
			TotalToxicityScore = CurrentPlayerData.TotalToxicityScore;
		}
		else// not the first launch
		{
			TotalCatchArchieScore = CurrentPlayerData.TotalCatchArchieScore;
			TotalToxicityScore = CurrentPlayerData.TotalToxicityScore;
			firstLaunch = false;
		}

		CurrentPlayerData.LaunchCount++;

		if (CurrentPlayerData.LaunchCount == 1)
			Save();
		}

	/// <summary>
	/// Replaces the singleton with a fresh object and runs Init; its LaunchCount reaching 1 makes
	/// Init call Save, so the reset state is written to disk and synced right away.
	/// </summary>
	public static void ResetSave()
	{
		_sInstance = new GameData();
		_sInstance.Init();
	}
	/// <summary>
	/// Does nothing before the singleton exists. FileMode.Create overwrites any earlier file, and
	/// XmlSerializer writes the public instance fields of GameData and its nested classes.
	/// </summary>
	public static void Save()
	{
		if(_sInstance == null)
			return;

		string path = Application.persistentDataPath + "/" + kSaveName;
		Debug.Log("Zalvono2 : GameData Save() path : " + path);
		try
		{
			//we need to send the instance of the class that contain all the var we want to save
			//we need to know what type it is
			XmlSerializer serializer = new XmlSerializer(typeof(GameData));
			using (FileStream writer = new FileStream(path, FileMode.Create))
			{
				serializer.Serialize(writer, _sInstance);
			}
		}
		catch (Exception e)
		{
			// A failed write skips the cloud sync below, which would run against whatever file is
			// on disk.
			Debug.LogException(e);
			return;
		}
		Debug.Log("Zalvono : GameData Save");
		// Instance is already set here, so this reads the current object instead of loading; the
		// static copies are refreshed because UpdateCloudData compares them with the cloud.
		TotalCatchArchieScore = GameData.Instance.CurrentPlayerData.TotalCatchArchieScore;
		TotalToxicityScore = GameData.Instance.CurrentPlayerData.TotalToxicityScore;
		// The sync may pull the cloud save and reload the singleton, so a GameData reference a
		// caller held before Save can stop matching Instance afterwards.
		UpdateCloudData();
	}

	/// <summary>
	/// Replaces _sInstance only when the file exists and deserializes; with no file, or after a
	/// logged read or parse error, the current instance stays. The loaded object is not run through
	/// Init here; the Instance getter does that when it is the caller.
	/// </summary>
	public static void Load()
	{
		string path = Application.persistentDataPath + "/" + kSaveName;
		try
		{
		if (File.Exists(path))
		{
			XmlSerializer serializer = new XmlSerializer(typeof(GameData));
			using (FileStream reader = new FileStream(Application.persistentDataPath + "/" + kSaveName, FileMode.Open))
			{
				_sInstance = serializer.Deserialize(reader) as GameData;
			}
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	/// <summary>
	/// Restores progress from stored achievement percentages by scaling each achievement's maximum,
	/// e.g. 37.5 percent of 200 rounds to 75. Each counter is only raised, never lowered;
	/// unrecognized achievements and unlisted types are ignored.
	/// </summary>
	public void OnAchievementsLoaded(List<GameCenterAchievement> achievements)
	{
		foreach(GameCenterAchievement achievement in achievements)
		{
			GameCenterData.AchievementType type;
			int maximum;
			if(UnityService<GameCenterService>.Instance.GetAchievementInfo(achievement.identifier, out type, out maximum))
			{
				float percentage = achievement.percentComplete / 100f;
				int total = Mathf.RoundToInt(percentage * maximum);

				switch(type)
				{
				case GameCenterData.AchievementType.Bazillionnaire:
					if(CurrentPlayerData.TotalCoins < total)
					{
						CurrentPlayerData.TotalCoins = total;
					}
					break;
				case GameCenterData.AchievementType.HesABiter:
					if(CurrentPlayerData.TotalFallOffOfArchie < total)
					{
						CurrentPlayerData.TotalFallOffOfArchie = total;
					}
					break;
				case GameCenterData.AchievementType.Quadzilla:
					if(CurrentPlayerData.TotalCatchArchieObstacleDodged < total)
					{
						CurrentPlayerData.TotalCatchArchieObstacleDodged = total;
					}
					break;
				case GameCenterData.AchievementType.TunnelTrundler:
					if(CurrentPlayerData.TotalToxicityLaneChanges < total)
					{
						CurrentPlayerData.TotalToxicityLaneChanges = total;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Same raise-only merge for leaderboard scores, with score.value truncated to int before
	/// comparing.
	/// </summary>
	public void OnScoresLoaded()
	{
		foreach(GameCenterScore score in UnityService<GameCenterService>.Instance.Scores)
		{
			GameCenterData.LeaderboardType type;
			if(UnityService<GameCenterService>.Instance.GetLeaderboardInfo(score.category, out type))
			{
				int value = (int)score.value;
				switch(type)
				{
				case GameCenterData.LeaderboardType.OverallCoinsEarned:
					if(CurrentPlayerData.TotalCoins < value)
					{
						CurrentPlayerData.TotalCoins = value;
					}
					break;
				case GameCenterData.LeaderboardType.CatchArchieScore:
					if(CurrentPlayerData.TotalCatchArchieScore < value)
					{
						CurrentPlayerData.TotalCatchArchieScore = value;
					}
					break;
				case GameCenterData.LeaderboardType.HighestCatchArchieStageScore:
					if(CurrentPlayerData.HighestCatchArchieScore < value)
					{
						CurrentPlayerData.HighestCatchArchieScore = value;
					}
					break;
				case GameCenterData.LeaderboardType.HighestToxicityChallengeStageScore:
					if(CurrentPlayerData.HighestToxicityScore < value)
					{
						CurrentPlayerData.HighestToxicityScore = value;
					}
					break;
				case GameCenterData.LeaderboardType.ToxicityChallengeScore:
					if(CurrentPlayerData.TotalToxicityScore < value)
					{
						CurrentPlayerData.TotalToxicityScore = value;
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Discards the current run's stats, including ScareCardWon, which goes back to NONE.
	/// </summary>
	public void ResetMinigameData()
	{
		CurrentRunData = new RunData();
	}

	public void AddDistanceScore(int distanceScore)
	{
		CurrentRunData.DistanceScore += distanceScore;
	}

	/// <summary>
	/// Credits both the spendable balance and the lifetime total, then reports the lifetime total
	/// to three coin achievements and the overall coins leaderboard on every call. With
	/// addToRunData false, only the player's balances change.
	/// </summary>
	public void AddCoins(int coins, bool addToRunData = true)
	{
		if (addToRunData) CurrentRunData.Coins += coins;
		CurrentPlayerData.Coins += coins;
		CurrentPlayerData.TotalCoins += coins;

		// check if the player has been has crossed achiev limit for 
		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.BigBucks, CurrentPlayerData.TotalCoins);
		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.Zillionnaire, CurrentPlayerData.TotalCoins);
		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.Bazillionnaire, CurrentPlayerData.TotalCoins);

		UnityService<GameCenterService>.Instance.ReportScore(GameCenterData.LeaderboardType.OverallCoinsEarned, CurrentPlayerData.TotalCoins);
	}

	/// <summary>
	/// Takes from the spendable balance only, clamped at zero, so spending 50 with 30 held leaves
	/// 0; TotalCoins is untouched, and callers that must refuse an unaffordable purchase need to
	/// check Coins first.
	/// </summary>
	public void SpendCoins(int coins)
	{
		CurrentPlayerData.Coins -= coins;
		CurrentPlayerData.Coins = Mathf.Max(CurrentPlayerData.Coins, 0);
	}

	/// <summary>
	/// Picks only while ScareCardWon is at or past ScareCard.COUNT; once a card in the range 0 to
	/// COUNT-1 is chosen for this run, later calls do nothing. The integer Random.Range excludes
	/// its upper bound, so every card is equally likely. An already owned card is still recorded as
	/// this run's win but is not added again to either unlocked list.
	/// </summary>
	public void AddRandomScareCard()
	{
		if (CurrentRunData.ScareCardWon >= ScareCard.COUNT)
		{
			//after Apes Together Strong pack, there will be 20 cards in total
			CurrentRunData.ScareCardWon = (ScareCard)UnityEngine.Random.Range(0, (int)ScareCard.COUNT);

			if (!CurrentPlayerData.UnlockedScareCards.Contains(CurrentRunData.ScareCardWon))
			{
				CurrentPlayerData.UnlockedScareCards.Add(CurrentRunData.ScareCardWon);
				// Keeps the unlocked list ordered by enum value after each insert.
				CurrentPlayerData.UnlockedScareCards.Sort();
				GameData.Instance.CurrentPlayerData.HasNewScareCardUnlocked = true;

				CurrentPlayerData.NewUnlockedScareCards.Add(CurrentRunData.ScareCardWon);
			}

			// Check if the player has crossed any achivement limit
			UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.ScareCollector, CurrentPlayerData.UnlockedScareCards.Count);
			UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.TechniqueIsFlawess, CurrentPlayerData.UnlockedScareCards.Count);
		}
	}

	/// <summary>
	/// Unlike AddCoins, reports nothing to GameCenterService.
	/// </summary>
	public void AddMoney(int money)
	{
		CurrentRunData.Money += money;

		CurrentPlayerData.Money += money;
		CurrentPlayerData.TotalMoney += money;
	}

	public void AddSecondChances(int secondChances)
	{
		CurrentPlayerData.SecondChanceCount += secondChances;
	}

	/// <summary>
	/// Adds one stage score to the lifetime total, mirrors it into the static copy for the next
	/// cloud sync, and reports the total truncated to long. The per-stage best is replaced and
	/// reported only when this single score beats it: scores 300 then 200 give a total of 500 and a
	/// best of 300.
	/// </summary>
	public void AddScoreToCatchArchie(float score)
	{
		CurrentPlayerData.TotalCatchArchieScore += score;
		TotalCatchArchieScore = CurrentPlayerData.TotalCatchArchieScore;
		UnityService<GameCenterService>.Instance.ReportScore(GameCenterData.LeaderboardType.CatchArchieScore, (long)CurrentPlayerData.TotalCatchArchieScore);

		if(score > CurrentPlayerData.HighestCatchArchieScore)
		{
			CurrentPlayerData.HighestCatchArchieScore = score;
			UnityService<GameCenterService>.Instance.ReportScore(GameCenterData.LeaderboardType.HighestCatchArchieStageScore, (long)score);
		}
	}

	/// <summary>
	/// Same as AddScoreToCatchArchie, using the Toxicity total, best and leaderboards.
	/// </summary>
	public void AddScoreToToxicity(float score)
	{
		CurrentPlayerData.TotalToxicityScore += score;
		TotalToxicityScore = CurrentPlayerData.TotalToxicityScore;
		UnityService<GameCenterService>.Instance.ReportScore(GameCenterData.LeaderboardType.ToxicityChallengeScore, (long)CurrentPlayerData.TotalToxicityScore);

		if(score > CurrentPlayerData.HighestToxicityScore)
		{
			CurrentPlayerData.HighestToxicityScore = score;
			UnityService<GameCenterService>.Instance.ReportScore(GameCenterData.LeaderboardType.HighestToxicityChallengeStageScore, (long)score);
		}
	}

	/// <summary>
	/// Adds score to the stored cumulative score and recomputes the level. levelBefore uses the
	/// same clamp as RefreshLevel, so any crossed level boundary counts as a level-up. A level-up
	/// flags the run, reports level achievements, counts unlocked boosts, flags a new character and
	/// may grant a free power-up level. The overall score leaderboard is reported on every call.
	/// </summary>
	public void AddScore(long score)
	{
		int levelBefore = Mathf.Min(GameManager.kMaxPlayerLevel, GameManager.GetLevelByCumulativeScore(GetCurrentCharacterLevelProgression().CumulativeScore));

		GetCurrentCharacterLevelProgression().CumulativeScore += score;
		RefreshLevel();

		int newLevel = GetCurrentCharacterLevelProgression().Level;
		if (newLevel != levelBefore)
		{
			CurrentRunData.HasLevelledUp = true;

			// Check if the player has crossed any achiev limit
			UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.Scare101, newLevel + 1);
			UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.Scare110, newLevel + 1);
			UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.Scare220, newLevel + 1);
			UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.Scare330, newLevel + 1);
			UnityService<GameCenterService>.Instance.ReportScore(GameCenterData.LeaderboardType.OverallLevel, newLevel);

			// Counts items whose first level has a positive unlock level strictly below the new
			// level: one unlocking at 3 counts once newLevel is 4, not at 3. Items with no levels,
			// or an unlock level of 0 or less, never count.
			int numBoostsUnlocked = 0;
			foreach(var json in AssetBundleJSONDataLoader<Store_Data>.Instance.TabBoosts.Items)
			{
				if(json.Levels.Count > 0 && json.Levels[0].UnlockLevel > 0)
				{
					if(newLevel > json.Levels[0].UnlockLevel)
					{
						numBoostsUnlocked++;
					}
				}
			}

			UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.CramSession, numBoostsUnlocked);

			GameManager.Characters unlockedCharacter = GameSettings_Data.GetUnlockedCharacterAtLevel(newLevel);
			// Characters.Count is treated as the no-character result.
			if (unlockedCharacter != GameManager.Characters.Count)
			{
				GameData.Instance.CurrentPlayerData.HasNewCharacterUnlocked = true;
			}

			UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.GoodAtRemembering, (newLevel >= GameSettings_Data.GetUnlockedLevelOfCharacter(GameManager.Characters.Squishie)) ? 1 : 0);

			PowerupType powerUpUnlocked;
			int powerUpLevel;
			ManagerSingleton<GameManager>.Instance.GetUnlockedPowerUpAtLevel(newLevel, out powerUpUnlocked, out powerUpLevel);
			// Only a power-up whose price at its unlock level is 0 is written here; this direct
			// write skips the raise-only check and achievement reports of IncreaseBoostItemLevel.
			if (powerUpUnlocked != PowerupType.None && ManagerSingleton<GameManager>.Instance.GetPowerUpPrice(powerUpUnlocked, powerUpLevel) == 0)
			{
				GameData.Instance.CurrentPlayerData.BoostUnlockLevel[(int)powerUpUnlocked] = powerUpLevel;
			}
		}

		UnityService<GameCenterService>.Instance.ReportScore(GameCenterData.LeaderboardType.OverallScore, GetCurrentCharacterLevelProgression().CumulativeScore);
	}

	/// <summary>
	/// Raises the stored level for a type but never lowers it, then counts, for each level j from 0
	/// to 5, how many types have reached at least j. Stored levels -1, 0 and 2 give counts 2, 1, 1,
	/// 0, 0, 0, so MULetterman gets 2 and ScareFrosh 1. A -1 entry adds nothing because the inner
	/// loop needs j &lt;= numLevels.
	/// </summary>
	public void IncreaseBoostItemLevel(PowerupType type, int level)
	{
		if (CurrentPlayerData.BoostUnlockLevel[(int)type] < level)
			CurrentPlayerData.BoostUnlockLevel[(int)type] = level;

		// Check how many power up levels have been unlocked
		int[] numPowerUpLevelsUnlocked = new int[6];
		for (int i = 0; i < CurrentPlayerData.BoostUnlockLevel.Count; ++i)
		{
			int numLevels = CurrentPlayerData.BoostUnlockLevel[i];
			// Levels above 5 stop at the array length instead of running past it.
			for (int j = 0; j <= numLevels && j < numPowerUpLevelsUnlocked.Length; ++j)
			{
				numPowerUpLevelsUnlocked[j]++;
			}
		}

		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.MULetterman, numPowerUpLevelsUnlocked[0]);
		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.ScareFrosh, numPowerUpLevelsUnlocked[1]);
	}

	public void IncreaseFallOffOfArchie()
	{
		CurrentPlayerData.TotalFallOffOfArchie++;
		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.HesABiter, CurrentPlayerData.TotalFallOffOfArchie);
	}

	/// <summary>
	/// A negative increase is ignored once the total is at zero or below; otherwise the adjusted
	/// total goes to both dodge achievements.
	/// </summary>
	public void IncreaseCatchArchieObstacleDodged(int increase)
	{
		if(CurrentPlayerData.TotalCatchArchieObstacleDodged <= 0 && increase < 0)
		{
			return;
		}

		CurrentPlayerData.TotalCatchArchieObstacleDodged += increase;
		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.QuickestInTheQuad, CurrentPlayerData.TotalCatchArchieObstacleDodged);
		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.Quadzilla, CurrentPlayerData.TotalCatchArchieObstacleDodged);
	}

	public void IncreaseToxicityLaneChange()
	{
		CurrentPlayerData.TotalToxicityLaneChanges++;
		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.ArtfulDodger, CurrentPlayerData.TotalToxicityLaneChanges);
		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.TunnelTrundler, CurrentPlayerData.TotalToxicityLaneChanges);
	}

	public void IncreaseToxicityUrchins()
	{
		CurrentPlayerData.TotalToxicityUrchins++;
		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.IWannaTouchEm, CurrentPlayerData.TotalToxicityUrchins);
	}

	/// <summary>
	/// Recomputes Level from CumulativeScore cast to int and capped at kMaxPlayerLevel; PlayerLevel
	/// and AddScore read the result.
	/// </summary>
	public void RefreshLevel()
	{
		GetCurrentCharacterLevelProgression().Level = Mathf.Min(GameManager.kMaxPlayerLevel, GameManager.GetLevelByCumulativeScore((int)GetCurrentCharacterLevelProgression().CumulativeScore));
	}

	/// <summary>
	/// Builds the total from its parts instead of reading TotalScore; the float sum is truncated,
	/// so 120.7 + 30 + 10 + 40 gives 200.
	/// </summary>
	public int GetMinigameTotalScore()
	{
		return (int)(CurrentRunData.DistanceScore + CurrentRunData.TimeBonus + CurrentRunData.DifficultyBonus + CurrentRunData.CoinScore);
	}

	public CharacterLevelProgression GetCurrentCharacterLevelProgression()
	{
		return CurrentCharacterLevelProgression;
	}

	/// <summary>
	/// Syncs only when GUIHelper reports a connection. It reads the saved XML as text, then takes
	/// the first matching branch: on first launch, an existing cloud save is pulled down.
	/// Otherwise, if the cloud holds a Catch Archie total, the side with higher totals wins.
	/// Otherwise a first launch pushes local data up, and any other case pulls the cloud copy.
	/// Because the first branch is checked before any score comparison, a fresh install takes an
	/// existing cloud save whatever its scores.
	/// </summary>
	public static void UpdateCloudData()
	{
		 Debug.Log("Zalvono2 : In  UpdateCloudData firstLaunch : " + firstLaunch + ", TotalCatchArchieScore :" + TotalCatchArchieScore + ", TotalToxicityScore: " + TotalToxicityScore);
	
		if (GUIHelper.CheckInternetAvailability(true))
		{
			// ReadLine with AppendLine rebuilds the file text with platform line endings, and that
			// text is what gets pushed as savegameData.
			StringBuilder dataBuilder = new StringBuilder();

			using (StreamReader reader = new StreamReader(Application.persistentDataPath + "/" + kSaveName))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					//read next line
					dataBuilder.AppendLine(line);
				}
			}
			string data = dataBuilder.ToString();
			using (AGSGameDataMap map = AGSWhispersyncClient.GetGameData())
			{
				if (map.GetLatestString("savegameData").IsSet() && firstLaunch)
				{
					Debug.Log("Zalvono2 : In  UpdateCloudData Call  UpdateLocalData: ");
					// Clearing firstLaunch keeps later saves this session out of this branch.
					firstLaunch = false;
					UpdateLocalData();
				}
				
				else if (map.GetLatestNumber("TotalCatchArchieScore").IsSet())
				{
					float cloudCAScore = (float)((AGSSyncableNumberElement)map.GetLatestNumber("TotalCatchArchieScore")).AsDouble();
					float cloudTCScore = (float)((AGSSyncableNumberElement)map.GetLatestNumber("TotalToxicityScore")).AsDouble();
					 Debug.Log("Zalvono2 : In  UpdateCloudData CA_highScore : " + cloudCAScore + "TC_highScore: " + cloudTCScore);
					// Local loses if either total trails the cloud: local 500 and 100 against
					// cloud 400 and 150 pulls the cloud save, since Toxicity is lower even though
					// Catch Archie is higher.
					if (TotalToxicityScore < cloudTCScore ||
				   TotalCatchArchieScore < cloudCAScore)
					{
						Debug.Log("Zalvono2 : In  UpdateCloudData TotalCatchArchieScore).IsSet() ");
						UpdateLocalData();
					}
					else
					{
						 Debug.Log("Zalvono2 : In  UpdateCloudData TotalCatchArchieScore).IsSet() else");
						// Local totals are at least as high on both, so both numbers and the whole
						// XML overwrite the cloud entries.
						map.GetLatestNumber("TotalCatchArchieScore").Set(GameData.TotalCatchArchieScore);
						map.GetLatestNumber("TotalToxicityScore").Set(GameData.TotalToxicityScore);
						map.GetLatestString("savegameData").Set(data);
					}
				}
				
				else if (firstLaunch)
				{

					// First launch with no cloud score seeds the cloud with local totals and XML.
					map.GetLatestNumber("TotalCatchArchieScore").Set(GameData.TotalCatchArchieScore);
					map.GetLatestNumber("TotalToxicityScore").Set(GameData.TotalToxicityScore);
					map.GetLatestString("savegameData").Set(data);
					Debug.Log("Zalvono2 : In  UpdateCloudData Firstime Play for the User");
					firstLaunch = false;
				}
				else
				{
					// Not a first launch and no cloud score, so whatever cloud save exists is
					// pulled.
					Debug.Log("Zalvono2 : In  UpdateCloudData last else");
					UpdateLocalData();
				}
			}
			Debug.Log("Zalvono2 : end  UpdateCloudData");
		}
		
	}

	/// <summary>
	/// Overwrites the local file with the cloud savegameData string, then reloads the singleton
	/// from disk with Load so the in-memory state matches.
	/// </summary>
	public static void UpdateLocalData()
	{
		string path = Application.persistentDataPath + "/" + kSaveName;
		Debug.Log("Zalvono2 : UpdateLocalData path: " + path);
		string data;

		// rewrite the current file in xml
		using (AGSGameDataMap map = AGSWhispersyncClient.GetGameData())
		{
			AGSSyncableString serializedData = map.GetLatestString("savegameData");
			if (serializedData.IsSet())
			{
				Debug.Log("Zalvono2 : UpdateLocalData path: internet connected");
				data = ((AGSSyncableStringElement)serializedData).GetValue().ToString();
				Debug.Log("Zalvono2 : UpdateLocalData " + data.Length);
				Debug.Log("Zalvono22 : UpdateLocalData =>>> " + PreTutorialMovieMenu.TutorialMovieExists(GameManager.CurrentMinigame));
				// Reads the in-memory singleton, before Load replaces it.
				if (GameData.Instance.CurrentPlayerData.LaunchCount == 1 && !PreTutorialMovieMenu.TutorialMovieExists(GameManager.CurrentMinigame))
				{
					Debug.Log("Zalvono22 : UpdateLocalData =>>>$$$ " + PreTutorialMovieMenu.TutorialMovieExists(GameManager.CurrentMinigame));

					//if tutorial is not played and launch test is set then lock sully,squestie and don
					data = data.Replace("Sulley", "Mike");
					data = data.Replace("Squishie", "Mike");
					data = data.Replace("Don", "Mike");
					
				}
				// Cloud strings of 1000 characters or fewer are never written, leaving the
				// existing file in place.
				if (data.Length > 1000)
				{
					try
					{
						// WriteAllText replaces the whole file; a failure is only logged.
						File.WriteAllText(path, data);
						Debug.Log("Zalvono2 : UpdateLocalData write Success");
					}
					catch (Exception)
					{
						Debug.Log("Zalvono2 : UpdateLocalData Failed to write");
					}
				}
			}
		}

		// Runs whether or not anything was written; the reloaded object is not run through Init.
		Load();
	}

	#endregion
}

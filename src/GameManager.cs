/*
 * Holds the game state shared across minigames and drives a run from start to exit. Much of the
 * state is static (chosen minigame, difficulty, success flag, a shared Chrono and the
 * scene-loading fields), so it outlives any one manager instance and survives scene loads, while
 * per-scene flags live on the singleton instance. StartGame picks the scene for CurrentMinigame
 * and loads it, either directly or from a loading-background bundle callback. EndGame records the
 * result, and the Return methods stop timing and audio through QuitGame before loading a menu
 * scene. Level thresholds, power-up unlock lookups against store data, scare-card spawn rolls,
 * localized names and share messages are also served from here.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GameManager : ManagerSingleton<GameManager> {
    #region Enum

    /// <summary>
    /// Order matters: the values index _minigameKeys and MiniGamesUnlockDifficultyLevel. Count is
    /// an end marker, not a playable minigame.
    /// </summary>
    public enum Minigame
    {
        ChaseArchie,
        ToxicityChallenge,
        AvoidTheParent,
        HideAndSneek,
        DontScareTheTeen,
        ScareSimulator,
        Count
    };

    /// <summary>
    /// The values index the three character name arrays below, which must stay in this order. Count
    /// marks the end and is what the name getters assert against.
    /// </summary>
    public enum Characters
    {
        Mike,
        Sulley,
        Squishie,
        Don,
        Count
    };

    #endregion

    #region Constants

    /// <summary>
    /// Number of difficulty steps. SelectedDifficulty is clamped to 0 through kNumDifficulty - 1,
    /// which is 0 to 30.
    /// </summary>
    public const int kNumDifficulty = 31;
    public const int kCoinScore = 550;
    public const int kScorePerDifficultyLevel = 5000;
    public const float kScorePerTimeLeft = 2000f;
    /// <summary>
    /// Exclusive upper bound for the level scan in GetNextUnlockablePowerUpAtLevel.
    /// </summary>
    public const int kMaxPlayerLevel = 34;
    
    /// <summary>
    /// When true, ConfirmEndTutorial returns to level selection instead of restarting the level.
    /// QuitGame clears it.
    /// </summary>
    public static bool sIsTutorialFromMenu;

    // Following Designer's table
    public static long[] ScoreToLevelUp = new long[] {
        60000, 165000, 170000, 180000, 220000, 230000, 240000, 250000, 350000, 455000, 570000, 695000, 830000, 975000, 1130000, 1295000, 1475000, 1665000, 
        1870000, 2090000, 2325000, 2575000, 2845000, 3130000, 3440000, 3675000, 3925000, 4195000, 4475000, 4575000, 4680000, 4780000, 4880000, 4985000, 
        5085000, 5185000, 5290000, 5390000, 5490000, 5595000, 5695000, 5800000, 5900000, 6000000, 6105000, 6205000, 6305000, 6410000, 6510000, 6550000,         
        6590000, 6630000, 6670000, 6715000, 6755000, 6795000, 6835000, 6875000, 6915000, 6955000, 7000000, 7040000, 7080000, 7120000, 7160000, 7200000, 
        7240000, 7280000, 7325000, 7365000, 7405000, 7445000, 7485000, 7525000, 7565000, 7610000, 7650000, 7690000, 7730000
    };

    #endregion

    #region Members

    /// <summary>
    /// Static, so the chosen minigame outlives the manager instance and is kept across scene loads.
    /// </summary>
    private static Minigame _currentMinigame = Minigame.ChaseArchie;
    
    public static Minigame CurrentMinigame
    {
        get { return _currentMinigame; }
        set { _currentMinigame = value; }
    }
            
    /// <summary>
    /// Localization keys in Minigame enum order. GetMinigameName reads this array using the enum
    /// value as the index.
    /// </summary>
    private static string[] _minigameKeys = {
        "MinigameNameCatchArchie",      // ChaseArchie
        "MinigameNameToxicity",         // ToxicityChallenge
        "MinigameNameAvoidTheParent",   // AvoidTheParent
        "MinigameNameHideAndSneak",     // HideAndSneek
        "MinigameNameDontScareTheTeen", // DontScareTheTeen
        "MinigameNameScareSimulator"    // ScareSimulator
    };

    /// <summary>
    /// Returns the localized text, not the key, so every analytics call in this class that passes
    /// it sends the translated name.
    /// </summary>
    public static string GetMinigameName(Minigame minigame)
    {
        string key = _minigameKeys[(int)minigame];
        return SellariaLocalization.Instance.GetValue(key);
    }

    // Character analytics
    private static string[] _analyticsCharacterNames = {
        "Mike",
        "Sulley",
        "Squishie",
        "Don"
    };

    /// <summary>
    /// Unlike the other name getters, this returns a fixed string that is not localized, so
    /// analytics values are the same in every language.
    /// </summary>
    public static string GetAnalyticsCharacterName(Characters character)
    {
        DebugTools.Assert((int)character < (int)Characters.Count, string.Format("GameManager GetCharacterName() Invalid Character {0}\n", character));
        
        return _analyticsCharacterNames[(int)character];
    }

    private static string[] _characterKeys = {
        "Character_Mike",
        "Character_Sulley",
        "Character_Squishie",
        "Character_Don"
    };

    public static string GetCharacterName(Characters character)
    {
        DebugTools.Assert((int)character < (int)Characters.Count, string.Format("GameManager GetCharacterName() Invalid Character {0}\n", character));

        string key = _characterKeys[(int)character];
        return SellariaLocalization.Instance.GetValue(key);
    }

    private static string[] _fullCharacterKeys = {
        "Character_MikeFull",
        "Character_SulleyFull",
        "Character_SquishieFull",
        "Character_DonFull"
    };

    /// <summary>
    /// Same lookup as GetCharacterName, but against the full-name keys.
    /// </summary>
    public static string GetFullCharacterName(Characters character)
    {
        DebugTools.Assert((int)character < (int)Characters.Count, string.Format("GameManager GetCharacterName() Invalid Character {0}\n", character));

        string key = _fullCharacterKeys[(int)character];
        return SellariaLocalization.Instance.GetValue(key);
    }

    /// <summary>
    /// Has no backing field here. Reads and writes go straight to the current player's data, so the
    /// selection follows whatever GameData holds.
    /// </summary>
    [SerializeField]
    public static Characters SelectedCharacter 
    {
        set
        {
            GameData.Instance.CurrentPlayerData.CurrentCharacter = value;
        }

        get
        {
            return GameData.Instance.CurrentPlayerData.CurrentCharacter;
        }
    }

    private static int _selectedDifficulty = 1;
    public static int SelectedDifficulty
    {
        get
        {
            return _selectedDifficulty;
        }
        set
        {
            // Clamped, so ConfirmEndTutorial's increment stays at 30 once at the top, and negative
            // values become 0.
            _selectedDifficulty = Mathf.Clamp(value, 0, kNumDifficulty - 1);
        }
    }


    private static bool _isMinigameSuccess = false;
    public static bool IsMinigameSuccess
    {
        get
        {
            return _isMinigameSuccess;
        }
        set
        {
            _isMinigameSuccess = value;
        }
    }
  
    /// <summary>
    /// Per instance, unlike the static success flag. EndGame sets it, and Reinit and Reload clear
    /// it.
    /// </summary>
    private bool _isGameEnd = false;
    public bool IsGameEnd
    {
        get { return _isGameEnd; }
        set { _isGameEnd = value; }
    }

    /// <summary>
    /// Times a run. It is reset and started in StartGame, advanced in Update while the game is not
    /// paused, and stopped in QuitGame, which sends its reading to analytics.
    /// </summary>
    private static Chrono _gameChrono = new Chrono();

    protected bool _isTutorialLevel = false;
    public bool IsTutorialLevel
    {
        get { return _isTutorialLevel; }
        set { _isTutorialLevel = value; }
    }

    bool _isLockedInput = false;
    public bool IsLockedInput
    {
        get { return _isLockedInput; }
        set { _isLockedInput = value; }
    }

    #endregion

    #region Initialization

    protected override void Awake()
    {
        base.Awake();
        QualityManager.Instantiate();
    }

    #endregion

    protected virtual void Update()
    {       
        // While paused the shared chrono is not advanced, so paused time is left out of the
        // duration reported on quit.
        if (GameFlowManager.IsPaused())
            return;

        _gameChrono.Update(Time.deltaTime);
    }

    #region Level & Score

    /// <summary>
    /// Sums the per-level increments below level. For level 2 that is 60000 + 165000 = 225000, and
    /// level 0 gives 0.
    /// </summary>
    public static long GetCumulativeScoreForLevel(int level)
    {
        long score = 0L;

        for (int i = 0; i < level; i++)
        {
            score += ScoreToLevelUp[i];
        }

        return score;
    }

    /// <summary>
    /// Subtracts increments until the remainder is no longer positive, and counts a level only when
    /// a subtraction leaves zero or more. For 100000: 100000 - 60000 = 40000 gives level 1, then
    /// 40000 - 165000 is negative, so the result stays 1. Exactly 60000 also gives 1, and 0 or less
    /// gives 0.
    /// </summary>
    public static int GetLevelByCumulativeScore(long cumulativeScore)
    {
        int level = 0;
        while (cumulativeScore > 0L)
        {
            cumulativeScore -= ScoreToLevelUp[level];

            if(cumulativeScore >= 0L)
                level++;
        }
        return level;
    }

    /// <summary>
    /// Walks the same increments and returns the leftover as a fraction of the next increment. For
    /// 100000 the remainder after level 1 is 40000, giving 40000 / 165000 ≈ 0.24. Exactly 60000
    /// gives 0.
    /// </summary>
    public static float GetPercentToNextLevelUp(long cumulativeScore)
    {
        int level = 0;
        
        while (cumulativeScore >= ScoreToLevelUp[level])
        {
            cumulativeScore -= ScoreToLevelUp[level];
            level++;
        }

        return (float)cumulativeScore / ScoreToLevelUp[level];
    }

    #endregion

    #region Game Control

    /// <summary>
    /// Set while StartGame waits on the loading-background bundle, so a further StartGame call
    /// returns before starting a second load. The bundle callback clears it.
    /// </summary>
    private static bool _isAlreadyLoading = false;
    /// <summary>
    /// Scene and loading-screen prefab chosen in StartGame and read later by
    /// OnLoadingBackgroundLoaded.
    /// </summary>
    private static string _loadSceneName = string.Empty;
    private static string _loadPrefabName = string.Empty;
    /// <summary>
    /// Allows one scare card per run. It is cleared when a card spawns and restored by Reinit, but
    /// not by Reload.
    /// </summary>
    protected bool _canSpawnScareCard = true;

    protected virtual void Reinit(bool isRestart)
    {
        _isGameEnd = false;
        _isMinigameSuccess = false;
        _canSpawnScareCard = true;
    }

    /// <summary>
    /// A lighter reset than Reinit: the scare-card allowance is left as it was.
    /// </summary>
    protected virtual void Reload()
    {             
        _isGameEnd = false;
        _isMinigameSuccess = false;
    }

    /// <summary>
    /// Logs a restart, then resets through Reload when mustReload is set and through Reinit(true)
    /// otherwise.
    /// </summary>
    public virtual void RestartLevel(bool mustReload = false)
    {
        AnalyticsEvent.SendGameAction(
                GameManager.GetMinigameName(GameManager.CurrentMinigame),
                "game_start",
                "restart",
                string.Empty,
                SelectedDifficulty);

        if (mustReload)
            Reload();
        else
            Reinit(true);
    }

    /// <summary>
    /// Audio is stopped and the run's scare card cleared before the loading guard, so both still
    /// happen on a repeated call that then returns early.
    /// </summary>
    public static void StartGame()
    {
        ManagerSingleton<AudioManager>.Instance.StopAllMusic();
        ManagerSingleton<AudioManager>.Instance.StopAllSounds();

        GameData.Instance.CurrentRunData.ScareCardWon = ScareCard.NONE;
        
        if (_isAlreadyLoading)
            return;

        _isAlreadyLoading = true;

        ManagerSingletonPlugins<SellariaIADManager>.Instance.DestroyBanner();

        AnalyticsEvent.SendGameAction(
                GameManager.GetMinigameName(GameManager.CurrentMinigame),
                "game_start",
                "NULL",
                string.Empty,
                SelectedDifficulty);

        // Restarted here so the time QuitGame reports covers only this run.
        _gameChrono.Reset();
        _gameChrono.Start();

        IsMinigameSuccess = false;

        switch (GameManager.CurrentMinigame)
        {
            // These two minigames load the shared loading-background bundle first. The scene load
            // happens in its callback, whether the bundle loads or fails.
            case Minigame.ChaseArchie:
                _loadSceneName = "ChaseArchie_GameplaySetup";
                _loadPrefabName = "LoadingScreen_ChaseArchie";
                UnityService<BundleDownloadManager>.Instance.LoadBundle("Image_Background_Loading", false, OnLoadingBackgroundLoaded, OnLoadingBackgroundLoadFailed, null);        
                break;
            case Minigame.ToxicityChallenge:
                _loadSceneName = "ToxicityChallenge_GameplaySetup";
                _loadPrefabName = "LoadingScreen_ToxicityChallenge";
                UnityService<BundleDownloadManager>.Instance.LoadBundle("Image_Background_Loading", false, OnLoadingBackgroundLoaded, OnLoadingBackgroundLoadFailed, null);
                break;
            // Loaded at once with no bundle step, so the loading flag is cleared immediately.
            case Minigame.AvoidTheParent:
                _isAlreadyLoading = false;
                GameFlowManager.LoadScene("AvoidTheParent", "LoadingScreen_AvoidTheParent");
                break;

            // Any other minigame only clears the flag; no scene load is started from here.
            default:
                _isAlreadyLoading = false;
                break;          
        }
    }

    /// <summary>
    /// Clears the loading guard and loads the scene stored by StartGame, then unloads the bundle
    /// when one was returned.
    /// </summary>
    private static void OnLoadingBackgroundLoaded(BundleInfo bundleInfo, object customData)
    {
        _isAlreadyLoading = false;
        GameFlowManager.LoadScene(_loadSceneName, _loadPrefabName);

        if(bundleInfo != null)
            bundleInfo.UnloadBundle(false);
    }

    /// <summary>
    /// A failure takes the same path as a success, so the game still starts without the background
    /// image.
    /// </summary>
    public static void OnLoadingBackgroundLoadFailed(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
    {
        OnLoadingBackgroundLoaded(bundleInfo, customData);
    }

    /// <summary>
    /// Shared exit step for the Return methods. It clears the tutorial-from-menu flag, stops the
    /// chrono before its time is sent, and stops all audio.
    /// </summary>
    private void QuitGame(bool unmuteSounds = false)
    {
        sIsTutorialFromMenu = false;

        _gameChrono.Stop();

        ManagerSingleton<AudioManager>.Instance.StopAllMusic();
        ManagerSingleton<AudioManager>.Instance.StopAllSounds();

        if (unmuteSounds)
            StartCoroutine(UnmuteSoundsAfterStop());
    
        AnalyticsEvent.SendTimingAction(GameManager.GetMinigameName(GameManager.CurrentMinigame), _gameChrono.GetTime());
    }
        
    /// <summary>
    /// Polls once per frame until no sound is playing, then sets the pause volume factor back to 1.
    /// </summary>
    private IEnumerator UnmuteSoundsAfterStop()
    {
        while(ManagerSingleton<AudioManager>.Instance.IsSoundPlaying())
            yield return false;

        ManagerSingleton<AudioManager>.Instance.VolumeFactorForPause = 1f;
    }

    public void ReturnToMenu(bool unmuteSounds = false)
    {                
        QuitGame(unmuteSounds);
        GameFlowManager.LoadScene("MainMenu", "LoadingScreen_Black");
    }

    public void ReturnToGameSelection(bool unmuteSounds = false)
    {
        QuitGame(unmuteSounds);
        GameFlowManager.LoadScene("GameSelection", "LoadingScreen_Black");
    }

    public void ReturnToStore(bool unmuteSounds = false)
    {
        QuitGame(unmuteSounds);
        GameFlowManager.LoadScene("Store", "LoadingScreen_Black");
    }

    public void ReturnToLevelSelection(bool unmuteSounds = false)
    {
        QuitGame(unmuteSounds);
        GameFlowManager.LoadScene("LevelSelection", "LoadingScreen_Black");
    }

    /// <summary>
    /// Counts this game toward the scare-card spacing rule before recording the result. On a win,
    /// the run's star count is sent to analytics.
    /// </summary>
    public virtual void EndGame(bool win)
    {
        GameData.Instance.CurrentPlayerData.NumberOfGamesSinceLastCard++;

        _isGameEnd = true;
        IsMinigameSuccess = win;

        if (win)
        {
            AnalyticsEvent.SendGameAction(
                GameManager.GetMinigameName(GameManager.CurrentMinigame),
                "success",
                "stars",
                GameData.Instance.CurrentRunData.StarCount.ToString(),
                SelectedDifficulty);
        }

        // After a level-up that unlocks no power-up, the player gets one extra second chance
        // instead.
        if (GameData.Instance.CurrentRunData.HasLevelledUp)
        {
            PowerupType powerupType = PowerupType.None;
            int collectableLevel = -1;

            ManagerSingleton<GameManager>.Instance.GetUnlockedPowerUpAtLevel(GameData.Instance.GetCurrentCharacterLevelProgression().Level, out powerupType, out collectableLevel);

            if (powerupType == PowerupType.None)
            {
                GameData.Instance.CurrentPlayerData.SecondChanceCount++;
            }
        }
    }

    #endregion

    #region World Object activation

    protected bool _isActivated = false;

    /// <summary>
    /// RegisterGameObject hides each object at once, and ActivateObjectNow shows them all together.
    /// ActivateObjectNow does not clear the list, so a later call activates every object registered
    /// so far.
    /// </summary>
    protected List<GameObject> _objectsToActivate = new List<GameObject>();
    protected void ActivateObjectNow()
    {
        foreach (GameObject obj in _objectsToActivate)
        {
            obj.SetActive(true);
        }
        _isActivated = true;
    }

    protected void RegisterGameObject(GameObject obj)
    {
        _objectsToActivate.Add(obj);
        obj.SetActive(false);
    }
    #endregion

    #region PowerUps

    /// <summary>
    /// Reads from store data the player level needed for a power-up level. Both the type and the
    /// level are used directly as indexes.
    /// </summary>
    public int GetPowerupUnlockLevel(PowerupType type, int powerupLevel)
    {
        return AssetBundleJSONDataLoader<Store_Data>.Instance.TabBoosts.Items[(int)type].Levels[powerupLevel].UnlockLevel;
    }

    /// <summary>
    /// Returns the index just before the first power-up level the player has not reached, or the
    /// last index when all are reached. With unlock levels 3, 7 and 12, player level 8 stops at 12
    /// and returns 1, level 2 returns -1, and level 20 returns 2.
    /// </summary>
    public int GetPowerupLevelForPlayerLevel(PowerupType type, int playerLevel)
    {
        int powerupLevelCount = AssetBundleJSONDataLoader<Store_Data>.Instance.TabBoosts.Items[(int) type].Levels.Count;

        for (int i = 0; i < powerupLevelCount; ++i)
        {
            if (playerLevel < GetPowerupUnlockLevel(type, i))
            {
                return i - 1;
            }
        }

        return powerupLevelCount - 1;
    }

    public int GetMaxPowerupLevel(PowerupType type)
    {
        return AssetBundleJSONDataLoader<Store_Data>.Instance.TabBoosts.Items[(int) type].Levels.Count - 1;
    }

    /// <summary>
    /// Scans items in list order, then each item's levels, and returns the first entry whose unlock
    /// level equals level exactly. The item's list index is cast to PowerupType, so the store list
    /// order must follow the enum. With no match the outputs are None and -1.
    /// </summary>
    public bool GetUnlockedPowerUpAtLevel(int level, out PowerupType powerupType, out int collectableLevel)
    {
        for (int i = 0; i < AssetBundleJSONDataLoader<Store_Data>.Instance.TabBoosts.Items.Count; ++i)
        {
            for (int j = 0; j < AssetBundleJSONDataLoader<Store_Data>.Instance.TabBoosts.Items[i].Levels.Count; ++j)
            {
                if (AssetBundleJSONDataLoader<Store_Data>.Instance.TabBoosts.Items[i].Levels[j].UnlockLevel == level)
                {
                    powerupType = (PowerupType)i;
                    collectableLevel = j;
                    return true;
                }
            }
        }

        powerupType = PowerupType.None;
        collectableLevel = -1;
        return false;
    }


    /// <summary>
    /// Matches items by TypeName against the enum's name rather than by index. Returns -1 when no
    /// item has that name.
    /// </summary>
    public float GetPowerUpPrice(PowerupType powerupType, int collectableLevel)
    {
        foreach (Store_Data.JSONTabBoost.JSONItem item in AssetBundleJSONDataLoader<Store_Data>.Instance.TabBoosts.Items)
        {
            if (item.TypeName == powerupType.ToString())
            {
                return item.Levels[collectableLevel].Price;
            }
        }

        return -1f;
    }

    /// <summary>
    /// Checks each player level from level up to kMaxPlayerLevel - 1 and returns the first power-up
    /// unlocked there. With no match, collectableLevel is 0, not the -1 that
    /// GetUnlockedPowerUpAtLevel gives.
    /// </summary>
    public bool GetNextUnlockablePowerUpAtLevel(int level, out PowerupType powerupType, out int collectableLevel)
    {
        for (int i = level; i < kMaxPlayerLevel; ++i)
        {
            if (GetUnlockedPowerUpAtLevel(i, out powerupType, out collectableLevel))
            {
                return true;
            }
        }

        powerupType = PowerupType.None;
        collectableLevel = 0;
        return false;
    }

    #endregion

    #region Social Message

    /// <summary>
    /// The key is the prefix plus the enum name, for example SocialMessageChaseArchie. The
    /// localized text is formatted with score as {0} and stage as {1}, and the link is appended
    /// after a space when it is present.
    /// </summary>
    public static string GetHighScoreMessage(Minigame minigame, int score, int stage, string link)
    {
        // ReSharper disable once RedundantAssignment
        bool hasNoUsableTranslation = false;
        string message = SellariaLocalization.Instance.GetValue("SocialMessage" + minigame, out hasNoUsableTranslation);
        message = string.Format(message, score, stage);

        if( !string.IsNullOrEmpty(link))
        {
            message += " " + link;
        }

        return message;
    }

    /// <summary>
    /// Same as GetHighScoreMessage, but with the TwitterSocialMessage keys.
    /// </summary>
    public static string GetShortHighScoreMessage(Minigame minigame, int score, int stage, string link)
    {
        // ReSharper disable once RedundantAssignment
        bool hasNoUsableTranslation = false; 
        string message = SellariaLocalization.Instance.GetValue("TwitterSocialMessage" + minigame, out hasNoUsableTranslation);
        message = string.Format(message, score, stage);

        if (!string.IsNullOrEmpty(link))
        {
            message += " " + link;
        }
        return message;
    }

    /// <summary>
    /// Only the minigame chooses the title key.
    /// </summary>
    public static string GetHighScoreMessageTitle(Minigame minigame, int score)
    {
        // ReSharper disable once RedundantAssignment
        bool hasNoUsableTranslation = false;
        return SellariaLocalization.Instance.GetValue("SocialTitle" + minigame, out hasNoUsableTranslation);
    }

    #endregion
   
    /// <summary>
    /// Mutes the SFX group first. A tutorial started from the menu then leaves to level selection.
    /// Otherwise difficulty 1 is marked unlocked for this minigame and saved, the difficulty is
    /// raised, and the level restarts with a full reload.
    /// </summary>
    public virtual void ConfirmEndTutorial()
    {
        ManagerSingleton<AudioManager>.Instance.GetAudioGroup("SFX").Volume = 0f;        

        if (sIsTutorialFromMenu)
        {
            ManagerSingleton<GameManager>.Instance.ReturnToLevelSelection();
        }
        else
        {
            GameData.Instance.CurrentPlayerData.MiniGamesUnlockDifficultyLevel[(int) CurrentMinigame] = 1;
            GameData.Save();
            SelectedDifficulty++;
            RestartLevel(mustReload: true);
        }
    }

    /// <summary>
    /// Decides whether a multi-collectable spawner becomes a scare card, using a percent chance.
    /// With no cards unlocked the chance is 101, above any Random.Range(0, 100) roll, so a card
    /// spawns whenever the per-run allowance permits. Otherwise no card appears if every card is
    /// unlocked, or, when no build override is set, if too few games have passed since the last
    /// card. A non-zero override replaces the chance.
    /// </summary>
    public bool RequestMultiCollectableSpawnerSpawn(ref CollectableType itemSubType)
    {
        float chance = AssetBundleJSONDataLoader<GameSettings_Data>.Instance.ScareCardAppearingChance;

        if (GameData.Instance.CurrentPlayerData.UnlockedScareCards.Count == 0)
        {
            chance = 101f;
        }
        else
        {
            if (BuildConfig_Data.Instance.OverrideScareCardAppearingChance == 0f
                && GameData.Instance.CurrentPlayerData.NumberOfGamesSinceLastCard <
                AssetBundleJSONDataLoader<GameSettings_Data>.Instance.NumberOfGamesMinimumBetweenScareCards)
            {
                return false;
            }

            if (GameData.Instance.CurrentPlayerData.UnlockedScareCards.Count == (int)ScareCard.COUNT)
                return false;

            if (BuildConfig_Data.Instance.OverrideScareCardAppearingChance != 0f)
            {
                chance = BuildConfig_Data.Instance.OverrideScareCardAppearingChance;
            }
        }

        // With chance 5, a roll of 3.2 spawns a card: it sets itemSubType, uses up the run's
        // allowance and restarts the games-since-last-card count.
        if (_canSpawnScareCard && UnityEngine.Random.Range(0f, 100f) < chance)
        {
            _canSpawnScareCard = false;
            itemSubType = CollectableType.ScareCard;
            GameData.Instance.CurrentPlayerData.NumberOfGamesSinceLastCard = 0;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Empty hooks for subclasses to override with the save-me flow.
    /// </summary>
    protected virtual void DeclineSaveMeOrTimeOut()
    {
    }

    protected virtual void AcceptSaveMe()
    {
    }

    public virtual void StartSaveMe()
    {
    }

    /// <summary>
    /// While paused, an open message popup is hidden, and it is shown again on resume.
    /// </summary>
    public virtual void OnGamePause(bool pause)
    {
        if (!MessagePopup.Instance.IsClosed)
            MessagePopup.Instance.gameObject.SetActive(!pause);
    }
}

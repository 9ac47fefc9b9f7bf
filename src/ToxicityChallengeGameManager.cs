/*
 * Runs one Toxicity Challenge run in Unity: it spawns the selected character, builds the track
 * generator and its pattern pools, then drives a state machine from the pre-game countdown through
 * play to a win, a fail and the end screen. Start launches DelayStart, which loads assets, sorts
 * patterns into _patternLists by type, reads per-zone distances, wires character, control and
 * controller, and then calls Reinit to reset the run. Update does nothing until DelayStart sets
 * _inited; after that, each frame it adds up distance per block left, advances the state through
 * UpdateGame, spawns blocks until the run length is covered, queues the end block and refreshes
 * the HUD. EndGame works out scores and stars, and the save-me popup can extend the clock once per
 * run.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using UnityEngine;

public class ToxicityChallengeGameManager : GameManager
{
	//================================================================================

	public const int kNumUrchinsOfEachTypeToPreload		= 35;
	/// <summary>
	/// Each count is added to an asset's preload amount once for every non-empty parameter of a
	/// spawnable pattern in PresortPatternLists: 35 per urchin entry, 30 per "Coins_X" entry and 1
	/// for any other name.
	/// </summary>
	public const int kNumCoinsOfEachTypeToPreload		= 30;
	public const int kNumCollectablesOfEachTypeToPreload= 1;

	private const int kNumBlocksToKeepBehindMC			= 1;
	public const int kScareCardValue					= 5;
	public const int kCoinMultiplierValue				= 2;

	//================================================================================

	#region Class : SpawnablePrefabPreloadList

	public class SpawnablePrefabPreloadList
	{
		public string SpawnablePath;
		public int NumberToPreload;

		public SpawnablePrefabPreloadList(string spawnablePath, int numberToPreload)
		{
			SpawnablePath = spawnablePath;
			NumberToPreload = numberToPreload;
		}
	}

	#endregion

	//================================================================================


	#region enum : GameState

	public enum GameState
	{
		/// <summary>
		/// UpdateGame dispatches on this. Reinit sets Preload, the preload timer leads to Starting
		/// and the start timer to InGame. EndGame sets Win or Fail, and both lead to EndScreenIn
		/// and then EndScreen. StartSaveMe enters SaveMe, and accepting returns to InGame.
		/// </summary>
		Preload = 0,
		Starting,
		InGame,
		SaveMe,
		Win,
		Fail,
		EndScreenIn,
		EndScreen
	}

	#endregion

	//--------------------------------------------------
	#region enum : EndGameType

	public enum EndGameType
	{
		/// <summary>
		/// Read by the hack block in Update to force a win, a clock fail or an urchin fail; Count
		/// is a sentinel, not a result.
		/// </summary>
		None = 0,
		Win,
		FailByClock,
		FailByUrchin,

		Count
	}
	
	#endregion

	//--------------------------------------------------
	#region enum : Zone

	public enum Zone
	{
		BigPath = 0,
		MediumPath,
		SmallPath,

		Count
	}

	#endregion

	//================================================================================
	#region serialized :

	[SerializeField]
	private ToxicityChallengeMC[]						_MCPrefabs;

	/// <summary>
	/// DelayStart instantiates this control and the controller prefab below, attaches the
	/// controller to the control and the control to the character.
	/// </summary>
	[SerializeField]
	private ToxicityChallengeMCControl					_MCControlPrefab;

	[SerializeField]
	private ToxicityChallengeMCController				_MCControllerPrefab;

	/// <summary>
	/// DelayStart sets this camera's Target to the character's animator transform and hands it the
	/// character.
	/// </summary>
	[SerializeField]
	private ToxicityChallengeCamera						_toxicityChallengeCamera;

	/// <summary>
	/// Built in DelayStart with one entry per zone, up to the shorter of the generator's
	/// environment list and the level data array. It is indexed by environment id minus one, not by
	/// position in EnvironnementIndexes.
	/// </summary>
	private float[]										_distanceToTravelPerZone;

	/// <summary>
	/// Position in PathElementsObjects of the block the character is placed on in Reinit.
	/// </summary>
	[SerializeField]
	private int											_startPathIndex				= 0;
	/// <summary>
	/// MustSpawnNextBlock asks for a new block once the character stands on one of this many last
	/// blocks; with 10 blocks and the default 5, reaching index 5 triggers a spawn.
	/// </summary>
	[SerializeField]
	private int											_lastBlockReverseIndex		= 5;

	/// <summary>
	/// Assigned to both the current and the target lane of the control in DelayStart, so the run
	/// starts with no lane change pending.
	/// </summary>
	[SerializeField]
	private ToxicityChallengeMCController.eLanes		_startLane;

	/// <summary>
	/// Spline distance on the final block past which UpdateEndGameWin sets the Win flag;
	/// EndSequenceStartBreakingDistance returns it unchanged.
	/// </summary>
	[SerializeField]
	private float										_endWinStartBreakingDistance	= 0.0f;

	/// <summary>
	/// Replaced in DelayStart with the component on the new generator when no TrackGenerator
	/// existed yet.
	/// </summary>
	[SerializeField]
	private TrackGeneratorData_TC						_trackGeneratorData;

	[SerializeField]
	private string[]									_urchinResourcePaths		= null;

	[SerializeField]
	private string[]									_collectableResourcePaths	= null;

	/// <summary>
	/// Optional; when set, DelayStart instantiates it and preloads the regular, start and end path
	/// component prefabs.
	/// </summary>
	[SerializeField]
	private TrackGeneratorGraphicPreloader				_graphicsPreloaderPrefab;

	#endregion
	//================================================================================

	#region non serialized :

	private int[]										_powerupProbabilities = new int[] {100, 100, 100, 100, 100, 100, 0};
	/// <summary>
	/// This array and _powerupProbabilities above are both indexed by the integer value of a
	/// CollectableType. The probabilities are roll weights, and each timer is a cooldown:
	/// CheckConditionToDisableItemType excludes a type while its timer ratio is below 1. Every
	/// successful spawn request restarts all the timers, and UpdatePowerupTimers advances them on
	/// each frame that reaches spawning.
	/// </summary>
	private GameTimer[]									_powerupTimers = new GameTimer[] {new GameTimer(15.0f), new GameTimer(15.0f), new GameTimer(15.0f), new GameTimer(15.0f), new GameTimer(15.0f), new GameTimer(15.0f), new GameTimer(0.0f) };

	// Second Chance
	public bool											IsDebugPatternActivated = false;
	/// <summary>
	/// Set when the save-me popup is shown; CanUseSaveMe then refuses further offers until Reinit
	/// clears it.
	/// </summary>
	private bool										_secondChancePopupHasAppeared	= false;
	/// <summary>
	/// Set on acceptance; EndGame then scales the time bonus by the second-chance multiplier.
	/// </summary>
	private bool										_hasUsedSecondChanceThisRun		= false;
	/// <summary>
	/// Set once the end block has been queued, so Update queues it only one time per run.
	/// </summary>
	public bool											NeedToSpawnEndBlock				= false;
	/// <summary>
	/// The character's spline distance on its start block at Reinit. It is subtracted from spawned
	/// and travelled lengths so that progress is measured from the real starting point.
	/// </summary>
	private float										_initialDistanceOffset			= 0.0f;
	/// <summary>
	/// Middle-lane length of track laid ahead of the start point, grown by every spawned block. It
	/// is compared with _distanceToTravel to pick the zone and to decide when to queue the end
	/// block.
	/// </summary>
	private float										_distanceBlocksSpawned			= 0.0f;
	/// <summary>
	/// Total run length: the sum of all zone distances, or, in the tutorial, of the blocks present
	/// at Reinit.
	/// </summary>
	private float										_distanceToTravel				= 0.0f;
	/// <summary>
	/// Sum of the middle-lane lengths of the blocks the character has already left, added in Update
	/// when its current block changes.
	/// </summary>
	private float										_distanceTravelled				= 0.0f;
	/// <summary>
	/// Block the character was on at the last check in Update, used to detect a block change.
	/// </summary>
	private PathComponent								_lastMCBlock					= null;
	/// <summary>
	/// Position in EnvironnementIndexes, not an environment id; the id is read from that list when
	/// needed.
	/// </summary>
	private int											_currentZoneIndex;

	/// <summary>
	/// These durations are defaults: Reinit restarts _gameTimer with the level's GameTime, and the
	/// preload and start timers gate the Preload and Starting states.
	/// </summary>
	private GameTimer									_gameTimer							= new GameTimer(10.0f);
	private GameTimer									_preloadTimer						= new GameTimer(4.0f);
	private GameTimer									_startTimer							= new GameTimer(4.0f);
	private GameTimer									_deadTimer							= new GameTimer(5.0f);
	private GameTimer									_saveMeTimer						= new GameTimer(3.0f);

	/// <summary>
	/// Taken from the same GameObject in Awake; an assert reports when it is missing.
	/// </summary>
	private TCPatterns									_patterns;
	/// <summary>
	/// Maps a pattern type key to its candidate patterns. PresortPatternLists fills it, and
	/// GetAvailablePatternOfType draws from it at random.
	/// </summary>
	private Dictionary<string, List<TCPatterns.Pattern>>	_patternLists;

	private ToxicityChallengeMCControl					_MCControl;
	private ToxicityChallengeMCController				_mainCharacterController;
	private ToxicityChallengeMC							_mainCharacter;

	/// <summary>
	/// Set in DelayStart once character, control and controller are wired. It gates Update and is
	/// the answer to the loading screen's completion check.
	/// </summary>
	private bool										_inited							= false;
	/// <summary>
	/// Running sum, maintained by ChangeBlockCallBack, of the lengths of the blocks left, measured
	/// on the character's own spline type; it is reset when the old block is null.
	/// </summary>
	private float										_ranDistance					= 0.0f;
	private GameState									_gameState;

	/// <summary>
	/// Set by EndCallBack and by EndGame in the tutorial. While set, Update stops spawning and
	/// instead ends the game once the character reaches the last block.
	/// </summary>
	public bool											StopSpawningBlocks				= false;
	/// <summary>
	/// Set when the win sequence completes or a hacked win is forced; it selects the victory or
	/// fail jingle on the end screen and keeps the win sound from playing twice.
	/// </summary>
	private bool										_win							= false;

	private TrackGeneratorGraphicPreloader				_graphicsPreloader;
	#endregion
	//================================================================================

	#region hacks

	public bool											HackEndGame						= false;
	/// <summary>
	/// Debug switches: HackEndGame asks for an ending of HackEndType, and HackingEndGame marks the
	/// request as consumed so it is applied only once.
	/// </summary>
	public EndGameType									HackEndType						= EndGameType.None;
	public bool											HackingEndGame					= false;
	public bool											HackInvincibility				= false;
	public int											HackDifficultyValue				= 1;
	public int											HackLevelValue					= 1;
	public int											HackCharacterValue				= 1;

	public int											DebugCurrentDifficulty			= 0;

	public bool											UseHackDifficultyValue			= false;
	public bool											UseHackLevelValue				= false;
	public bool											UseHackCharacterValue			= false;
	#endregion
	//================================================================================

	public ToxicityChallengeMC GetMainCharacter()
	{
		return _mainCharacter;
	}

	public ToxicityChallengeMCController GetMainCharacterController()
	{
		return _mainCharacterController;
	}

	//====================================================
	// Accesors

	//----------------------------------------------------

	public static ToxicityChallengeGameManager Instance
	{
		// Casts the shared GameManager singleton with as, so the result is null when the active
		// manager is another subclass.
		get { return ManagerSingleton<GameManager>.Instance as ToxicityChallengeGameManager; }
	}

	//----------------------------------------------------

	public ToxicityChallengeMCControl po_MCControlPrefab
	{
		get { return _MCControlPrefab; }
	}
	
	//----------------------------------------------------

	public ToxicityChallengeMCController po_MCControllerPrefab
	{
		get { return _MCControllerPrefab; }
	}

	//----------------------------------------------------

	public ToxicityChallengeCamera po_ToxicityChallengeCamera
	{
		get { return _toxicityChallengeCamera; }
	}	

	//----------------------------------------------------

	public TCPatterns Patterns
	{
		get { return _patterns; }
	}

	//----------------------------------------------------

	public bool IsGameStarted
	{
		// True once the pre-game countdown has run out; Reinit restarts that timer.
		get { return _startTimer.IsFinished(); }
	}

	//----------------------------------------------------

	public bool IsGameFinishedOrFinishing
	{
		get { return _gameState == GameState.Starting || _gameState == GameState.Win || _gameState == GameState.EndScreen || _gameState == GameState.EndScreenIn; }
	}

	//----------------------------------------------------

	public bool IsGameFinishing
	{
		// MustSpawnNextBlock uses this together with the generator's finished state to stop
		// spawning.
		get { return _gameState == GameState.Starting || _gameState == GameState.Win; }
	}

	//----------------------------------------------------

	public TrackGeneratorData_TC.ZoneData GetCurrentZoneData()
	{
		// _currentZoneIndex is a position in EnvironnementIndexes and is used directly here as the
		// index into EnvironementProperties.
		return TrackGeneratorData.EnvironementProperties[_currentZoneIndex];
	}

	//----------------------------------------------------

	public TrackGeneratorData_TC			TrackGeneratorData			{ get { return _trackGeneratorData; } }
	public string[]							UrchinResourcePaths			{ get { return _urchinResourcePaths; } }
	public string[]							CollectableResourcePaths	{ get { return _collectableResourcePaths; } }
	#region Constructors
	/// <summary>
	/// Creates the game UI before base.Awake, disables pausing until Reinit enables it, and
	/// registers static hooks: the multi-collectable spawn request, the collectable-active check
	/// and the two loading-screen callbacks. OnDestroy removes the same hooks.
	/// </summary>
	protected override void Awake()
	{

		Instantiate(Resources.Load("UIWindow/TC_GameUI"));
		base.Awake();
		ManagerSingleton<TC_HUDData>.Instance.IsPauseEnabled = false;
		_patterns = GetComponent<TCPatterns>();
		DebugTools.Assert(_patterns != null, string.Format("ToxicityChallengeGameManager {0} has no _patterns\n", DebugTools.GetHierarchy(gameObject)));
		MultiCollectableSpawner.CanSpawnRequest += RequestMultiCollectableSpawnerSpawn;
		Collectable.CollectablesActiveDelegate = CollectablesShouldBeActive;
        // Each loading-screen callback is subscribed only when it has no handler yet, so another
        // handler that is already set is left in place.
        if (NGUILoadingScreen.CallbackLoadingScreenDissapear == null)
        {
            NGUILoadingScreen.CallbackLoadingScreenDissapear += OnLoadingScreenDissapear;
        }
		
		if (NGUILoadingScreen.CallbackCheckIfLoadingComplete == null)
        {
            NGUILoadingScreen.CallbackCheckIfLoadingComplete += CheckIfLoadingComplete;
        }
    }

	//----------------------------------------------------

	protected void Start()
	{
		// Difficulty 0 is treated as the tutorial, which has no clock, no urchin gauge and no
		// save-me.
		IsTutorialLevel = (GameManager.SelectedDifficulty == 0);

		// The prefab is chosen by the selected character's integer value, so the order of
		// _MCPrefabs must follow that value.
		_mainCharacter = GameObject.Instantiate(_MCPrefabs[(int)GameManager.SelectedCharacter]) as ToxicityChallengeMC;
		RegisterGameObject(_mainCharacter.gameObject);
		RegisterGameObject(ToxicityChallengeCamera.Instance.gameObject);
		BecomeTransparentWhenBehindMC.sCameraTransform = ToxicityChallengeCamera.Instance.transform;
		BecomeTransparentWhenBehindMC.sMainCharacterTransform = _mainCharacter.transform;
		_mainCharacter.SetKinematic(true);
		// The rest of the setup waits on asset loading over several frames; Update returns early
		// until it sets _inited.
		StartCoroutine(DelayStart());
	}

	/// <summary>
	/// Clears every static hook that Awake and Start set, so later code does not reach into this
	/// destroyed manager.
	/// </summary>
	private void OnDestroy()
	{
		MultiCollectableSpawner.CanSpawnRequest -= RequestMultiCollectableSpawnerSpawn;
		BecomeTransparentWhenBehindMC.sCameraTransform = null;
		BecomeTransparentWhenBehindMC.sMainCharacterTransform = null;
		Collectable.CollectablesActiveDelegate = null;
        NGUILoadingScreen.CallbackLoadingScreenDissapear -= OnLoadingScreenDissapear;
        NGUILoadingScreen.CallbackCheckIfLoadingComplete -= CheckIfLoadingComplete;
    }

    /// <summary>
    /// Called by the character's spline follower on a block change. A null old block marks a fresh
    /// start and resets the sum; otherwise the full length of the old block on the character's
    /// spline type is added.
    /// </summary>
    public void ChangeBlockCallBack( PathComponent oldPathComponent, PathComponent newPathComponent )
    {
        if (oldPathComponent == null)
        {
            _ranDistance = 0.0f;
        }
        else
        {
            _ranDistance += oldPathComponent.GetSpline(_mainCharacter.SplineFollowerData.SplineType, true).GetMaxSplineDistance();
        }
    }

    /// <summary>
    /// Polled by the loading screen; it stays false until DelayStart has wired the character.
    /// </summary>
    public bool CheckIfLoadingComplete()
    {
        return _inited;
    }

    /// <summary>
    /// The steps are ordered: the generator must exist before assets load, its preload must finish
    /// before patterns are sorted, and InitLevel and the zone distances must be ready before Reinit
    /// reads them.
    /// </summary>
    IEnumerator DelayStart()
    {
	    if (!ManagerSingleton<TrackGenerator>.IsValid())
	    {
		    // The generator prefab path ends with the difficulty number; a new one is made only
		    // when no generator exists.
		    TrackGenerator prefab = Resources.Load("TrackGenerator/TC_TrackGenerator" + GameManager.SelectedDifficulty, typeof(TrackGenerator)) as TrackGenerator;
		    Instantiate(prefab);
		    _trackGeneratorData = ManagerSingleton<TrackGenerator>.Instance.gameObject.GetComponent<TrackGeneratorData_TC>();
	    }

	    ManagerSingleton<AssetsSceneManager>.Instance.Load();
	    // Polls once per frame until the asset scene manager reports that it has finished.
	    while (!ManagerSingleton<AssetsSceneManager>.Instance.IsFinished)
	    {
		    yield return null;
	    }
		
	    ManagerSingleton<TrackGenerator>.Instance.EndCallBack += this.EndCallBack;
	    ManagerSingleton<TrackGenerator>.Instance.IsLoadedFromResources = true;
	    // The preload enumerator is stepped by hand, one step per frame, inside this coroutine
	    // rather than started as a separate one.
	    IEnumerator enumerator = ManagerSingleton<TrackGenerator>.Instance.PreloadLevel(false);
	    while (enumerator.MoveNext())
	    {
		    yield return null;
	    }

	    // Values yielded by the pattern sort are passed on to Unity, so the nested waits it
	    // yields, such as bundle dependency coroutines, are honoured.
	    IEnumerator patternList = PresortPatternLists();
	    while (patternList.MoveNext())
	    {
		    yield return patternList.Current;
	    }
		
        // Builds the first level from the environment at zone position _currentZoneIndex, which is
        // 0 on the first start.
        ManagerSingleton<TrackGenerator>.Instance.InitLevel(ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes[_currentZoneIndex], 0);

		// Example: 3 environments and a data array of 4 entries give 3 zones, filled from the
		// first 3 entries.
		int numberOfZones = Mathf.Min(ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes.Count, AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TCLevelDatas[GameManager.SelectedDifficulty].DistanceToTravelPerZone.Length);
		_distanceToTravelPerZone = new float[numberOfZones];
		for (int i = 0; i < numberOfZones; i++)
		{
			if(i < numberOfZones)
			{
				_distanceToTravelPerZone[i] = AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TCLevelDatas[GameManager.SelectedDifficulty].DistanceToTravelPerZone[i];
			}
			else
			{
				Debug.Log("THIS SHOULD NOT HAPPEN!\n");
				_distanceToTravelPerZone[i] = 300.0f;
			}
		}

        // Waits until the character has an Animator, whose transform becomes the camera target
        // below.
        while (_mainCharacter.Animator == null)
        {
            yield return null;
        }

        _mainCharacterController = Instantiate(po_MCControllerPrefab) as ToxicityChallengeMCController;
        _MCControl = Instantiate(po_MCControlPrefab) as ToxicityChallengeMCControl;
        _mainCharacterController.AttachToControl(_MCControl);
        _MCControl.AttachToControlledObject(_mainCharacter);
        po_ToxicityChallengeCamera.Target = _mainCharacter.Animator.transform;
	    po_ToxicityChallengeCamera.MC = _mainCharacter;
		_MCControl.pe_CurrentLane = _startLane;
		_MCControl.pe_TargetLane = _startLane;
		// Hooks the block-change tally kept in _ranDistance.
		_mainCharacter.SplineFollowerData.ChangeBlockCallBack += ChangeBlockCallBack;
        // From here Update runs and the loading screen may report completion.
        _inited = true;

	    if (_graphicsPreloaderPrefab != null)
	    {
		    _graphicsPreloader = Instantiate(_graphicsPreloaderPrefab) as TrackGeneratorGraphicPreloader;
			_graphicsPreloader.PreloadPathComponents(ManagerSingleton<TrackGenerator>.Instance.PathComponentPrefabs);
			_graphicsPreloader.PreloadPathComponents(ManagerSingleton<TrackGenerator>.Instance.StartPathComponentPrefabs);
			_graphicsPreloader.PreloadPathComponents(ManagerSingleton<TrackGenerator>.Instance.EndPathComponentPrefabs);
	    }

        // isRestart is false, so the level built above is kept rather than rebuilt.
        Reinit (false);
    }

	#endregion
	//====================================================

	protected override void Reinit( bool isRestart )
	{
		// Resets all per-run state. On a restart it first rebuilds the level from the first
		// environment, because the start block and the distances below read the new
		// PathElementsObjects.
		base.Reinit( isRestart );
		_mainCharacterController.enabled = true;

        HackEndGame			= false;
		HackEndType			= EndGameType.None;
		HackingEndGame		= false;
		NeedToSpawnEndBlock = false;
	    StopSpawningBlocks = false;

        // The cumulative score is stored for the tally screen before the minigame data is reset.
        CA_TallyScreen.sLastTotalPoints = GameData.Instance.GetCurrentCharacterLevelProgression().CumulativeScore;
        GameData.Instance.ResetMinigameData();

        if (isRestart)
		    ManagerSingleton<TrackGenerator>.Instance.InitLevel(ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes[0], 0);

		_mainCharacter.TopSpeed = AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TCLevelDatas[GameManager.SelectedDifficulty].MainCharacterTopSpeed;

        if(!IsTutorialLevel)
            MessagePopup.ShowPopup("CA_Message_Stage", null, new object[] { GameManager.SelectedDifficulty});

		ManagerSingleton<TC_HUDData>.Instance.IsPauseEnabled = true;
        // The game clock comes from the level data for the selected difficulty.
        _gameTimer.Restart(GetGameTime());
        _startTimer.Restart();
        _preloadTimer.Restart(-1);
		_mainCharacter.Animator.SetBool("Ride", false);
		_mainCharacter.SetColliderType(ToxicityChallengeMC.ColliderType.Normal);
		// The character is placed at distance 0 of the start block on the middle lane spline, then
		// turned to face the point that GetNextPosition(13) returns and moved onto it.
		_mainCharacter.SplineFollowerData.Init(SplineType.eToxicityChallengeLane_03, GetStartingBlockMC(), 0.0f);
        Vector3 pos = _mainCharacter.SplineFollowerData.GetCurrentPosition();
		Vector3 nextPoint = _mainCharacter.SplineFollowerData.GetNextPosition( 13.0f );
        _mainCharacter.SetRotation( Quaternion.LookRotation( nextPoint - pos ) );
		_mainCharacter.SetPosition( nextPoint );

		_MCControl.Init();
		_mainCharacterController.Control.Reset();
		_mainCharacterController.Control.RestartStateMachine();

		// The state is set after the controls are reset, so the first UpdateGame runs the preload
		// countdown.
		_gameState = GameState.Preload;
		UpdateHUD( _startTimer.GetTimeLeft());
		ToxicityChallengeCamera.Instance.StartGame();

		ActivateObjectNow();

		// HUD
		ManagerSingleton<TC_HUDData>.Instance.IsStartTimerObjectVisible = false;
		ManagerSingleton<TC_HUDData>.Instance.IsUrchinGaugeVisible = false;
		ManagerSingleton<TC_HUDData>.Instance.UrchinCount = 0;
		ManagerSingleton<TC_HUDData>.Instance.ClockStarted = false;
		ManagerSingleton<TC_HUDData>.Instance.IsGameTimerVisible = false;

		if (IsTutorialLevel)
			TC_TutorialManager.Instance.StartTutorial ();

		// Second Chance
		_secondChancePopupHasAppeared			= false;
		_hasUsedSecondChanceThisRun				= false;

		_currentZoneIndex						= 0;

		// Example: a start spline distance of 4 and initial blocks totalling 100 give
		// _distanceBlocksSpawned 96; with zones of 300 and 200, _distanceToTravel is 500.
		_initialDistanceOffset					= _mainCharacter.SplineFollowerData.SplineDistance;
		_distanceTravelled						= 0.0f;
		_distanceBlocksSpawned					= GetFirstBlocksSplineLength() - _initialDistanceOffset;
		// An index of -1 asks for all zones; see GetDistanceReachForNextZoneIndex.
		_distanceToTravel						= GetDistanceReachForNextZoneIndex(-1);
		_lastMCBlock							= _mainCharacter.SplineFollowerData.GetPath();

		ManagerSingleton<TC_HUDData>.Instance.TrackProgressionRatio = 0.0f;
	}

	/// <summary>
	/// Starts the game music once, then unsubscribes, so later loading screens don't restart it.
	/// </summary>
	public void OnLoadingScreenDissapear()
	{
		ManagerSingleton<AudioManager>.Instance.PlayMusic("Music.Game.Toxicity.MU_MonsU_Toxicity", 1.5f);
        NGUILoadingScreen.CallbackLoadingScreenDissapear -= OnLoadingScreenDissapear;
    }

    //--------------------------------------------------
    public override void RestartLevel(bool mustReload = false)
    {
		// After the base restart, GameManager.StartGame is called to begin a new run.
		base.RestartLevel(mustReload);
	    GameManager.StartGame();
    }

    //----------------------------------------------------

    IEnumerator PresortPatternLists()
    {
	    // Builds _patternLists in several passes. Start-block patterns are keyed by the second
	    // underscore-separated word of the level name. Resource and spawnable patterns are keyed
	    // by the text before the separator in each parameter, and any spawnable asset not yet in
	    // AssetsDatas is loaded between those passes. A pattern is added once per non-empty
	    // parameter, so two parameters with the same key file it twice.
	    _patternLists = new Dictionary<string, List<TCPatterns.Pattern>>();

	    foreach (PathComponent p in ManagerSingleton<TrackGenerator>.Instance.StartPathComponentPrefabs)
	    {
		    string name		= LevelConst.GetStartLevelName(p);
		    string[] words	= name.Split('_');
		    // A name such as A_B_C gives the key B; a name without an underscore makes words[1]
		    // throw.
		    string type		= words[1];

		    List<TCPatterns.Pattern> l;
		    if (!_patternLists.TryGetValue(type, out l))
		    {
			    l = new List<TCPatterns.Pattern>();
			    _patternLists.Add(type, l);
		    }

		    TCPatternLoader tpl = new TCPatternLoader();
		    string[] resourcePath = {""};
			// The full path is both the load path and the key into TCPatternDescriptions below, so
			// both must use the same string.
			resourcePath[0] = LevelConst.GetStartLevelPath(p) + name;
			tpl.Load(resourcePath);
				while (tpl.MoveNext())
				{
					yield return tpl.Current;
				}

			TCPatterns.Pattern t = new TCPatterns.Pattern(_patterns, AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TCPatternDescriptions[resourcePath[0]]);
            l.Add(t);
	    }

	    // For each non-empty parameter, the pattern's paths are loaded again and the same
	    // description is filed under that parameter's key.
	    foreach (var p in _patterns.ResourcePaths)
	    {
		    foreach(string inputParameter in p.Value.ParameterList)
			{
				if (inputParameter == "" || inputParameter == null)
					continue;

				// Only the text before the first ParamIncasePathSeparator is used as the key; the
				// rest of the parameter is ignored here.
				string						key		= inputParameter.Split(TCPatterns.ParamIncasePathSeparator)[0];

				TCPatternLoader tpl = new TCPatternLoader();
				tpl.Load( p.Value.Paths );
	            while (tpl.MoveNext())
			    {
				    yield return tpl.Current;
			    }

			    List<TCPatterns.Pattern> l;
			    if(!_patternLists.TryGetValue(key, out l))
			    {
				    l = new List<TCPatterns.Pattern>();
				    _patternLists.Add(key, l);
			    }

			    TCPatterns.Pattern t = new TCPatterns.Pattern( _patterns, p.Value );
			    l.Add(t);
			}
	    }

        // SPAWNABLE POOLS
        Dictionary<string, TCPatterns.SpawnablePrefabPreload> spawnablesToPreload = new Dictionary<string, TCPatterns.SpawnablePrefabPreload>();
        // Adds up how many instances of each asset to preload across every pattern and parameter,
        // grouped by asset name; spawnables with an invalid format are skipped with a warning.
        foreach (var p in _patterns.Spawnables)
        {
            foreach (string inputParameter in p.Value.ParameterList)
            {
                if (inputParameter == "" || inputParameter == null)
                    continue;

                if (p.Value.IsValidFormat() == false)
                {
                    Debug.LogWarning(string.Format("ToxImbalance, the spawnable {0} has an invalid format, remove it", inputParameter[0]));
                    continue;
                }


                TCPatterns.SpawnablePrefabPreload infos;
                if (!spawnablesToPreload.TryGetValue(p.Value.BundleInfo.AssetName, out infos))
                {
                    infos = new TCPatterns.SpawnablePrefabPreload(p.Value.BundleInfo);
                    spawnablesToPreload.Add(p.Value.BundleInfo.AssetName, infos);
                }

                // Example: an Urchin spawnable with two parameters adds 70 to its asset's count,
                // and a second pattern on the same asset adds to that total.
                switch (p.Value.Name)
                {
                    case "Urchin":
                        infos.PreloadAmt += kNumUrchinsOfEachTypeToPreload;
                        break;
                    case "Coins_X":
                        infos.PreloadAmt += kNumCoinsOfEachTypeToPreload;
                        break;
                    default:
                        infos.PreloadAmt += kNumCollectablesOfEachTypeToPreload;
                        break;
                }
            }
        }

        // Loads each asset that AssetsDatas lacks. The success callback stores the asset under its
        // name and calls UnloadBundle(false); the error callback only logs. Both set finished, so
        // the wait below always ends.
        foreach (var p in spawnablesToPreload)
        {
            if (!ManagerSingleton<AssetsSceneManager>.Instance.AssetsDatas.ContainsKey(p.Key))
            {
                bool finished = false;
                BundleDependencyNames dependencies = new GameObject("BundleDependencyNames").AddComponent<BundleDependencyNames>();
                dependencies.BundlesDependencies.Add(p.Value.BundleInfo.BundleName);
                p.Value.BundleInfo.Load(delegate(BundleInfo b, object o)
                {
                    ManagerSingleton<AssetsSceneManager>.Instance.AssetsDatas.Add(p.Key, b.Asset);
                    finished = true;
                    b.UnloadBundle(false);
                }, delegate(BundleInfo b, BundleInfo.ErrorCode errc, string err, object o)
                {
                    Debug.LogError("Couldn't load prefab : " + p.Key);
                    finished = true;
                });
                // Dependencies are loaded through a temporary object that is destroyed afterwards;
                // the loop then waits until a load callback has run.
                yield return StartCoroutine(BundleDependenciesManager.LoadDependencyList(dependencies, "ToxImbalance"));
                Destroy(dependencies.gameObject);
                while (!finished)
                {
                    yield return null;
                }
            }
        }

        foreach (var p in _patterns.Spawnables)
        {
            foreach (string inputParameter in p.Value.ParameterList)
            {
                if (inputParameter == "" || inputParameter == null)
                    continue;

                string key = inputParameter.Split(TCPatterns.ParamIncasePathSeparator)[0];

                List<TCPatterns.Pattern> l;
                
                // Entries whose asset failed to load in the pass above are skipped, so they get no
                // Prefab and are left out of _patternLists.
                if (p.Value.IsValidFormat() == false || !ManagerSingleton<AssetsSceneManager>.Instance.AssetsDatas.ContainsKey(p.Value.BundleInfo.AssetName))
                    continue;
                
                GameObject prefabObject = (GameObject)ManagerSingleton<AssetsSceneManager>.Instance.AssetsDatas[p.Value.BundleInfo.AssetName];
                // The Spawnable component is looked up by the pattern's Name string; PickableItem
                // prefabs are also given Create with the pattern data.
                p.Value.Prefab = prefabObject.GetComponent(p.Value.Name) as Spawnable;
                DebugTools.Assert(p.Value.Prefab != null, "Invalid prefab name " + p.Value.Name);
                if (p.Value.Prefab is PickableItem)
                {
                    (p.Value.Prefab as PickableItem).Create(p.Value);
                }

                if (!_patternLists.TryGetValue(key, out l))
                {
                    l = new List<TCPatterns.Pattern>();
                    _patternLists.Add(key, l);
                }

                TCPatterns.Pattern t = new TCPatterns.Pattern(_patterns, p.Value);
                l.Add(t);
            }
        }
    }
	//====================================================

	#region delegates : preload / start / inGame / ...
	
	protected virtual bool UpdatePreloadGame()
	{
		// When the preload timer finishes, closes the stage popup that Reinit showed and moves to
		// Starting. It returns false, so Update skips spawning during this phase.
		if (_preloadTimer.UpdateTimer(Time.deltaTime))
		{
			MessagePopup.CloseCurrentPopup();
			_gameState		= GameState.Starting;
			ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.Game.Voices.StartToxicity.VO_GVPL_08_Toxicity_Getset").Play();
			ManagerSingleton<TC_HUDData>.Instance.IsStartTimerObjectVisible = true;
		}
		return false;
	}
	
	//--------------------------------------------------

	protected virtual bool UpdateStartGame()
	{
		// On finishing, the state moves to InGame, and outside the tutorial the urchin gauge and
		// game clock appear. The HUD countdown rounds up, so 2.3 s left shows 3.
		if (_startTimer.IsFinished() == false)
		{
			if (_startTimer.UpdateTimer(Time.deltaTime))
			{
				_gameState = GameState.InGame;
				ManagerSingleton<TC_HUDData>.Instance.IsStartTimerObjectVisible = false;
				ManagerSingleton<TC_HUDData>.Instance.IsUrchinGaugeVisible = !IsTutorialLevel;
				ManagerSingleton<TC_HUDData>.Instance.IsGameTimerVisible = !IsTutorialLevel;
				ManagerSingleton<TC_HUDData>.Instance.ClockStarted = !IsTutorialLevel;
			}

			ManagerSingleton<TC_HUDData>.Instance.StartGameTimer = Mathf.CeilToInt(_startTimer.GetTimeLeft());
		}
		return false;
	}

	//--------------------------------------------------

	protected bool UpdateInGame()
	{
		// The only path where play continues and blocks are spawned. When the clock runs out it
		// sets FailByClock on the character and returns false; it does not call EndGame itself.
		if (_gameTimer.UpdateTimer(Time.deltaTime))
		{
			_mainCharacterController.Control.ControlledObject.StatusFlags.SetFlag(ToxicityChallengeMC.eStatusFlags.FailByClock);
			return false;
		}
		return true;
	}
	
	//--------------------------------------------------

	protected bool UpdateEndGameWin()
	{
		// Steers the character toward Lane3 one request at a time: only when no change is in
		// progress, requested or queued, it asks +1 if below Lane3 and -1 if above, by enum order.
		if (_MCControl.pe_CurrentLane != ToxicityChallengeMCController.eLanes.ke_Lane3 && _MCControl.IsChangingLane() == false && _MCControl.pb_ChangeLaneRequested == false && _MCControl.LaneChangeRequestCount == 0)
			_MCControl.RequestLaneChange(_MCControl.pe_CurrentLane < ToxicityChallengeMCController.eLanes.ke_Lane3 ? 1 : -1);

		// The Win flag is set once the character is on the last block past the braking distance.
		// After the character reports DoneBreaking, the state moves to EndScreenIn with the win
		// camera, and _win keeps the sound from repeating.
		if (_mainCharacter.SplineFollowerData.GetPath() == ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects[ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects.Count - 1] && _mainCharacter.SplineFollowerData.SplineDistance > EndSequenceStartBreakingDistance(true))
		{
			_mainCharacterController.Control.ControlledObject.StatusFlags.SetFlag(ToxicityChallengeMC.eStatusFlags.Win);

			if (_mainCharacterController.Control.ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.DoneBreaking))
			{
				if(!_win)
					ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.GameManager.GotHim").Play();
				_gameState		= GameState.EndScreenIn;
				_deadTimer.Restart();
				ToxicityChallengeCamera.Instance.CameraState = ToxicityChallengeCamera.CameraStates.WinCam;
				_win = true;
			}
		}
		// Returns true while the generator is unfinished, so blocks keep spawning during the win
		// run-out.
		return ManagerSingleton<TrackGenerator>.Instance.IsFinished() == false;
	}

	//--------------------------------------------------

	protected bool UpdateEndGameFail()
	{
		// A fail skips any run-out and goes straight to the end screen on the next frame.
		_gameState	= GameState.EndScreenIn;
		_deadTimer.Restart();
		return false;
	}

	//--------------------------------------------------

	public bool IsInPlayableGamePhase()
	{
		return _gameState == GameState.InGame || _gameState == GameState.Win;
	}

	//--------------------------------------------------

	protected virtual bool UpdateGame()
	{
		// The return value tells Update whether to continue to spawning: true for InGame while
		// time remains and for Win while the generator is unfinished, false for every other listed
		// state.
		switch (_gameState)
		{
			case GameState.Preload:
				return UpdatePreloadGame();

			case GameState.Starting:
				return UpdateStartGame();

			case GameState.InGame:
				return UpdateInGame();

			case GameState.SaveMe:
				return false;

			case GameState.Win:
				return UpdateEndGameWin();

			case GameState.Fail:
				return UpdateEndGameFail();

			case GameState.EndScreenIn:
				// Runs for one frame: disables pause and closes popups, shows the tally and the
				// matching jingle outside the tutorial, then moves to EndScreen, where nothing
				// more happens.
				ManagerSingleton<TC_HUDData>.Instance.IsPauseEnabled = false;
				MessagePopup.CloseCurrentPopup();
				if (IsTutorialLevel)
				{
				}
				else
				{
					ManagerSingleton<UIManager>.Instance.ShowWindow("TallyScreen");
					if (_win)
						ManagerSingleton<AudioManager>.Instance.PlayMusic("Music.Game.Win.MU_MonsU_Victory_Jingle");
					else
						ManagerSingleton<AudioManager>.Instance.PlayMusic("Music.Game.Lose.MU_MonsU_Fail_Jingle");
					ManagerSingleton<AudioManager>.Instance.QueueMusic("Music.Game.Toxicity.MU_MonsU_Toxicity");
				}
				_gameState	= GameState.EndScreen;
				_deadTimer.Restart();
				return false;

			case GameState.EndScreen:
				return false;
		}
		return true;
	}

	#endregion
    //====================================================
    protected override void Update()
    {
        // Nothing runs until DelayStart has set _inited, so the fields wired there can be used
        // below.
        if (GameFlowManager.IsPaused() || _inited == false)
            return;
        
        base.Update();
        // On a block change, the whole middle-lane length of the block just left is added; leaving
        // a 40-unit block adds 40.
        if (_lastMCBlock != _mainCharacter.SplineFollowerData.GetPath())
        {
            _distanceTravelled += GetMiddleSplineLength(_lastMCBlock);
            _lastMCBlock = _mainCharacter.SplineFollowerData.GetPath();
        }
        // In the tutorial, once the generator has spawned its starting blocks, this branch is
        // taken whatever UpdateGame returns. No more blocks are spawned, and the run ends as a win
        // on the last block.
        if (!UpdateGame() || (IsTutorialLevel && ManagerSingleton<TrackGenerator>.Instance.HasSpawnStartingBlocks))
        {
            UpdateHUD(_gameTimer.GetTimeLeft());

            if (IsTutorialLevel && !IsGameEnd && _mainCharacter.SplineFollowerData.GetPath() == ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects[ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects.Count - 1])
                EndGame(true);
            return;
        }

		UpdatePowerupTimers(Time.deltaTime);

        // A hacked fail is applied once: an urchin fail sends HackFail to the character, and a
        // clock fail leaves 0.01 s on the clock so it runs out almost at once.
        if (HackEndGame && !HackingEndGame && HackEndType != EndGameType.Win)
        {
            HackEndGame = false;
            HackingEndGame = true;

            if (HackEndType == EndGameType.FailByUrchin)
            {
                _MCControl.ControlledObject.SendEvent(ToxicityChallengeMC.eEvents.HackFail);
            }
            else if (HackEndType == EndGameType.FailByClock)
            {
                _gameTimer.RemoveTime(_gameTimer.GetTimeLeft() - 0.01f);
            }
        }
        
        if (StopSpawningBlocks == false)
        {
            if (MustSpawnNextBlock(_MCControl.ControlledObject.SplineFollowerData))
            {
                // A hacked win marks all distance as spawned and travelled and moves the zone
                // index past the last zone, so the branch below queues the end block.
                if(HackEndGame && !HackingEndGame && HackEndType == EndGameType.Win)
                {
                    _win = true;
                    _distanceBlocksSpawned  = _distanceToTravel;
                    _distanceTravelled      = _distanceToTravel;
                    _currentZoneIndex = ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes.Count;
                    HackEndGame = false;
                    HackingEndGame = true;
                }

                // The zone is found from the spawned length, and WantedEnvironment gets one bit at
                // environment id minus one; environment id 3 gives 1 << 2 = 4.
                if (_distanceBlocksSpawned < _distanceToTravel)
                {
                    int zoneIndex = GetZoneIndexByDistance(_distanceBlocksSpawned);
                    if(_currentZoneIndex != zoneIndex)
                    {
                        _currentZoneIndex = zoneIndex;
                        int realZoneIndex = ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes[_currentZoneIndex] - 1;
                        ManagerSingleton<TrackGenerator>.Instance.WantedEnvironment = 1 << realZoneIndex;
                    }
                }
                else if(!NeedToSpawnEndBlock)
                {
                    // Once the spawned length reaches the target, the current last block is passed
                    // as the end reference and the end block is requested only once.
                    PathComponent endPath = ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects[ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects.Count - 1];
                    ManagerSingleton<TrackGenerator>.Instance.AddEndLevelAsSoonAsPossible(endPath, 0);
                    NeedToSpawnEndBlock = true;
                }

                // Each spawn adds the new block's middle-lane length. MustDeleteFirstBlock drops
                // the oldest block only after the character has moved past the first two.
                PathComponent blockSpawned = ManagerSingleton<TrackGenerator>.Instance.SpawnNextElement(MustDeleteFirstBlock());
                _distanceBlocksSpawned += GetMiddleSplineLength(blockSpawned);
            }
        }
        else if (_mainCharacter.SplineFollowerData.GetPath() == ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects[ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects.Count - 1])
        {
            // While spawning is stopped, EndGame(true) is called whenever the character is on the
            // last block.
            EndGame(true);
        }
        UpdateHUD(_gameTimer.GetTimeLeft());
    }

	/// <summary>
	/// Progress is the blocks already left plus the fraction of the current block, minus the start
	/// offset, over the total. Example: 200 left behind, ratio 0.5 on a 40-unit block, offset 4 and
	/// total 500 give (200+20-4)/500 = 0.432.
	/// </summary>
	protected void UpdateHUD(float time)
	{
	    if (_MCControl )
        {
            ManagerSingleton<TC_HUDData>.Instance.CurrentPowerup = _MCControl.ControlledObject.CachedCollector.ActivePowerupType;
            ManagerSingleton<TC_HUDData>.Instance.PercentPowerupLeft = _MCControl.ControlledObject.CachedCollector.ActivePowerupTimer.GetPercentTimeLeft();
        }

		ManagerSingleton<TC_HUDData>.Instance.GameTimerRatio = _gameTimer.GetRatioLeft();
		float distanceTravelled = _distanceTravelled + _mainCharacter.SplineFollowerData.Ratio * GetMiddleSplineLength(_mainCharacter.SplineFollowerData.GetPath()) - _initialDistanceOffset;
		ManagerSingleton<TC_HUDData>.Instance.TrackProgressionRatio = distanceTravelled / _distanceToTravel;
	}

	//============================================================================
	#region Accessors

    public PathComponent GetStartingBlockMC()
	{
		// Reinit places the character on this block; the list must hold more than _startPathIndex
		// entries.
		return ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects[_startPathIndex];
	}

    /// <summary>
    /// False for a null path, or when the generator is finished during Starting or Win. True when
    /// the list is too short for the start index plus the margin, or when the character's block is
    /// not found. Otherwise true only on one of the last _lastBlockReverseIndex blocks.
    /// </summary>
    public bool MustSpawnNextBlock(SplineFollowerData SplineFollowerData)
    {
        if (SplineFollowerData.IsPath(null))
        {
            Debug.Log("Invalid Path Component");
            return false;
        }
		if (ManagerSingleton<TrackGenerator>.Instance.IsFinished() && IsGameFinishing)
			return false;

		if (_lastBlockReverseIndex + _startPathIndex >= ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects.Count)
			return true;

		int index = 0;
        foreach (var block in ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects)
        {
			if (SplineFollowerData.IsPath(block))
				return index >= ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects.Count - _lastBlockReverseIndex;
            ++index;
        }

        return true;
    }

    /// <summary>
    /// Returns false while the character stands on either of the first two blocks. If it is not on
    /// the first block, the list must hold at least two entries, or the index throws.
    /// </summary>
    public bool MustDeleteFirstBlock()
    {
        PathComponent currentBlockMC = _mainCharacter.SplineFollowerData.GetPath();
        for (int i = 0; i < 2; ++i )
        {
            if (currentBlockMC == ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects[i])
                return false;
        }
        return true;
    }

    /// <summary>
    /// Picks one type at random, then a pattern of that type; an unknown or empty type gives null
    /// even if other listed types have patterns.
    /// </summary>
    public TCPatterns.Pattern GetAvailablePatternOfTypes(List<string> patternTypes)
    {
        if (patternTypes.Count == 0)
        {
            return null;
        }

        return GetAvailablePatternOfType(Tools.GetRandomElementFromList(patternTypes));
    }

	//--------------------------------------------------

	public TCPatterns.Pattern GetAvailablePatternOfType(string patternType)
	{
		List<TCPatterns.Pattern> patternsList;
		if(_patternLists.TryGetValue(patternType, out patternsList))
		{
			if(patternsList.Count > 0)
			{
				return Tools.GetRandomElementFromList(patternsList);
			}
		}
		return null;
	}

    /// <summary>
    /// Collectables are active only while the character has a controller set and no powerup is
    /// running.
    /// </summary>
    public bool CollectablesShouldBeActive()
    {
        return _MCControl != null && _MCControl.ControlledObject.CachedCollector.ActivePowerupType == PowerupType.None;
    }

	/// <summary>
	/// Called only on frames that reach spawning, so cooldowns don't advance while paused or
	/// outside play.
	/// </summary>
	void UpdatePowerupTimers(float elapsedTime)
	{
		foreach (var gameTimer in _powerupTimers)
			gameTimer.UpdateTimer(elapsedTime);
	}

    /// <summary>
    /// Refuses while a powerup is active and rejects any list holding the Count sentinel. It drops
    /// types disabled by cooldown, unlock level or ScareCard. When the single-argument overload
    /// returns false, the type is chosen here. Any success restarts all cooldown timers.
    /// </summary>
    public bool RequestMultiCollectableSpawnerSpawn(List<CollectableType> collectableSpawnerList, ref CollectableType itemSubType)
    {
        if (_MCControl == null || _MCControl.ControlledObject.CachedCollector == null || _MCControl.ControlledObject.CachedCollector.ActivePowerupType != PowerupType.None)
            return false;

        // Works on a copy, so RemoveAll does not change the caller's list.
        List<CollectableType> realCollList = new List<CollectableType>(collectableSpawnerList);
        foreach (var type in realCollList)
        {
            if (type == CollectableType.Count)
            {
                Debug.LogError(string.Format("CollectableSpawner with CollectableType.Count found in scene, we can give you a script to select problem in editor easily if you need to find it : {0}", type));
                return false;
            }
        }
        realCollList.RemoveAll((p) => { return CheckConditionToDisableItemType(p); });

        if (realCollList.Count == 0)
            return false;

        if (!RequestMultiCollectableSpawnerSpawn(ref itemSubType))
        {
            if (realCollList.Count == 1)
            {
                itemSubType = realCollList[0];
            }
            else
            {
                // Example: weights 100, 100 and 0 sum to 200, and a type with weight 0 is never
                // chosen. If every weight is 0, no type matches and itemSubType keeps its incoming
                // value.
                int totalProba = 0;
                foreach (var type in realCollList)
                {
                    int val = (int) type;
                    totalProba += _powerupProbabilities[val];
                }

                int rand = UnityEngine.Random.Range(0, totalProba);
                int current = 0;
                foreach (var type in realCollList)
                {
                    int val = (int) type;
                    current += _powerupProbabilities[val];
                    // Picks the first type whose running weight total exceeds the roll. With
                    // weights 100 and 100 the roll is 0..199: rolls 0..99 give the first type and
                    // 100..199 give the second.
                    if (current > rand)
                    {
                        itemSubType = type;
                        break;
                    }
                }
            }
        }

        foreach (var timer in  _powerupTimers)
        {
            timer.Restart(-1);
        }
        return true;
    }

	/// <summary>
	/// True disables the type: ScareCard always, and any type whose cooldown ratio is below 1 or
	/// whose unlock level is -1.
	/// </summary>
	public bool CheckConditionToDisableItemType(CollectableType collectableType)
    {
        if (collectableType == CollectableType.ScareCard)
            return true;

        int index = (int)collectableType;
        return _powerupTimers[index].GetCurrentRatio() < 1.0f || GameData.Instance.CurrentPlayerData.BoostUnlockLevel[index] == -1;
    }

	//--------------------------------------------------

	public int GetScoreForStar(int star)
	{
		// Stars 0, 1 and 2 map to the one-, two- and three-star thresholds of the current level;
		// any other value gives 0.
		switch (star)
		{
		case 0:
			return AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TCLevelDatas[GameManager.SelectedDifficulty].ScoreForOneStar;
		case 1:
			return AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TCLevelDatas[GameManager.SelectedDifficulty].ScoreForTwoStar;
		case 2:
			return AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TCLevelDatas[GameManager.SelectedDifficulty].ScoreForThreeStar;
		}
		return 0;
	}

	//--------------------------------------------------

	public int GetStarCountForScore(float score)
	{
		// Checks from three stars down. With thresholds 100, 200 and 300, a score of 250.9
		// truncates to 250 and gives 2 stars.
		for (int i = 2; i >= 0; --i)
		{
			if (GetScoreForStar(i) <= (int) score)
				return i + 1;
		}
		return 0;
	}
	#endregion
	//============================================================================
	#region End Game
	public override void EndGame( bool win )
	{		
		// Stops powerups and disables the controller so input ends; UpdateGame then takes Win or
		// Fail to the end screen.
		_mainCharacterController.Control.StopPowerups();
		_gameState = win ? GameState.Win : GameState.Fail;
		_mainCharacterController.enabled = false;
		
		GameManager.CurrentMinigame = Minigame.ToxicityChallenge;

		GameUIManager.Instance.HideWindow("HUD");

		if (win)
		{
			// Update the unlocked difficulty level if needed
			if (GameManager.SelectedDifficulty >= GameData.Instance.CurrentPlayerData.MiniGamesUnlockDifficultyLevel[(int) Minigame.ToxicityChallenge] && !((ToxicityChallengeGameManager)ManagerSingleton<GameManager>.Instance).IsTutorialLevel)
			{
				// Unlocks the next difficulty, capped at 30, only when the difficulty played is at
				// or above the highest unlocked one.
				GameData.Instance.CurrentPlayerData.MiniGamesUnlockDifficultyLevel[(int) Minigame.ToxicityChallenge] = System.Math.Min(GameManager.SelectedDifficulty + 1, 30);
			}
		}
		else
		{
			// The fail reason comes from the status flags set by UpdateInGame or the urchin logic;
			// when neither flag is set, no event is sent.
			if (_mainCharacterController.Control.ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.FailByUrchin))
			{
				AnalyticsEvent.SendGameAction(GameManager.GetMinigameName(GameManager.CurrentMinigame), "fail", "fail by urchins", string.Empty, GameManager.SelectedDifficulty);
			}
			else if (_mainCharacterController.Control.ControlledObject.StatusFlags.GetFlag(ToxicityChallengeMC.eStatusFlags.FailByClock))
			{
				AnalyticsEvent.SendGameAction(GameManager.GetMinigameName(GameManager.CurrentMinigame), "fail", "out of time", string.Empty, GameManager.SelectedDifficulty);
			}

			ToxicityChallengeCamera.Instance.CameraState = ToxicityChallengeCamera.CameraStates.FailCam;
		}

		// The score is tallied only outside the tutorial; in the tutorial, block spawning is
		// stopped instead.
		if(!((ToxicityChallengeGameManager)ManagerSingleton<GameManager>.Instance).IsTutorialLevel)
		{
			// Set all the stats of the run
			GameData.Instance.CurrentRunData.Played = true;
			GameData.Instance.CurrentRunData.Win = win;
			
			GameData.Instance.CurrentRunData.CoinScore = GameData.Instance.CurrentRunData.Coins * kCoinScore;
			
			GameData.Instance.CurrentRunData.DifficultyBonus = (win ? kScorePerDifficultyLevel * GameManager.SelectedDifficulty : 0);
			// On a win, the time bonus is time left times kScorePerTimeLeft, plus two table
			// entries indexed by total urchins hit, the second scaled by difficulty; the tables
			// must cover that count.
			GameData.Instance.CurrentRunData.TimeBonus = (win ? (int)(kScorePerTimeLeft * _gameTimer.GetTimeLeft()) : 0);
			if(win)
				GameData.Instance.CurrentRunData.TimeBonus += AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TimeBonusPerUrchinHit[_MCControl.TotalNumUrchins] + AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TimeBonusDifficultyMultiplierPerUrchinHit[_MCControl.TotalNumUrchins] * GameManager.SelectedDifficulty;

			// After a second chance, the bonus is scaled by the multiplier and truncated to an
			// int.
			if( _hasUsedSecondChanceThisRun )
				GameData.Instance.CurrentRunData.TimeBonus = (int)(GameData.Instance.CurrentRunData.TimeBonus * AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TimeBonusMultiplicationAfterSecondChance);

			// Stars come from the total score computed from the fields just set, and are zero on a
			// fail.
			GameData.Instance.CurrentRunData.StarCount = win ? GetStarCountForScore(GameData.Instance.GetMinigameTotalScore()) : 0;

			GameData.Instance.CurrentRunData.TotalScore = GameData.Instance.GetMinigameTotalScore();

			GameData.Instance.AddScore((long)GameData.Instance.CurrentRunData.DistanceScore);
			GameData.Instance.AddScore((long)GameData.Instance.CurrentRunData.CoinScore);
			GameData.Instance.AddScore((long)GameData.Instance.CurrentRunData.DifficultyBonus);
			GameData.Instance.AddScore((long)GameData.Instance.CurrentRunData.TimeBonus);

			// The previous best is read before MergeBestData folds this run in.
			CA_TallyScreen.sLastHighScore = GameData.Instance.CurrentPlayerData.RunsBestData[(int)Minigame.ToxicityChallenge].LevelData[GameManager.SelectedDifficulty].TotalScore;

			// Update Game Data
			GameData.Instance.CurrentPlayerData.RunsBestData[(int)Minigame.ToxicityChallenge].LevelData[GameManager.SelectedDifficulty].MergeBestData(GameData.Instance.CurrentRunData);
		}
		else
		{
			StopSpawningBlocks = true;
		}

		base.EndGame( win );
	}
#endregion
	//============================================================================
	#region TrackGenerator delegate

	public void EndCallBack()
	{
		// The generator signals its end; Update then stops spawning and ends the game once the
		// character reaches the last block.
		Debug.Log("TODO - ToxicityChallengeGameManager - EndCallBack");
		StopSpawningBlocks = true;
	}
	#endregion
	//============================================================================
	#region Debug
	public void PrintPatternLists()
	{
		// Logs every type key followed by the names of its patterns.
		foreach (var kp in _patternLists)
		{
			Debug.Log(string.Format("TYPE {0}\n", kp.Key));
			foreach (var pattern in kp.Value)
			{
				Debug.Log(string.Format("   {0}\n", pattern.Name));
			}
		}
	}
    #endregion
    //============================================================================
    #region TimerAPI

    public void AddTime(float time)
    {
        _gameTimer.AddTime(time);
    }

    public void RemoveTime(float time)
    {
        _gameTimer.RemoveTime(time);
    }

    #endregion
    //============================================================================
    #region Second Chance

    protected override void AcceptSaveMe()
    {
        
        // Marks the second chance as used for the time bonus penalty in EndGame and resumes play.
        _hasUsedSecondChanceThisRun = true;
        
        _gameState = GameState.InGame;

        GameFlowManager.SetPause(false);
        // Time added is max time × SecondChancesTimeRatio × the clock's current ratio; with a max
        // of 60, a ratio of 0.5 and a current ratio of 1, it adds 30 s.
        AddTime( _gameTimer.GetMaxTime() * AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.SecondChancesTimeRatio * _gameTimer.GetCurrentRatio());

        // Both fail flags are cleared so the run can continue, and one second chance is spent.
        _mainCharacterController.Control.ControlledObject.StatusFlags.ClearFlag(ToxicityChallengeMC.eStatusFlags.FailByClock);
        _mainCharacterController.Control.ControlledObject.StatusFlags.ClearFlag(ToxicityChallengeMC.eStatusFlags.FailByUrchin);
        GameData.Instance.CurrentPlayerData.SecondChanceCount--;
		
		ManagerSingleton<TC_HUDData>.Instance.UrchinCount = 0;

		_MCControl.ControlledObject.SendEvent(ToxicityChallengeMC.eEvents.SaveMe);
		_MCControl.Hurt(0);

		UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.ExtraCredit, 1);

		// Pending hack requests are dropped so a forced ending does not fire again after the
		// revive.
		HackEndGame			= false;
		HackEndType			= EndGameType.None;
		HackingEndGame		= false;

        ManagerSingleton<TC_HUDData>.Instance.IsPauseEnabled = true;
    }

    /// <summary>
    /// Unpauses and sends DeclineSaveMe to the character, then closes the popup if it is still
    /// open.
    /// </summary>
    protected override void DeclineSaveMeOrTimeOut()
    {
        GameFlowManager.SetPause(false);
        ManagerSingleton<TC_HUDData>.Instance.IsPauseEnabled = true;

        _MCControl.ControlledObject.SendEvent(ToxicityChallengeMC.eEvents.DeclineSaveMe);

        if(PopupSaveMe.IsValid())
            PopupSaveMe.Instance.Close();
    }

    /// <summary>
    /// The offer is made at most once per run and never in the tutorial.
    /// </summary>
    public bool CanUseSaveMe()
    {
        return !IsTutorialLevel && !_secondChancePopupHasAppeared;
    }

    /// <summary>
    /// Only from InGame. When no offer is allowed, it goes straight to the decline path; otherwise
    /// it pauses the game and shows the popup with the accept and decline handlers.
    /// </summary>
    public override void StartSaveMe()
    {
        if (_gameState != GameState.InGame)
            return;
        
		if (CanUseSaveMe() == false)
		{
			DeclineSaveMeOrTimeOut();
			return;
		}

		ManagerSingleton<TC_HUDData>.Instance.IsPauseEnabled = false;
		_secondChancePopupHasAppeared = true;
		_saveMeTimer.Restart();
        _gameState = GameState.SaveMe;
        GameFlowManager.SetPause(true);

        PopupSaveMe.ShowPopup(5, AcceptSaveMe, DeclineSaveMeOrTimeOut);
    }

    public float EndSequenceStartBreakingDistance(bool win)
    {
        return _endWinStartBreakingDistance;
    }

    /// <summary>
    /// Walks the zones in EnvironnementIndexes order, summing their lengths, and returns the first
    /// position whose running total reaches the distance. Example: zones of 300 and 200 give index
    /// 1 for 350, and also for 600, since past the end the last position is returned.
    /// </summary>
    private int GetZoneIndexByDistance(float distance)
    {
        float totalDistance = 0.0f;
        for (int index = 0; index < ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes.Count; index++)
        {
            int zoneId = ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes[index];
            totalDistance += _distanceToTravelPerZone[zoneId-1];
            if (totalDistance >= distance)
                return index;
        }
        return ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes.Count - 1;
    }

    /// <summary>
    /// In the tutorial, returns the sum of the current blocks regardless of the index. Otherwise it
    /// sums the zones up to and including the given position; -1 or an out-of-range index means all
    /// zones, and the out-of-range case also logs an error.
    /// </summary>
    private float GetDistanceReachForNextZoneIndex(int zoneIndex)
    {
        float totalDistance = 0.0f;
		if (IsTutorialLevel)
		{
			foreach (var block in ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects)
			{
				totalDistance += GetMiddleSplineLength(block);
			}
		}
		else
		{

			if (zoneIndex >= ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes.Count)
			{
				zoneIndex = -1;
				Debug.LogError("index > TrackGenerator.Instance.EnvironnementIndexes.Count");
			}
			if (zoneIndex == -1)
				zoneIndex = ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes.Count - 1;

			for (int index = 0; index <= zoneIndex; index++)
			{
				int zoneId = ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes[index];
				totalDistance += _distanceToTravelPerZone[zoneId-1];
			}
		}

        return totalDistance;
    }

    private float GetMiddleSplineLength(PathComponent block)
    {
        // Spawn and progress bookkeeping always measure the middle lane, whatever lane the
        // character is on.
        return block.GetSpline(SplineType.eToxicityChallengeLane_03, true).GetMaxSplineDistance();
    }

    private float GetFirstBlocksSplineLength()
    {
        // Sums the blocks now in the generator; Reinit calls it right after the level is built, so
        // it covers only the initial blocks.
        float totalDistance = 0.0f;
        foreach (var block in ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects)
        {
            totalDistance += GetMiddleSplineLength(block);
        }
        return totalDistance;
    }

    public float GetGameTime()
    {
		// Read from the level data for the selected difficulty each time it is called.
		return AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.TCLevelDatas[GameManager.SelectedDifficulty].GameTime;
	}

    #endregion
}

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using P31.ThePit;

/// <summary>
/// The Chase Archie run (scene "ChaseArchie_GameplaySetup"): it builds the level's track, puts the
/// hero and Archie on it, counts down, then runs the game clock while the hero chases Archie. A
/// pounce puts the hero on Archie's back, and riding him for the level's ride time wins; the clock
/// running out off his back fails. The run's score (distance, riding, coins, difficulty and time
/// bonuses, stars) goes to the save, and the tally screen opens.
/// </summary>
public class ChaseArchieGameManager : GameManager
{
	//================================================================================

	public enum GameState
	{
		Preload = 0,
		Starting,
		InGame,
		Win,
		Fail,
		EndScreenIn,
		EndScreen
	}

	//================================================================================
	#region serialized :

	[SerializeField]
	private ChaseArchieMC[]				_MCPrefabs;

	/// <summary>
	/// Archie in the scene.
	/// </summary>
	[SerializeField]
	private Archie						_archie;

	[SerializeField]
	private int							_startPathIndex			= 0;
	[SerializeField]
	private int							_lastBlockReverseIndex	= 5;
	/// <summary>
	/// Distance along the first block where the hero starts.
	/// </summary>
	[SerializeField]
	private float						_startDistance			= 13.0f;

	#endregion
	//================================================================================
	#region non serialized :

	private ChaseArchieMC				_mainCharacter;
	private ChaseArchieMCControl		_MCControl;
	private ChaseArchieMCController		_MCController;
	private ArchieControl				_archieControl;

	private GameTimer					_gameTimer		= new GameTimer(60.0f);
	private GameTimer					_rideTimer		= new GameTimer(10.0f);
	private GameTimer					_preloadTimer	= new GameTimer(4.0f);
	private GameTimer					_startTimer		= new GameTimer(3.0f);
	private GameTimer					_deadTimer		= new GameTimer(5.0f);

	private GameState					_gameState		= GameState.Preload;
	private bool						_inited			= false;
	private bool						_win			= false;
	private float						_scoreRemainder	= 0.0f;

	public bool							StopSpawningBlocks	= false;

	#endregion
	//================================================================================
	#region Accessors

	/// <summary>
	/// The running Chase Archie manager, or null when the registered GameManager is of another type.
	/// </summary>
	public static ChaseArchieGameManager Instance
	{
		get { return ManagerSingleton<GameManager>.Instance as ChaseArchieGameManager; }
	}

	public ChaseArchieMCControl GetMainCharacterControl()
	{
		return _MCControl;
	}

	public ArchieControl ArchieControl
	{
		get { return _archieControl; }
	}

	/// <summary>
	/// True while the chase is on (after the countdown, before the end).
	/// </summary>
	public bool IsRunning
	{
		get { return _gameState == GameState.InGame; }
	}

	public ChaseArchieGameManager_Data.LevelData CurrentLevelData
	{
		get { return AssetBundleJSONDataLoader<ChaseArchieGameManager_Data>.Instance.CALevelDatas[GameManager.SelectedDifficulty]; }
	}

	/// <summary>
	/// Distance before the end of the hero's spline where braking starts at the end of a failed run.
	/// </summary>
	public float EndSequenceStartBreakingDistance
	{
		get { return AssetBundleJSONDataLoader<ChaseArchieGameManager_Data>.Instance.EndSequenceStartBreakingDistance; }
	}

	/// <summary>
	/// Distance before the end of the hero's spline where he has stopped at the end of a failed run.
	/// </summary>
	public float EndFailSequenceEndBreakingDistance
	{
		get { return AssetBundleJSONDataLoader<ChaseArchieGameManager_Data>.Instance.EndFailSequenceEndBreakingDistance; }
	}

	#endregion
	//================================================================================
	#region Set up

	protected override void Awake()
	{
		UnityEngine.Object gameUI = Resources.Load("UIWindow/CA_GameUI");
		if (gameUI != null)
			Instantiate(gameUI);

		base.Awake();
		ManagerSingleton<CA_HUDData>.Instance.IsPauseEnabled = false;
		MultiCollectableSpawner.CanSpawnRequest += RequestMultiCollectableSpawnerSpawn;
		Collectable.CollectablesActiveDelegate = CollectablesShouldBeActive;

		if (NGUILoadingScreen.CallbackLoadingScreenDissapear == null)
			NGUILoadingScreen.CallbackLoadingScreenDissapear += OnLoadingScreenDissapear;

		if (NGUILoadingScreen.CallbackCheckIfLoadingComplete == null)
			NGUILoadingScreen.CallbackCheckIfLoadingComplete += CheckIfLoadingComplete;
	}

	protected void Start()
	{
		IsTutorialLevel = (GameManager.SelectedDifficulty == 0);

		int character = (int)GameManager.SelectedCharacter;
		_mainCharacter = Instantiate(_MCPrefabs[Mathf.Min(character, _MCPrefabs.Length - 1)]) as ChaseArchieMC;

		if (_archie == null)
			_archie = new GameObject("Archie").AddComponent<Archie>();

		// The hero's brain (with its states) and its input live on the hero.
		_MCControl = _mainCharacter.GetComponent<ChaseArchieMCControl>();
		if (_MCControl == null)
			_MCControl = _mainCharacter.gameObject.AddComponent<ChaseArchieMCControl>();

		_MCController = _mainCharacter.GetComponent<ChaseArchieMCController>();
		if (_MCController == null)
			_MCController = _mainCharacter.gameObject.AddComponent<ChaseArchieMCController_Human>();

		_archieControl = _archie.GetComponent<ArchieControl>();
		if (_archieControl == null)
			_archieControl = _archie.gameObject.AddComponent<ArchieControl>();

		_MCControl.AttachToControlledObject(_mainCharacter, _archie);
		_MCController.AttachToControl(_MCControl);
		_archieControl.AttachToControlledObject(_archie, _MCControl);

		RegisterGameObject(_mainCharacter.gameObject);
		RegisterGameObject(_archie.gameObject);

		StartCoroutine(DelayStart());
	}

	private void OnDestroy()
	{
		MultiCollectableSpawner.CanSpawnRequest -= RequestMultiCollectableSpawnerSpawn;
		Collectable.CollectablesActiveDelegate = null;
		NGUILoadingScreen.CallbackLoadingScreenDissapear -= OnLoadingScreenDissapear;
		NGUILoadingScreen.CallbackCheckIfLoadingComplete -= CheckIfLoadingComplete;
	}

	public bool CheckIfLoadingComplete()
	{
		return _inited;
	}

	public void OnLoadingScreenDissapear()
	{
		ManagerSingleton<AudioManager>.Instance.PlayMusic("Music.Game.ChaseArchie.MU_MonsU_ChaseArchie", 1.5f);
		NGUILoadingScreen.CallbackLoadingScreenDissapear -= OnLoadingScreenDissapear;
	}

	private IEnumerator DelayStart()
	{
		if (!ManagerSingleton<TrackGenerator>.IsValid())
		{
			// One generator per difficulty, "TrackGenerator/CA_TrackGenerator3" for difficulty 3, or
			// the shared one.
			TrackGenerator prefab = Resources.Load("TrackGenerator/CA_TrackGenerator" + GameManager.SelectedDifficulty, typeof(TrackGenerator)) as TrackGenerator;
			if (prefab == null)
				prefab = Resources.Load("TrackGenerator/CA_TrackGenerator", typeof(TrackGenerator)) as TrackGenerator;
			Instantiate(prefab);
		}

		ManagerSingleton<AssetsSceneManager>.Instance.Load();
		while (!ManagerSingleton<AssetsSceneManager>.Instance.IsFinished)
		{
			yield return null;
		}

		ManagerSingleton<TrackGenerator>.Instance.EndCallBack += EndCallBack;
		ManagerSingleton<TrackGenerator>.Instance.IsLoadedFromResources = true;
		IEnumerator enumerator = ManagerSingleton<TrackGenerator>.Instance.PreloadLevel(false);
		while (enumerator.MoveNext())
		{
			yield return null;
		}

		ManagerSingleton<TrackGenerator>.Instance.InitLevel(ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes[0], 0);

		_inited = true;
		Reinit(false);
	}

	#endregion
	//================================================================================
	#region Run

	protected override void Reinit(bool isRestart)
	{
		base.Reinit(isRestart);
		_MCController.enabled = true;
		StopSpawningBlocks = false;
		_win = false;
		_scoreRemainder = 0.0f;

		// The cumulative score before this run, for the tally screen's XP bar.
		CA_TallyScreen.sLastTotalPoints = GameData.Instance.GetCurrentCharacterLevelProgression().CumulativeScore;
		GameData.Instance.ResetMinigameData();

		if (isRestart)
			ManagerSingleton<TrackGenerator>.Instance.InitLevel(ManagerSingleton<TrackGenerator>.Instance.EnvironnementIndexes[0], 0);

		ChaseArchieGameManager_Data.LevelData levelData = CurrentLevelData;
		_mainCharacter.TopSpeed = levelData.MainCharacterTopSpeed;
		_mainCharacter.RunSpeed = 0.0f;

		if (!IsTutorialLevel)
			MessagePopup.ShowPopup("CA_Message_Stage", null, new object[] { GameManager.SelectedDifficulty });

		_gameTimer.Restart(levelData.GameTime);
		_rideTimer.Restart(levelData.RideTime);
		_startTimer.Restart(AssetBundleJSONDataLoader<ChaseArchieGameManager_Data>.Instance.StartCountdownTime);
		_preloadTimer.Restart(-1);
		_deadTimer.Restart(-1);

		// The hero starts _startDistance along the first block, facing the way of the track, and
		// Archie his head start farther.
		PathComponent startBlock = ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects[_startPathIndex];
		PlaceOnTrack(_mainCharacter, _mainCharacter.po_SplineFollowerData, startBlock, _startDistance);
		PlaceOnTrack(_archie, _archie.po_SplineFollowerData, startBlock, _startDistance + Archie_Data.Instance.StartLeadDistance);

		_mainCharacter.SetKinematic(false);
		_mainCharacter.po_Animator.SetBool("Ride", false);
		_mainCharacter.po_Animator.SetBool("Win", false);
		_mainCharacter.po_Animator.SetBool("DoneBreaking", false);
		_archie.po_Animator.SetBool("Ride", false);
		_archie.po_Animator.SetBool("Win", false);

		_MCControl.Init();
		_MCControl.RestartStateMachine();
		_archieControl.Restart();

		_gameState = GameState.Preload;
		ActivateObjectNow();

		CA_HUDData hud = ManagerSingleton<CA_HUDData>.Instance;
		hud.IsPauseEnabled = true;
		hud.IsGameTimerVisible = false;
		hud.ClockStarted = false;
		hud.GameTimerRatio = 1.0f;
		hud.IsRidingTime = false;
		hud.IsRideTimerActive = false;
		hud.RideTimerRatio = 1.0f;
		hud.RideIndicatorFactor = 0.0f;
		hud.IsLeanLeftActivated = false;
		hud.IsLeanRightActivated = false;
		hud.IsTapActivated = false;
		hud.IsGoodJobActivated = false;
		hud.IsPounceActivated = false;

		if (IsTutorialLevel)
			CA_TutorialManager.Instance.StartTutorial();
	}

	private static void PlaceOnTrack(Sellaria_GameObject character, SplineFollowerData follower, PathComponent block, float distance)
	{
		follower.Init(SplineType.eTarget, block, 0.0f);
		Vector3 start = follower.GetCurrentPosition();
		Vector3 position = follower.GetNextPosition(distance);
		if ((position - start).sqrMagnitude > 0.0f)
			character.transform.rotation = Quaternion.LookRotation(position - start);
		character.SetPosition(position);
	}

	protected override void Update()
	{
		// Nothing runs while paused or before DelayStart has built the run.
		if (GameFlowManager.IsPaused() || !_inited)
			return;

		base.Update();

		switch (_gameState)
		{
			case GameState.Preload:
				if (_preloadTimer.UpdateTimer(Time.deltaTime))
				{
					MessagePopup.CloseCurrentPopup();
					_gameState = GameState.Starting;
				}
				break;

			case GameState.Starting:
				if (_startTimer.UpdateTimer(Time.deltaTime))
				{
					_gameState = GameState.InGame;
					ManagerSingleton<CA_HUDData>.Instance.IsGameTimerVisible = !IsTutorialLevel;
					ManagerSingleton<CA_HUDData>.Instance.ClockStarted = !IsTutorialLevel;
				}
				break;

			case GameState.InGame:
				UpdateInGame(Time.deltaTime);
				break;

			case GameState.Win:
				// Archie brakes with the hero on his back; the run ends once he has stopped.
				if (!_win && (_mainCharacter.po_Animator.GetBool("DoneBreaking") || _deadTimer.UpdateTimer(Time.deltaTime)))
				{
					_win = true;
					_gameState = GameState.EndScreenIn;
					ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.GameManager.GotHim").Play();
				}
				break;

			case GameState.Fail:
				if (_mainCharacter.po_Animator.GetBool("DoneBreaking") || _deadTimer.UpdateTimer(Time.deltaTime))
					_gameState = GameState.EndScreenIn;
				break;

			case GameState.EndScreenIn:
				ManagerSingleton<CA_HUDData>.Instance.IsPauseEnabled = false;
				MessagePopup.CloseCurrentPopup();
				_gameState = GameState.EndScreen;
				if (IsTutorialLevel)
				{
					// The tutorial's win opens the first level.
					ConfirmEndTutorial();
				}
				else
				{
					ManagerSingleton<UIManager>.Instance.ShowWindow("TallyScreen");
					if (_win)
						ManagerSingleton<AudioManager>.Instance.PlayMusic("Music.Game.Win.MU_MonsU_Victory_Jingle");
					else
						ManagerSingleton<AudioManager>.Instance.PlayMusic("Music.Game.Lose.MU_MonsU_Fail_Jingle");
				}
				break;
		}

		if (!StopSpawningBlocks && MustSpawnNextBlock())
		{
			ManagerSingleton<TrackGenerator>.Instance.SpawnNextElement(MustDeleteFirstBlock());
		}

		UpdateHUD();
	}

	/// <summary>
	/// The chase: distance and riding score, the ride timer while on Archie (its end wins), the game
	/// clock off his back (its end fails).
	/// </summary>
	private void UpdateInGame(float dt)
	{
		ChaseArchieGameManager_Data data = AssetBundleJSONDataLoader<ChaseArchieGameManager_Data>.Instance;
		bool riding = _MCControl.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Riding);
		bool pouncing = _MCControl.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Pouncing);

		float speed = riding ? _archie.RunSpeed : _mainCharacter.RunSpeed;
		_scoreRemainder += speed * dt * data.DistanceScorePerMeter;
		if (riding && !IsTutorialLevel)
			_scoreRemainder += data.RidingScorePerSecond * dt;
		int score = (int)_scoreRemainder;
		if (score > 0)
		{
			GameData.Instance.AddDistanceScore(score);
			_scoreRemainder -= score;
		}

		_gameTimer.UpdateTimer(dt);

		if (riding)
		{
			if (_rideTimer.UpdateTimer(dt))
			{
				EndGame(true);
				return;
			}
		}
		else
		{
			// A ride counts only in one go.
			_rideTimer.Restart(-1);

			if (!pouncing && !IsTutorialLevel && _gameTimer.IsFinished())
				EndGame(false);
		}
	}

	private void UpdateHUD()
	{
		CA_HUDData hud = ManagerSingleton<CA_HUDData>.Instance;
		bool riding = _MCControl.StatusFlags.GetFlag(ChaseArchieMCControl.eStatusFlags.ke_Riding);

		hud.GameTimerRatio = _gameTimer.GetRatioLeft();
		hud.IsRidingTime = riding && IsRunning;
		hud.IsRideTimerActive = riding && IsRunning;
		hud.RideTimerRatio = _rideTimer.GetRatioLeft();
		hud.IsPounceActivated = _MCControl.CanPounce();
		hud.CurrentPowerup = _mainCharacter.CachedCollector.ActivePowerupType;
		hud.PercentPowerupLeft = _mainCharacter.CachedCollector.ActivePowerupTimer.GetPercentTimeLeft();
		hud.IsPowerupPaused = _mainCharacter.CachedCollector.IsPaused;
	}

	public void AddTime(float time)
	{
		_gameTimer.AddTime(time);
	}

	public override void RestartLevel(bool mustReload = false)
	{
		base.RestartLevel(mustReload);
		GameManager.StartGame();
	}

	#endregion
	//================================================================================
	#region Track

	public void EndCallBack()
	{
		StopSpawningBlocks = true;
	}

	/// <summary>
	/// A block is added while Archie, who runs ahead, is within the last _lastBlockReverseIndex
	/// blocks of the track.
	/// </summary>
	private bool MustSpawnNextBlock()
	{
		SplineFollowerData follower = _archie.po_SplineFollowerData;
		if (follower.IsPath(null) || ManagerSingleton<TrackGenerator>.Instance.IsFinished())
			return false;

		List<PathComponent> blocks = ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects;
		if (_lastBlockReverseIndex + _startPathIndex >= blocks.Count)
			return true;

		for (int index = 0; index < blocks.Count; ++index)
		{
			if (follower.IsPath(blocks[index]))
				return index >= blocks.Count - _lastBlockReverseIndex;
		}
		return true;
	}

	/// <summary>
	/// The oldest block goes once the hero has left the first two.
	/// </summary>
	private bool MustDeleteFirstBlock()
	{
		List<PathComponent> blocks = ManagerSingleton<TrackGenerator>.Instance.PathElementsObjects;
		PathComponent heroBlock = _mainCharacter.po_SplineFollowerData.GetPath();
		for (int i = 0; i < 2 && i < blocks.Count; ++i)
		{
			if (heroBlock == blocks[i])
				return false;
		}
		return true;
	}

	#endregion
	//================================================================================
	#region Collectables

	public bool CollectablesShouldBeActive()
	{
		return _mainCharacter != null && _mainCharacter.CachedCollector.ActivePowerupType == PowerupType.None;
	}

	/// <summary>
	/// A collectable spawner asks what to spawn: nothing while a power-up runs; else a scare card
	/// when its chance comes up, or one of the spawner's unlocked power-ups at random.
	/// </summary>
	public bool RequestMultiCollectableSpawnerSpawn(List<CollectableType> collectableSpawnerList, ref CollectableType itemSubType)
	{
		if (_mainCharacter == null || _mainCharacter.CachedCollector.ActivePowerupType != PowerupType.None)
			return false;

		List<CollectableType> candidates = new List<CollectableType>(collectableSpawnerList);
		candidates.RemoveAll(delegate(CollectableType type)
		{
			int index = (int)type;
			return type == CollectableType.ScareCard || type == CollectableType.Count
				|| index >= GameData.Instance.CurrentPlayerData.BoostUnlockLevel.Count
				|| GameData.Instance.CurrentPlayerData.BoostUnlockLevel[index] == -1;
		});

		if (RequestMultiCollectableSpawnerSpawn(ref itemSubType))
			return true;

		if (candidates.Count == 0)
			return false;

		itemSubType = Tools.GetRandomElementFromList(candidates);
		return true;
	}

	#endregion
	//================================================================================
	#region Score

	public int GetScoreForStar(int star)
	{
		switch (star)
		{
			case 0:
				return CurrentLevelData.ScoreForOneStar;
			case 1:
				return CurrentLevelData.ScoreForTwoStar;
			case 2:
				return CurrentLevelData.ScoreForThreeStar;
		}
		return 0;
	}

	public int GetStarCountForScore(float score)
	{
		for (int i = 2; i >= 0; --i)
		{
			if (GetScoreForStar(i) <= (int)score)
				return i + 1;
		}
		return 0;
	}

	/// <summary>
	/// Ends the chase: the hero (and Archie) brake, the run's score is filled and merged into the
	/// bests, and a win at the highest open difficulty opens the next one.
	/// </summary>
	public override void EndGame(bool win)
	{
		_MCController.enabled = false;
		_gameState = win ? GameState.Win : GameState.Fail;
		_deadTimer.Restart(-1);
		GameManager.CurrentMinigame = Minigame.ChaseArchie;

		GameUIManager.Instance.HideWindow("HUD");

		CA_HUDData hud = ManagerSingleton<CA_HUDData>.Instance;
		hud.IsPounceActivated = false;
		hud.IsGoodJobActivated = win;

		if (win)
		{
			_MCControl.StatusFlags.SetFlag(ChaseArchieMCControl.eStatusFlags.ke_Win);

			if (GameManager.SelectedDifficulty >= GameData.Instance.CurrentPlayerData.MiniGamesUnlockDifficultyLevel[(int)Minigame.ChaseArchie] && !IsTutorialLevel)
			{
				GameData.Instance.CurrentPlayerData.MiniGamesUnlockDifficultyLevel[(int)Minigame.ChaseArchie] = Math.Min(GameManager.SelectedDifficulty + 1, 30);
			}
		}
		else
		{
			_MCControl.StatusFlags.SetFlag(ChaseArchieMCControl.eStatusFlags.ke_Fail);
			AnalyticsEvent.SendGameAction(GameManager.GetMinigameName(GameManager.CurrentMinigame), "fail", "out of time", string.Empty, GameManager.SelectedDifficulty);
		}

		if (!IsTutorialLevel)
		{
			GameData.RunData run = GameData.Instance.CurrentRunData;
			run.Played = true;
			run.Win = win;
			run.CoinScore = run.Coins * kCoinScore;
			run.DifficultyBonus = win ? kScorePerDifficultyLevel * GameManager.SelectedDifficulty : 0;
			run.TimeBonus = win ? (int)(kScorePerTimeLeft * _gameTimer.GetTimeLeft()) : 0;
			run.StarCount = win ? GetStarCountForScore(GameData.Instance.GetMinigameTotalScore()) : 0;
			run.TotalScore = GameData.Instance.GetMinigameTotalScore();

			GameData.Instance.AddScore((long)run.DistanceScore);
			GameData.Instance.AddScore((long)run.CoinScore);
			GameData.Instance.AddScore((long)run.DifficultyBonus);
			GameData.Instance.AddScore((long)run.TimeBonus);

			// The previous best, for the tally screen's new high score.
			CA_TallyScreen.sLastHighScore = GameData.Instance.CurrentPlayerData.RunsBestData[(int)Minigame.ChaseArchie].LevelData[GameManager.SelectedDifficulty].TotalScore;
			GameData.Instance.CurrentPlayerData.RunsBestData[(int)Minigame.ChaseArchie].LevelData[GameManager.SelectedDifficulty].MergeBestData(run);
		}
		else
		{
			StopSpawningBlocks = true;
		}

		base.EndGame(win);
	}

	#endregion
}

/*
 * Runs the end-of-run tally window as a frame-driven state machine. Open resets the UI and enters
 * PointCountingDifficultyBonus, and each Update calls UpdateState, which moves through the states
 * on timers. The states count up the score labels, pop the stars, fill the XP bar, flip to the
 * level-up panel, list unlocks, offer a boost or monster purchase, and end in FinalResult.
 * SetState always runs OnStateEnd for the old state before OnStateStart for the new one, and
 * either may chain into further states. Each exit button sets _isBusy, saves once through
 * SaveGameData, and starts a coroutine that waits for ads and the end-level image before closing
 * and navigating.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;

/// <summary>
/// One window instance is reused across runs; Open resets every per-run field, so any new per-run
/// state must also be reset there or in SetStartInterfaceValues.
/// </summary>
public class CA_TallyScreen : UIWindow
{
	/// <summary>
	/// Used as the cumulative score the XP bar starts from when the total-score state begins; this
	/// class reads it but never writes it.
	/// </summary>
	public static float sLastTotalPoints = 0;
	/// <summary>
	/// Shown in the high-score label on open, and compared with the run's total score when
	/// PointCountingTotalScore ends to decide whether to play the new-high-score effects.
	/// </summary>
	public static int sLastHighScore = 0;

	/// <summary>
	/// Every exit coroutine polls IsDone on this after ShowBurstlyInterstitial; a null reference
	/// skips both the show and the wait.
	/// </summary>
	[SerializeField]
	protected BurstlyInterstitial _burstlyPostGameInterstitial;

	/// <summary>
	/// Shown first in every exit routine and waited on the same way; null skips it.
	/// </summary>
	[SerializeField]
    protected ELVOFENPromoterInterstitial _elvofenPromoterPostGameInterstitial;

	/// <summary>
	/// Shown on Open when enabled in the ad data, and hidden on Close and before the full-screen
	/// end-level image.
	/// </summary>
	[SerializeField]
	protected CyteraBanner _cyteraBanner;

	[SerializeField]
	protected GameObject _nextLevelButton;

	/// <summary>
	/// The score panel and level-up panel are the two faces of the flip animation; only one is
	/// active at a time, and both rotations are reset on open and after a level-up flip.
	/// </summary>
	[SerializeField]
	protected GameObject _scorePanel;
	[SerializeField]
	protected GameObject _levelUpPanel;

	[SerializeField]
	protected UILabel _difficultyBonusLabel;

	[SerializeField]
	protected UILabel _timeBonusLabel;

	[SerializeField]
	protected UILabel _coinsLabel;

	[SerializeField]
	protected UILabel _totalScoreLabel;

	[SerializeField]
	protected UILabel _highScoreLabel;

	/// <summary>
	/// Played when PointCountingTotalScore ends with a total above sLastHighScore.
	/// </summary>
	[SerializeField]
	protected ParticleSystem _highScoreParticleSystem;

	/// <summary>
	/// Activated when the total-score state starts, unless the player is already at max level; its
	/// tween has to finish before XP counting begins.
	/// </summary>
	[SerializeField]
	protected GameObject _xpBarObject;
	[SerializeField]
	protected UITweener _xpBarTween;
	[SerializeField]
	protected UISlider _xpBarSlider;
	[SerializeField]
	protected ParticleSystem _xpSparkleParticle;

	/// <summary>
	/// Revealed once XP counting finishes, showing the player's current coins and second-chance
	/// count.
	/// </summary>
	[SerializeField]
	protected GameObject _statusBarObject;
	[SerializeField]
	protected UITweener _statusBarTween;
	[SerializeField]
	protected UILabel _statusBarCoinLabel;
	[SerializeField]
	protected UILabel _statusBarSecondChanceLabel;

	[SerializeField]
	protected UILabel _stageLabel;


	[SerializeField]
	protected UILabel _levelLabel;
	[SerializeField]
	protected ParticleSystem _levelUpParticle;
	
	[SerializeField]
	protected UIButton _flipToLevelUpButton;
	/// <summary>
	/// Parallel lists indexed by slot; the Unlocks state fills up to three slots, so each list
	/// needs at least three entries.
	/// </summary>
	[SerializeField]
	protected List<UILabel> _unlockTextLabels;
	[SerializeField]
	protected List<UISprite> _unlockIconSprites;

	[SerializeField]
	protected UIButton _replayButton;
	[SerializeField]
	protected UIButton _shareButton;
	[SerializeField]
	protected UIButton _nextButton;
	/// <summary>
	/// The four star lists are indexed in parallel, and SetStartInterfaceValues touches indices 0
	/// to 2, so each list must hold at least three elements.
	/// </summary>
	[SerializeField]
	protected List<UISprite> _stars;
	[SerializeField]
	protected List<UISprite> _starsGrayed;
	[SerializeField]
	protected List<UITweener> _starsTweener;
	[SerializeField]
	protected List<ParticleSystem> _starsParticle;

	[SerializeField]
	protected UILabel _winLabel;
	[SerializeField]
	protected UILabel _failLabel;

	[SerializeField]
	protected GameObject _homeIcon;
	[SerializeField]
	protected GameObject _levelSelectIcon;

	/// <summary>
	/// When a scare card is won, this texture slides in from the _scareCardGotoTransform position
	/// to its own placed position, stays, and then slides back.
	/// </summary>
	[SerializeField]
	protected UITexture _scareCardUITexture;
	[SerializeField]
	protected Transform _scareCardGotoTransform;

	[SerializeField]
	protected GameObject _flipToScoreCounting;
	[SerializeField]
	protected GameObject _flipToLevel;

	/// <summary>
	/// Starts as None on Open, so the first SetState call ends no state.
	/// </summary>
	protected State _currentState;
	/// <summary>
	/// Reset to zero by every SetState and advanced by Time.deltaTime in UpdateState; all timed
	/// transitions and the flip animation read it.
	/// </summary>
	float _timeSinceLastState = 0.0f;

	/// <summary>
	/// The length in seconds of each label count-up; the state timers in UpdateState are built from
	/// it.
	/// </summary>
	protected float _animationDuration = 2.0f;

	/// <summary>
	/// Kept apart from _labelAnimations so the star check can read its running value while the list
	/// drives it.
	/// </summary>
	LabelAnimation TotalScoreAnimation;

	/// <summary>
	/// The boost type unlocked by this run's level-up, or None; set in Unlocks, and read by
	/// BoostPopup and by the store routine.
	/// </summary>
	PowerupType _newUnlocked = PowerupType.None;

	/// <summary>
	/// Captured in Awake before anything moves the buttons, so the replay button can be put back or
	/// shifted into the next button's slot.
	/// </summary>
	Vector3 _baseReplayPosition;
	Vector3 _baseNextPosition;

	/// <summary>
	/// Set when XP counting ends; it makes a flip back to the score panel go to FinalResult instead
	/// of recounting.
	/// </summary>
	bool _finishedCountingScore = false;
	/// <summary>
	/// Set when Unlocks ends; it makes a later flip to the level-up panel go to FinalResult instead
	/// of replaying LevelUp.
	/// </summary>
	bool _finishedLevelUp = false;
	/// <summary>
	/// The animated cumulative score on the XP bar, counted from sLastTotalPoints up to the
	/// character's current cumulative score.
	/// </summary>
	float _currentXPTotalScore = 0;
	/// <summary>
	/// The cumulative scores at the start of the displayed level and of the next level; the slider
	/// fraction is measured between them.
	/// </summary>
	float _startLevelTotalScore = 0;
	float _nextLevelTotalScore = 0;
	/// <summary>
	/// Score per second, set so the full XP gap takes about two seconds.
	/// </summary>
	float _xpCountSpeed = 0;
	int _currentXPLevel = 0;
	/// <summary>
	/// The value of _timeSinceLastState when XP counting finished; the one-second hold before
	/// leaving the state is measured from it.
	/// </summary>
	float _timeXPBarFinished = 0.0f;
	/// <summary>
	/// -1 means XP counting has not finished. Any other value means it has finished, and
	/// UpdateState then adds elapsed time to it each frame.
	/// </summary>
	float _XPBarTimeSinceFinishCounting = 0.0f;
	List<LabelAnimation> _labelAnimations = new List<LabelAnimation>();

	/// <summary>
	/// One flag per star, sized to _stars in Awake, so each star pops only once per open.
	/// </summary>
	List<bool> _starsActivated;

	/// <summary>
	/// Set by every exit and share button so repeated presses are ignored; Open and the share popup
	/// callback clear it.
	/// </summary>
	bool _isBusy;
	/// <summary>
	/// Makes SaveGameData run once per open even though several paths call it.
	/// </summary>
	bool _hasSaved;

	/// <summary>
	/// Either bundle callback sets this, so PlayNextRoutine continues whether the loading image
	/// loaded or failed.
	/// </summary>
	bool _hasLoadedLoadingScreen = false;

	/// <summary>
	/// Scare card timeline: 1 s sliding in, 5 s holding, 1 s sliding out, so it is hidden after 7
	/// s.
	/// </summary>
	const float _kScareCardMoveTime = 1.0f;
	const float _kScareCardStayTime = 5.0f;

	Vector3 _scareCardStartingPosition;
	Vector3 _scareCardGotoPosition;
	float _scareCardElapsedTime;

	int _newUnlockLevel;
	/// <summary>
	/// The store entry whose TypeName matches _newUnlocked; its Levels array supplies the title key
	/// and price for _newUnlockLevel.
	/// </summary>
	Store_Data.JSONTabBoost.JSONItem _newUnlockData = null;

	SharePopup.SharePopupClickDelegate _sharePopupDelegate;

	/// <summary>
	/// Loaded only while the player still has locked scare cards; null means the scare card step is
	/// skipped.
	/// </summary>
	ScareCardsData _data;

	/// <summary>
	/// Runs once per instance. It checks the required references, sizes the star flags, builds the
	/// popup delegates, loads scare card data only when needed, and hides the scare card texture.
	/// </summary>
	protected void Awake()
	{
		DebugTools.Assert( _nextLevelButton != null, string.Format( "ChaseArchie_TallyScreen {0} has no _nextLevelButton\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _difficultyBonusLabel != null, string.Format( "ChaseArchie_TallyScreen {0} has no _levelBonusLabel\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _timeBonusLabel != null, string.Format( "ChaseArchie_TallyScreen {0} has no _timeBonusLabel\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _coinsLabel != null, string.Format( "ChaseArchie_TallyScreen {0} has no _coinsLabel\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _totalScoreLabel != null, string.Format( "ChaseArchie_TallyScreen {0} has no _totalScoreLabel\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _highScoreLabel != null, string.Format( "ChaseArchie_TallyScreen {0} has no _highScoreLabel\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _levelLabel != null, string.Format( "ChaseArchie_TallyScreen {0} has no _levelLabel\n", DebugTools.GetHierarchy( gameObject ) ) );

		_isBusy = false;

		_starsActivated = new List<bool>();

		_closePopupMenuOkDelegate = new PopupMenu.PopupMenuOkDelegate( ClosePopupDelegate );

		// Adds one false flag per star, so _starsActivated has as many entries as _stars.
		for( int i = 0; i < _stars.Count; ++i )
		{
			DebugTools.Assert( _stars[i] != null, string.Format( "ChaseArchie_TallyScreen {0} has no Star #{1}\n", DebugTools.GetHierarchy( gameObject ), i + 1 ) );

			_starsActivated.Add( false );
		}

		// Taken before any state moves the replay button, so these are the layout positions.
		_baseReplayPosition = _replayButton.transform.localPosition;
		_baseNextPosition = _nextButton.transform.localPosition;

		_sharePopupDelegate = new SharePopup.SharePopupClickDelegate( SharePopupDelegate );

		// When every scare card is unlocked, _data stays null and the total-score state logs an
		// error rather than showing a card.
		if ( GameData.Instance.CurrentPlayerData.UnlockedScareCards.Count < (int)ScareCard.COUNT )
		{ 
			_data =  Resources.Load( "Services/ScareCardsData" ) as ScareCardsData;
		}

		_scareCardUITexture.gameObject.SetActive( false );
	}

	/// <summary>
	/// Resets the per-open flags and the UI before entering the first counting state.
	/// SetStartInterfaceValues must run first: it disables the score labels, and the LabelAnimation
	/// built by the first state re-enables its label, so reversing the order would leave the
	/// difficulty label hidden.
	/// </summary>
	public override void Open()
	{
		base.Open();

		Debug.Log( "Robin :Awake Point 1" );

		_isBusy = false;
		_hasSaved = false;

		SetStartInterfaceValues();

		_finishedCountingScore = false;
		_finishedLevelUp = false;

		// Setting None first makes OnStateEnd a no-op, so no end logic from the previous run fires
		// again.
		_currentState = State.None;
		SetState(State.PointCountingDifficultyBonus);

		if ( _cyteraBanner != null && AssetBundleJSONDataLoader<AdManager_Data>.Instance.CyteraBannerEnabled )
		{
			_cyteraBanner.Show();
		}

		if (AssetBundleJSONDataLoader<AdManager_Data>.Instance.BurstlyEndLevelBannerEnabled)
		{
			BurstlyPlugin.Instance.ShowAd(BurstlyIds.Instance.PublisherId, BurstlyIds.Instance.GetZoneIdString(BurstlyIds.ZoneIdTypes.EndLevelMenuBanner), BurstlyIds.Instance.GetAdType(BurstlyIds.ZoneIdTypes.EndLevelMenuBanner));
		}

		// Exactly one of the win and fail labels is shown, chosen by the run result.
		_winLabel.gameObject.SetActive(GameData.Instance.CurrentRunData.Win);
		_failLabel.gameObject.SetActive(!GameData.Instance.CurrentRunData.Win);

		// Gives controller navigation a starting button.
		UICamera.selectedObject = GameObject.Find("Button_PlayNext");
	}

	/// <summary>
	/// Hides both banners; the interstitials are handled by the exit routines instead.
	/// </summary>
	public override void Close()
	{
		base.Close();

		BurstlyPlugin.Instance.HideAd(BurstlyPlugin.AdType.Banner);

		if (_cyteraBanner != null)
		{
			_cyteraBanner.Hide();
		}
	}

	/// <summary>
	/// Shows the full-screen end-level image only for a won run at SelectedDifficulty 30 with the
	/// feature enabled, hiding the banners first, and then yields until the image is closed or
	/// closing. In every other case it ends without yielding, so callers continue in the same
	/// frame.
	/// </summary>
	public IEnumerator EndLevelImageRoutine()
	{
		AdManager_Data datas = AssetBundleJSONDataLoader<AdManager_Data>.Instance;

		if(datas.FullScreenEndLevelImageEnabled && GameManager.SelectedDifficulty == 30 && GameData.Instance.CurrentRunData.Win)
		{
			BurstlyPlugin.Instance.HideAd(BurstlyPlugin.AdType.Banner);
			if (_cyteraBanner != null)
			{
				_cyteraBanner.Hide();
			}

			FullScreenEndLevelImage.ShowScreen(string.Empty,string.Empty,datas.FullScreenEndLevelLabelURL,datas.FullScreenEndLevelURL);
			while(FullScreenEndLevelImage.Instance.IsClosedOrClosing == false)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Each exit button works the same way: ignore it while busy, mark busy, save, then start the
	/// matching coroutine.
	/// </summary>
	public void Home()
	{
		if ( _isBusy )
		{
			return;
		}

		_isBusy = true;

		SaveGameData();

		StartCoroutine(HomeRoutine());
	}

	/// <summary>
	/// Runs its body once per open. On a win it reports the achievement counter and adds the total
	/// score for whichever game manager exists, checking ChaseArchieGameManager first. It then
	/// saves and sends achievements and scores, whether the run was won or lost.
	/// </summary>
	public void SaveGameData()
	{
		if(_hasSaved == false)
		{
			if(GameData.Instance.CurrentRunData.Win)
			{
				if(ChaseArchieGameManager.Instance != null)
				{
					UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.ScarePigSaddler, GameManager.SelectedDifficulty);

					GameData.Instance.AddScoreToCatchArchie(GameData.Instance.CurrentRunData.TotalScore);
				}
				else if(ToxicityChallengeGameManager.Instance != null)
				{
					UnityService<GameCenterService>.Instance.ReportAchievementCounter(GameCenterData.AchievementType.SewerSprinter, GameManager.SelectedDifficulty);

					GameData.Instance.AddScoreToToxicity(GameData.Instance.CurrentRunData.TotalScore);
				}
			}

			GameData.Save();

			UnityService<GameCenterService>.Instance.SendAchievementsAndScores();
			_hasSaved = true;
		}
	}

	/// <summary>
	/// Order of steps shared by the exit routines: the promoter ad and wait, the interstitial and
	/// wait, the end-level image, then fade the music, close and navigate.
	/// </summary>
	public IEnumerator HomeRoutine()
	{
		ShowELVOFENPromoterAd();

		while (_elvofenPromoterPostGameInterstitial != null && !_elvofenPromoterPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		ShowBurstlyInterstitial();

		while (_burstlyPostGameInterstitial != null && !_burstlyPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		// The nested enumerator is stepped by hand, so each step of the inner routine costs this
		// coroutine one frame.
		IEnumerator endLevelEnumerator = EndLevelImageRoutine();
		while (endLevelEnumerator.MoveNext())
		{
			yield return null;
		}

		ManagerSingleton<AudioManager>.Instance.FadeMusic(true);
		Close();
		ManagerSingleton<GameManager>.Instance.ReturnToMenu();
	}

	/// <summary>
	/// The same steps as HomeRoutine, but it hands the newly unlocked boost to StoreMenu so the
	/// store can open on it. The SaveGameData call here does nothing when Store has already saved.
	/// </summary>
	public IEnumerator GoToStoreRoutine()
	{
		ShowELVOFENPromoterAd();

		while (_elvofenPromoterPostGameInterstitial != null && !_elvofenPromoterPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		ShowBurstlyInterstitial();

		while (_burstlyPostGameInterstitial != null && !_burstlyPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		IEnumerator endLevelEnumerator = EndLevelImageRoutine();
		while (endLevelEnumerator.MoveNext())
		{
			yield return null;
		}

		ManagerSingleton<AudioManager>.Instance.FadeMusic(true);
		Close();
		SaveGameData();
		// None and 0 are passed on when this run unlocked nothing.
		StoreMenu.StartBoostToShow = _newUnlocked;
		StoreMenu.StartBoostToShowLevel = _newUnlockLevel;
		ManagerSingleton<GameManager>.Instance.ReturnToStore();
	}

	public void LevelSelection()
	{
		if ( _isBusy )
		{
			return;
		}

		_isBusy = true;

		SaveGameData();

		StartCoroutine( LevelSelectionRoutine() );
	}

	/// <summary>
	/// The same steps as HomeRoutine, ending at level selection.
	/// </summary>
	private IEnumerator LevelSelectionRoutine()
	{
		ShowELVOFENPromoterAd();

		while (_elvofenPromoterPostGameInterstitial != null && !_elvofenPromoterPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		ShowBurstlyInterstitial();

		while (_burstlyPostGameInterstitial != null && !_burstlyPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		IEnumerator endLevelEnumerator = EndLevelImageRoutine();
		while (endLevelEnumerator.MoveNext())
		{
			yield return null;
		}

		ManagerSingleton<AudioManager>.Instance.FadeMusic(true);
		Close();
		ManagerSingleton<GameManager>.Instance.ReturnToLevelSelection();
	}

	public void Restart()
	{
		if ( _isBusy )
		{
			return;
		}

		_isBusy = true;

		SaveGameData();

		StartCoroutine( RestartRoutine() );
	}

	/// <summary>
	/// Hides the banner at once rather than waiting for Close. Unlike the other routines it does
	/// not fade the music. It restarts through whichever game manager exists; with neither, the
	/// window just closes.
	/// </summary>
	private IEnumerator RestartRoutine()
	{
		BurstlyPlugin.Instance.HideAd(BurstlyPlugin.AdType.Banner);

		ShowELVOFENPromoterAd();

		while (_elvofenPromoterPostGameInterstitial != null && !_elvofenPromoterPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		ShowBurstlyInterstitial();

		while (_burstlyPostGameInterstitial != null && !_burstlyPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		IEnumerator endLevelEnumerator = EndLevelImageRoutine();
		while (endLevelEnumerator.MoveNext())
		{
			yield return null;
		}

		Close();

		if(ChaseArchieGameManager.Instance != null)
		{
			ChaseArchieGameManager.Instance.RestartLevel();
		}
		else if(ToxicityChallengeGameManager.Instance != null)
		{
			ToxicityChallengeGameManager.Instance.RestartLevel();
		}
	}

	/// <summary>
	/// Difficulties below 30 go on to the next level; at 30 and above the player returns to game
	/// selection.
	/// </summary>
	public void PlayNext()
	{
		if(_isBusy)
		{
			return;
		}

		_isBusy = true;

		SaveGameData();

		if(GameManager.SelectedDifficulty < 30)
		{
			StartCoroutine( PlayNextRoutine() );
		}
		else
		{
			StartCoroutine( GameSelectionRoutine() );
		}
	}

	/// <summary>
	/// The same steps as HomeRoutine, ending at game selection.
	/// </summary>
	public IEnumerator GameSelectionRoutine()
	{
		ShowELVOFENPromoterAd();

		while (_elvofenPromoterPostGameInterstitial != null && !_elvofenPromoterPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		ShowBurstlyInterstitial();

		while (_burstlyPostGameInterstitial != null && !_burstlyPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		IEnumerator endLevelEnumerator = EndLevelImageRoutine();
		while (endLevelEnumerator.MoveNext())
		{
			yield return null;
		}

		ManagerSingleton<AudioManager>.Instance.FadeMusic(true);
		Close();
		ManagerSingleton<GameManager>.Instance.ReturnToGameSelection();
	}

	/// <summary>
	/// Bundle load success callback; it only releases the wait in PlayNextRoutine.
	/// </summary>
	public void OnAtlasLoaded(BundleInfo bundleInfo, object customData)
	{
		_hasLoadedLoadingScreen = true;
	}

	public void OnAtlasLoadFailed(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
	{
		_hasLoadedLoadingScreen = true;
	}

	/// <summary>
	/// Waits for the ads, then loads the loading-screen image bundle and waits on
	/// _hasLoadedLoadingScreen. It has no end-level image step, since PlayNext sends difficulty 30
	/// and above elsewhere.
	/// </summary>
	private IEnumerator PlayNextRoutine()
	{
		ShowELVOFENPromoterAd();

		while (_elvofenPromoterPostGameInterstitial != null && !_elvofenPromoterPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		ShowBurstlyInterstitial();

		while (_burstlyPostGameInterstitial != null && !_burstlyPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		_hasLoadedLoadingScreen = false;
		UnityService<BundleDownloadManager>.Instance.LoadBundle("Image_Background_Loading", false, OnAtlasLoaded, OnAtlasLoadFailed, null);

		while(!_hasLoadedLoadingScreen)
		{
			yield return null;
		}

		// Incremented before the restart so the manager restarts at the next difficulty.
		GameManager.SelectedDifficulty++;

		if(ChaseArchieGameManager.Instance != null)
		{
			ChaseArchieGameManager.Instance.RestartLevel(true);
		}
		else if(ToxicityChallengeGameManager.Instance != null)
		{
			ToxicityChallengeGameManager.Instance.RestartLevel(true);
		}
	}

	/// <summary>
	/// Goes through GoToStoreRoutine, which opens the store on any boost unlocked this run.
	/// </summary>
	public void Store()
	{
		if ( _isBusy )
		{
			return;
		}

		_isBusy = true;

		SaveGameData();

		StartCoroutine( GoToStoreRoutine() );
	}

	/// <summary>
	/// Follows the same steps as HomeRoutine and likewise ends in ReturnToMenu.
	/// </summary>
	private IEnumerator StoreRoutine()
	{
		ShowELVOFENPromoterAd();

		while (_elvofenPromoterPostGameInterstitial != null && !_elvofenPromoterPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		ShowBurstlyInterstitial();

		while (_burstlyPostGameInterstitial != null && !_burstlyPostGameInterstitial.IsDone)
		{
			yield return null;
		}

		IEnumerator endLevelEnumerator = EndLevelImageRoutine();
		while (endLevelEnumerator.MoveNext())
		{
			yield return null;
		}

		ManagerSingleton<AudioManager>.Instance.FadeMusic(true);
		Close();
		ManagerSingleton<GameManager>.Instance.ReturnToMenu();
	}

	/// <summary>
	/// Puts every tally element into its hidden or starting state and clears the unlock data from
	/// the previous run.
	/// </summary>
	void SetStartInterfaceValues()
	{
		_difficultyBonusLabel.enabled = false;
		_coinsLabel.enabled = false;
		_timeBonusLabel.enabled = false;
		_totalScoreLabel.enabled = false;

		_flipToLevelUpButton.gameObject.SetActive(false);
		_xpBarObject.SetActive(false);
		_statusBarObject.SetActive(false);

		_replayButton.gameObject.SetActive(false);
		_nextButton.gameObject.SetActive(false);
		_shareButton.gameObject.SetActive(false);

		_homeIcon.SetActive(false);
		_levelSelectIcon.SetActive(false);

		_newUnlocked = PowerupType.None;
		_newUnlockLevel = 0;
		_newUnlockData = null;

		_scorePanel.transform.rotation = Quaternion.identity;
		_levelUpPanel.transform.rotation = Quaternion.identity;

		foreach (var unlockSprite in _unlockIconSprites)
		{
			unlockSprite.enabled = false;
		}

		foreach (var unlockLabel in _unlockTextLabels)
		{
			unlockLabel.enabled = false;
		}

		// Shows the high score from before this run; it is replaced only when the total-score
		// state ends with a higher total.
		_highScoreLabel.text = SellariaLocalization.Instance.GetFormattedInt(sLastHighScore);

		bool isMissing;
		// If the localization key is missing, an English format string is used so the label still
		// shows the stage.
		string message = SellariaLocalization.Instance.GetValue("CA_Message_Stage", out isMissing);
		if (isMissing)
		{
			Debug.LogError(string.Format("TallyScreen - key {0} not found in {1}", "CA_Message_Stage", SellariaLocalization.Instance.CurrentLanguage));
			message = "Stage {0}";
		}

		_stageLabel.text = string.Format(message, SellariaLocalization.Instance.GetFormattedInt(GameManager.SelectedDifficulty));
		_stageLabel.enabled = true;

		// The displayed level is the zero-based level plus one. After a level-up it is first
		// lowered by one, so XP counting can raise it visibly. For example, progression Level 4
		// after a level-up gives currentLevel 3 and a label of "4".
		int currentLevel = GameData.Instance.GetCurrentCharacterLevelProgression().Level;

		if(GameData.Instance.CurrentRunData.HasLevelledUp)
		{
			currentLevel--;
		}

		_levelLabel.text = (currentLevel + 1).ToString();

		// Fixed at three stars: indices 0 to 2 of every star list must exist.
		for( int i = 0; i < 3; ++i )
		{
			_stars[i].enabled = false;
			_starsActivated[i] = false;
			_starsGrayed[i].enabled = false;
			_starsParticle[i].Stop();
		}
	}

	/// <summary>
	/// Drives the state machine once per frame. Only in FinalResult does it restore the selected
	/// button and let Escape or joystick button 1 go to level selection, and not while the web
	/// manager is active.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		UpdateState();

		if( _currentState == State.FinalResult )
		{
			if (UICamera.selectedObject == null)
			{
				UICamera.selectedObject = GameObject.Find("Button_PlayNext");
			}
			
			if( (Input.GetKeyUp( KeyCode.Escape ) || Input.GetKeyUp( KeyCode.JoystickButton1 )) && !ManagerSingleton<WebManager>.Instance.IsActive())
			{
				LevelSelection();
			}
		}
	}

	/// <summary>
	/// Ignored while either flip is running, so repeated presses do not restart a flip halfway
	/// through.
	/// </summary>
	void FlipToLevelUp()
	{
		if(_currentState != State.FlipToLevelUp && _currentState != State.FlipToScoreCounting)
		{
			SetState(State.FlipToLevelUp);
		}
	}

	void FlipToScoreCounting()
	{
		if(_currentState != State.FlipToLevelUp && _currentState != State.FlipToScoreCounting)
		{
			SetState(State.FlipToScoreCounting);
		}
	}

	/// <summary>
	/// Mutes game audio through VolumeFactorForAd while the ad plays and restores it in the end
	/// callback. Nothing is shown when the feature is disabled or the field is null.
	/// </summary>
	public void ShowELVOFENPromoterAd()
	{
		if(AssetBundleJSONDataLoader<AdManager_Data>.Instance.ELVOFENPromoterEndGameInterstitialEnabled)
		{
			if (_elvofenPromoterPostGameInterstitial != null)
			{
				_elvofenPromoterPostGameInterstitial.ShowAd(() => 
				{
					ManagerSingleton<AudioManager>.Instance.VolumeFactorForAd = 0.0f;

				} , () => 
				{
					ManagerSingleton<AudioManager>.Instance.VolumeFactorForAd = 1.0f;
				});
			}
		}
	}

	/// <summary>
	/// On a win with the feature enabled, the interstitial is shown only when the attempt count is
	/// a multiple of the interval. For example, with an interval of 3, attempts 0, 3 and 6 show it,
	/// so the first, fourth and seventh wins do. The attempt count grows on every win, while the
	/// show count grows only when an ad ends.
	/// </summary>
	public void ShowBurstlyInterstitial()
	{
		if (GameData.Instance.CurrentRunData.Win && AssetBundleJSONDataLoader<AdManager_Data>.Instance.BurstlyPostGameInterstitialEnabled && (AdsManager.Instance.BurstlyPostGameInterstitialShowAttemptCount % AssetBundleJSONDataLoader<AdManager_Data>.Instance.BurstlyPostGameInterstitialInterval == 0))
		{
			if (_burstlyPostGameInterstitial != null)
			{
				_burstlyPostGameInterstitial.ShowAd(() =>
				{
					ManagerSingleton<AudioManager>.Instance.VolumeFactorForAd = 0.0f;
				} , () =>
				{
					AdsManager.Instance.BurstlyPostGameInterstitialShowCount++;
					ManagerSingleton<AudioManager>.Instance.VolumeFactorForAd = 1.0f;
				});
			}
		}

		if (GameData.Instance.CurrentRunData.Win)
		{
			AdsManager.Instance.BurstlyPostGameInterstitialShowAttemptCount++;
		}
	}

	/// <summary>
	/// Nested transitions are possible: OnStateStart may call SetState again, as XPCounting and
	/// BoostPopup do. The inner call then runs OnStateEnd for the intermediate state, and the outer
	/// line below resets the timer a second time.
	/// </summary>
	public void SetState(State newState)
	{
		State previous = _currentState;
		OnStateEnd(previous);

		_currentState = newState;

		OnStateStart(newState);

		_timeSinceLastState = 0.0f;
	}

	/// <summary>
	/// Entry work for each state; some states move on at once by calling SetState.
	/// </summary>
	public void OnStateStart(State state)
	{
		switch(state)
		{
		// Each counting state adds a LabelAnimation that counts its label from 0 to the run value
		// over _animationDuration and plays the flip sound.
		case State.PointCountingDifficultyBonus:
			{
				_scorePanel.gameObject.SetActive(true);
				_levelUpPanel.gameObject.SetActive(false);
				_labelAnimations.Add(new LabelAnimation(_difficultyBonusLabel, ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.Tally.NumberFlip"), GameData.Instance.CurrentRunData.DifficultyBonus, _animationDuration));
			}
			break;
		case State.PointCountingCoins:
			{
				_labelAnimations.Add(new LabelAnimation(_coinsLabel, ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.Tally.NumberFlip"), GameData.Instance.CurrentRunData.CoinScore, _animationDuration));
			}
			break;
		case State.PointCountingTimeBonus:
			{
				_labelAnimations.Add(new LabelAnimation(_timeBonusLabel, ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.Tally.NumberFlip"), GameData.Instance.CurrentRunData.TimeBonus, _animationDuration));
			}
			break;
		// Sets up the XP bar from sLastTotalPoints. For example, with 1500 points and level
		// boundaries at 1000 and 2000, the slider starts at 500/1000 × 0.87 + 0.13 = 0.565.
		case State.PointCountingTotalScore:
			{
				_stageLabel.enabled = false;

				for( int i = 0; i < _stars.Count; ++i )
				{
					_starsGrayed[i].enabled = true;
				}

				_currentXPTotalScore = sLastTotalPoints;
				_currentXPLevel = GameManager.GetLevelByCumulativeScore((int)sLastTotalPoints);
				_startLevelTotalScore = GameManager.GetCumulativeScoreForLevel(_currentXPLevel);
				_nextLevelTotalScore = GameManager.GetCumulativeScoreForLevel(_currentXPLevel + 1);

				if(ShouldSkipXPCounter() == false)
				{
					_xpBarObject.SetActive(true);
					_xpSparkleParticle.Stop();
					_xpBarTween.Reset();
					_xpBarTween.Play(true);
				}

				// Dividing the gap by 2 makes the count take about two seconds: a 600-point gap
				// counts at 300 per second.
				_xpCountSpeed = (GameData.Instance.GetCurrentCharacterLevelProgression().CumulativeScore - _currentXPTotalScore) / 2.0f;

				// Marks XP counting as not finished.
				_XPBarTimeSinceFinishCounting = -1.0f;
				UpdateSlider();

				TotalScoreAnimation = new LabelAnimation(_totalScoreLabel, ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.Tally.NumberFlip"), GameData.Instance.CurrentRunData.TotalScore, _animationDuration);
				_labelAnimations.Add(TotalScoreAnimation);


				#region Scare Card code
				// Any exception in the scare card step is logged as a warning, so the tally goes
				// on. The positions are swapped so the card starts at the goto transform and
				// slides to where the texture was placed.
				try
				{
					if((int)GameData.Instance.CurrentRunData.ScareCardWon < (int)ScareCard.COUNT)
					{
						if(_data != null)
						{
							var cardData = _data.GetScareCard(GameData.Instance.CurrentRunData.ScareCardWon);

							if(cardData != null)
							{
								_scareCardElapsedTime = 0.0f;
								_scareCardStartingPosition = _scareCardGotoTransform.position;
								_scareCardGotoPosition = _scareCardUITexture.transform.position;
								_scareCardUITexture.transform.position = _scareCardStartingPosition;

								var dlc = new CDNUITextureSetter(cardData.ThumbnailAssetName, name, _scareCardUITexture, _scareCardUITexture.gameObject);
								StartCoroutine(dlc.LoadTextureAsync());
							}
						}
						else
						{
							Debug.LogError("Scarecards data is null (could not be init?): bypassing scare card code");
						}
					}
				}
				catch (Exception e)
				{
					Debug.LogWarning("Caught an exception: " + e.ToString());
				}
				#endregion
				break;
			}

		// At max level there is nothing to count, so the state moves on at once, to the flip when
		// the run levelled up and to FinalResult otherwise.
		case State.XPCounting:
			{
				if(ShouldSkipXPCounter())
				{
					if(GameData.Instance.CurrentRunData.HasLevelledUp)
					{
						SetState(State.FlipToLevelUp);
					}
					else
					{
						SetState(State.FinalResult);
					}
				}
			}
			break;
		case State.FlipToLevelUp:
			Debug.Log("Start State FlipToLevelUp");
			break;
		case State.FlipToScoreCounting:
			break;
		// Swaps the visible panel directly, in case LevelUp is entered without the flip having
		// activated it.
		case State.LevelUp:
			_scorePanel.gameObject.SetActive(false);
			_levelUpPanel.gameObject.SetActive(true);
			break;
		// Unlock slots fill in order: the level-up line, then the boost just unlocked or a second
		// chance, then the next boost to come. Up to three label/sprite pairs are used.
		// activatedUnlocksCount is the next free slot.
		case State.Unlocks:
			{
				PowerupType powerupUnlocked = PowerupType.None;
				int newUnlockedLevel = -1;
				
				int activatedUnlocksCount = 0;

				// Slot 0 gets the level-up line, which shows the new zero-based level plus one.
				if(GameData.Instance.CurrentRunData.HasLevelledUp)
				{
					_unlockTextLabels[activatedUnlocksCount].text = string.Format(SellariaLocalization.Instance.GetValue("CA_LevelUp_Description"), GameData.Instance.GetCurrentCharacterLevelProgression().Level + 1);
					SellariaLocalize.AutoFitLabel(_unlockTextLabels[activatedUnlocksCount]);
					_unlockIconSprites[activatedUnlocksCount].spriteName = "Icon_LevelUp";
					_unlockTextLabels[activatedUnlocksCount].enabled = true;
					_unlockIconSprites[activatedUnlocksCount].enabled = true;
					activatedUnlocksCount++;

					// Reports the boost tied to the new level, if any; its unlock level index
					// feeds the title, price and popup.
					ManagerSingleton<GameManager>.Instance.GetUnlockedPowerUpAtLevel(GameData.Instance.GetCurrentCharacterLevelProgression().Level, out powerupUnlocked, out newUnlockedLevel);

					if(powerupUnlocked != PowerupType.None)
					{
						_newUnlocked = powerupUnlocked;
						_newUnlockLevel = newUnlockedLevel;

						// Finds the store entry by comparing the enum name with TypeName; the
						// first match wins.
						foreach (var boost in AssetBundleJSONDataLoader<Store_Data>.Instance.TabBoosts.Items)
						{
							if (boost.TypeName == _newUnlocked.ToString())
							{		
								_newUnlockData = boost;
								break;
							}
						}

						// Builds the title plus a Roman numeral of the level index plus one; for
						// example, index 1 gives "II".
						string unlockText = SellariaLocalization.Instance.GetValue(_newUnlockData.Levels[_newUnlockLevel].TitleKey) + " " + SellariaLocalization.IntToRomanString(_newUnlockLevel + 1);

						_unlockTextLabels[activatedUnlocksCount].text = unlockText;

						string message = unlockText;
						// A price of 0 uses the "unlocked" wording and any other price the
						// "available" wording; BoostPopup uses the same test.
						if (ManagerSingleton<GameManager>.Instance.GetPowerUpPrice(_newUnlocked, _newUnlockLevel) == 0)	
						{
							message = string.Format(SellariaLocalization.Instance.GetValue("Boost_Unlocked"), message);
						} 
						else 
						{
							message = string.Format(SellariaLocalization.Instance.GetValue("Boost_Available"), message);
						}

						_unlockTextLabels[activatedUnlocksCount].text = message;
						SellariaLocalize.AutoFitLabel(_unlockTextLabels[activatedUnlocksCount]);

						_unlockIconSprites[activatedUnlocksCount].spriteName = TempGetPowerupSpriteName(powerupUnlocked);
						_unlockTextLabels[activatedUnlocksCount].enabled = true;
						_unlockIconSprites[activatedUnlocksCount].enabled = true;
						activatedUnlocksCount++;
					}
					else
					{
						_unlockTextLabels[activatedUnlocksCount].text = SellariaLocalization.Instance.GetValue("Unlocked_SecondChance");
						SellariaLocalize.AutoFitLabel(_unlockTextLabels[activatedUnlocksCount]);
						_unlockIconSprites[activatedUnlocksCount].spriteName = "TallyBox_saves";
						_unlockTextLabels[activatedUnlocksCount].enabled = true;
						_unlockIconSprites[activatedUnlocksCount].enabled = true;
						activatedUnlocksCount++;
					}
				}

				// Looks up the next boost from the level after the current one; its unlock level
				// plus one is shown as the level to reach.
				ManagerSingleton<GameManager>.Instance.GetNextUnlockablePowerUpAtLevel(GameData.Instance.GetCurrentCharacterLevelProgression().Level + 1, out powerupUnlocked, out newUnlockedLevel);
				
				if(powerupUnlocked != PowerupType.None)
				{
					int level = 0;				
					level = ManagerSingleton<GameManager>.Instance.GetPowerupUnlockLevel(powerupUnlocked, newUnlockedLevel) + 1;

					_unlockTextLabels[activatedUnlocksCount].text = string.Format(SellariaLocalization.Instance.GetValue("BoostNextBoostAt"), level);
					SellariaLocalize.AutoFitLabel(_unlockTextLabels[activatedUnlocksCount]);
					_unlockIconSprites[activatedUnlocksCount].spriteName = TempGetPowerupSpriteName(powerupUnlocked);
					_unlockTextLabels[activatedUnlocksCount].enabled = true;
					_unlockIconSprites[activatedUnlocksCount].enabled = true;
					activatedUnlocksCount++;
				}	
			}
			break;

		// Records the unlock as the key "type_level", for example "2_1" for enum value 2 at level
		// index 1, and flags a new power-up. It then shows a congratulations popup for a free
		// boost or a buy popup for a paid one. Every answer ends in FinalResult.
		case State.BoostPopup:
			if (_newUnlocked != PowerupType.None)
			{
				string key = ((int)_newUnlocked)+ "_" + _newUnlockLevel;

				GameData.Instance.CurrentPlayerData.NewUnlockedBoostLevel.Add(key);
				GameData.Instance.CurrentPlayerData.HasNewPowerUpUnlocked = true;

				if (ManagerSingleton<GameManager>.Instance.GetPowerUpPrice(_newUnlocked, _newUnlockLevel) == 0)	
				{
					string title = SellariaLocalization.Instance.GetValue("tally_congratulation");
					string phrase = SellariaLocalization.IntToRomanString(_newUnlockLevel + 1);
					string message = string.Format(SellariaLocalization.Instance.GetValue("Boost_Unlocked"), SellariaLocalization.Instance.GetValue(_newUnlockData.Levels[_newUnlockLevel].TitleKey) + " " + phrase);
					_previousSelectedObject = UICamera.selectedObject;
					UICamera.selectedObject = null;
					PopupDialogBuy.ShowPopup(title, _newUnlocked, message , delegate(bool isYes) {		
						SetState(State.FinalResult);
						UICamera.selectedObject = _previousSelectedObject;
					});
				} 
				else 
				{
					// The price is read once and captured, so the yes branch compares and spends
					// the same amount.
					int price = _newUnlockData.Levels[_newUnlockLevel].Price;	

					string title = SellariaLocalization.Instance.GetValue("Boost_Available_Title");
					string boost = SellariaLocalization.Instance.GetValue(_newUnlockData.Levels[_newUnlockLevel].TitleKey);
					string level = SellariaLocalization.IntToRomanString(_newUnlockLevel + 1);
					string message = string.Format(SellariaLocalization.Instance.GetValue("Boost_Available_Content"), boost, level);
					_previousSelectedObject = UICamera.selectedObject;
					UICamera.selectedObject = null;
					PopupDialogBuy.ShowPopup(title, _newUnlocked, message , price.ToString(), delegate(bool isYes) {		
						if (isYes) {
							
							// With enough coins it raises the boost level, spends the coins, logs
							// the purchase, and rewrites any unlock label containing the boost
							// name to the unlocked wording. Otherwise it shows the
							// not-enough-coins popup.
							if(GameData.Instance.CurrentPlayerData.Coins >= price)
							{
								PowerupType powerupType = (PowerupType)Enum.Parse(typeof(PowerupType), _newUnlockData.TypeName);
						
								GameData.Instance.IncreaseBoostItemLevel(powerupType, _newUnlockLevel);
								GameData.Instance.SpendCoins(price);
								AnalyticsEvent.SendInAppCurrencyAction(price, "boost purchase", _newUnlockData.TypeName, 1, GameData.Instance.CurrentPlayerData.Coins, "Tally",_newUnlockLevel);

								foreach(var l in _unlockTextLabels)
								{
									if(l.text.Contains(boost))
									{
										l.text = string.Format(SellariaLocalization.Instance.GetValue("Boost_Unlocked"), boost + " " + level);
									}
								}
							}
							else
							{
								PopupMenu.ShowPopup("StoreNoEnoughCoinTitle", "GotoStoreToBuyCoinPack", ClosePopupDelegate );
							}

							SetState(State.FinalResult);
						}
						else
						{
							SetState(State.FinalResult);
							UICamera.selectedObject = _previousSelectedObject;
						}
					});
				}
			}
			else
			{
				// With no new boost, offers a monster purchase only if a character unlocks at
				// _currentXPLevel, that level is above 1, and the run levelled up. _currentXPLevel
				// is the level the XP count reached.
				GameManager.Characters character = GameSettings_Data.GetUnlockedCharacterAtLevel(_currentXPLevel);

				if (character != GameManager.Characters.Count && _currentXPLevel > 1 && GameData.Instance.CurrentRunData.HasLevelledUp)
				{
					GameData.Instance.CurrentPlayerData.NewUnlockedCharacters.Add((int)character);
					_previousSelectedObject = UICamera.selectedObject;
					UICamera.selectedObject = null;
					PopupDialogBuyMonster.ShowPopup(SellariaLocalization.Instance.GetValue("monster_unlocked_title"), character, string.Format(SellariaLocalization.Instance.GetValue("monster_unlocked"), GameManager.GetCharacterName(character)), GameSettings_Data.GetPriceOfCharacter(character).ToString(), delegate(bool isYes){							
						if (isYes) {
							if(GameData.Instance.CurrentPlayerData.Coins >= GameSettings_Data.GetPriceOfCharacter(character))
							{
								GameData.Instance.SpendCoins(GameSettings_Data.GetPriceOfCharacter(character));
								GameData.Instance.CurrentPlayerData.CharacterLockStatus[(int)character] = true;								
								AnalyticsEvent.SendInAppCurrencyAction(GameSettings_Data.GetPriceOfCharacter(character), "Monster purchase", GameManager.GetAnalyticsCharacterName(character), 1, GameData.Instance.CurrentPlayerData.Coins, "Tally", 1);
							}
							else
							{
								PopupMenu.ShowPopup("StoreNoEnoughCoinTitle", "StoreNoEnoughCoinDescription", ClosePopupDelegate );
							}
						}
						UICamera.selectedObject = _previousSelectedObject;
						SetState(State.FinalResult);
					});
				}	
				else
				{
					SetState(State.FinalResult);
				}
			}
			break;
		// Usually a no-op, because an exit button or an earlier call has already saved.
		case State.FinalResult:
			SaveGameData();
			break;
		}
	}

	/// <summary>
	/// Advances the state timer, runs the current state's per-frame logic, then updates the label
	/// animations, the scare card slide and the XP finish timer, in that order.
	/// </summary>
	public void UpdateState()
	{
		_timeSinceLastState += Time.deltaTime;

		switch(_currentState)
		{
		case State.PointCountingDifficultyBonus:
			{
				// With the default 2 s duration the difficulty and coin states each last 2.5 s,
				// and the time-bonus state lasts 4 s before the total is counted.
				if(_timeSinceLastState > _animationDuration + 0.5f)
				{
					SetState(State.PointCountingCoins);
				}
			}
			break;

		case State.PointCountingCoins:
			{
				if(_timeSinceLastState > _animationDuration + 0.5f)
				{
					SetState(State.PointCountingTimeBonus);
				}
			}
			break;
		case State.PointCountingTimeBonus:
			{
				if(_timeSinceLastState > _animationDuration + 2.0f)
				{
					SetState(State.PointCountingTotalScore);
				}
			}
			break;
		// Pops star i once the animated total passes that star's threshold and i is below the
		// run's StarCount. The threshold is 0 when neither game manager exists.
		case State.PointCountingTotalScore:
			{
				if(TotalScoreAnimation != null)
				{
					for( int i = 0; i < _stars.Count; ++i )
					{
						float scoreForStar = 0.0f;

						if(ChaseArchieGameManager.Instance != null)
						{
							scoreForStar = ChaseArchieGameManager.Instance.GetScoreForStar(i);
						}
						else if(ToxicityChallengeGameManager.Instance != null)
						{
							scoreForStar = ToxicityChallengeGameManager.Instance.GetScoreForStar(i);
						}

						bool isStarActivated = TotalScoreAnimation.CurrentValue > scoreForStar && i < GameData.Instance.CurrentRunData.StarCount;

						if( isStarActivated && _starsActivated[i] != isStarActivated )
						{
							_stars[i].enabled = true;
							_starsActivated[i] = true;
							_starsTweener[i].Reset();
							_starsTweener[i].Play(true);
							_starsParticle[i].Play();
							ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.Tally.StarPop").Play();
						}
					}
				}

				// The state ends after _animationDuration. The total-score animation stays in
				// _labelAnimations and keeps running into XP counting.
				if(_timeSinceLastState > _animationDuration)
				{
					SetState(State.XPCounting);
				}
			}
			break;

		// Counting waits until the bar's show tween has disabled itself, and stops when the finish
		// sentinel is set.
		case State.XPCounting:
			{
				if(!_xpBarTween.enabled && _XPBarTimeSinceFinishCounting == -1.0f)
				{
					if(!_xpSparkleParticle.isPlaying)
					{
						_xpSparkleParticle.Play();
					}

					if(! ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.Tally.XPBar").IsPlaying() )
					{
						ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.Tally.XPBar").Play();
					}

					float currentCount = _xpCountSpeed * Time.deltaTime;
					float beforeAddXPScore = _currentXPTotalScore;
					// Clamped to the character's cumulative score, so the count never overshoots
					// the target.
					_currentXPTotalScore = Mathf.Min(_currentXPTotalScore + currentCount, GameData.Instance.GetCurrentCharacterLevelProgression().CumulativeScore);

					// Handles one level crossing per frame. For example, with boundaries 1000 and
					// 2000, going from 1950 to 2050 raises the level and moves the boundaries to
					// 2000 and 3000.
					if( beforeAddXPScore < _nextLevelTotalScore && _currentXPTotalScore >= _nextLevelTotalScore)
					{
						_currentXPLevel++;
						_startLevelTotalScore = GameManager.GetCumulativeScoreForLevel(_currentXPLevel);
						_nextLevelTotalScore = GameManager.GetCumulativeScoreForLevel(_currentXPLevel + 1);
						ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.Tally.HighScore").Play();
						_levelUpParticle.Play();
						_levelLabel.text = SellariaLocalization.Instance.GetFormattedInt(_currentXPLevel + 1);
					}

					UpdateSlider();

					// Finishes when the target is reached or the counted score is at max level. It
					// records the finish time, stops the effects, plays the bar tween in reverse
					// and slides in the status bar.
					if( (_XPBarTimeSinceFinishCounting == -1.0f && _currentXPTotalScore >= GameData.Instance.GetCurrentCharacterLevelProgression().CumulativeScore) || GameManager.GetLevelByCumulativeScore((int)_currentXPTotalScore) == GameManager.kMaxPlayerLevel)
					{
						_timeXPBarFinished = _timeSinceLastState;

						_XPBarTimeSinceFinishCounting = 0.0f;
						_xpSparkleParticle.Stop();
						ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.Tally.XPBar").Stop();
						_xpBarObject.SetActive(true);

						_xpBarTween.Play(false);

						_statusBarObject.SetActive(true);
						_statusBarTween.Reset();
						_statusBarTween.Play(true);

						_statusBarCoinLabel.text = SellariaLocalization.Instance.GetFormattedInt(GameData.Instance.CurrentPlayerData.Coins);
						_statusBarSecondChanceLabel.text = GameData.Instance.CurrentPlayerData.SecondChanceCount.ToString();
					}
				}

				// Holds for one second after finishing, then flips to level-up if the run levelled
				// up, or goes to FinalResult otherwise.
				if(_XPBarTimeSinceFinishCounting != -1.0f && _timeSinceLastState - _timeXPBarFinished > 1.0f)
				{	
					if(GameData.Instance.CurrentRunData.HasLevelledUp)
					{
						SetState(State.FlipToLevelUp);
					}
					else
					{
						SetState(State.FinalResult);
					}
				}
			}
			break;
		// The first flip leads to LevelUp; once Unlocks has ended it leads straight to
		// FinalResult. The flip button stays selected during the animation.
		case State.FlipToLevelUp:
			{
				UpdateFlipState(_scorePanel, _levelUpPanel, _finishedLevelUp ? State.FinalResult : State.LevelUp);
				UICamera.selectedObject = GameObject.Find("Button_FlipToLevelUp");
				break;
			}
		// Before XP counting has finished, flipping back restarts counting at PointCountingCoins;
		// after that it leads to FinalResult.
		case State.FlipToScoreCounting:
			{
				UpdateFlipState(_levelUpPanel, _scorePanel, _finishedCountingScore ? State.FinalResult : State.PointCountingCoins);	
				UICamera.selectedObject = GameObject.Find("Button_FlipToScoreCounting");
				break;
			}
		case State.LevelUp:
			{
				// Waits 0.2 s, or moves on at once when there was no level-up.
				if(_timeSinceLastState > 0.2f || !GameData.Instance.CurrentRunData.HasLevelledUp)
				{
					SetState(State.Unlocks);
				}
			}
			break;
		// Unlocks lasts a single frame; its work is done in OnStateStart.
		case State.Unlocks:
			{
				SetState(State.BoostPopup);
			}
			break;
		// Re-activates the final buttons every frame while the window stays in this state.
		case State.FinalResult:
			{
				_homeIcon.SetActive(true);
				_levelSelectIcon.SetActive(true);
				_shareButton.gameObject.SetActive(true);
			}
			break;
		}

		// Removes finished animations in place; stepping i back keeps the next element from being
		// skipped.
		for (int i = 0; i < _labelAnimations.Count; ++i)
		{
			_labelAnimations[i].Update();
			if (_labelAnimations[i].Finished)
			{
				_labelAnimations.RemoveAt(i);
				--i;
			}
		}

		// A quadratic ease: at 0.5 s the ratio is 0.25, so the card has covered a quarter of the
		// path. It holds until 6 s, eases back until 7 s, then resets and hides.
		if(_scareCardUITexture.gameObject.activeInHierarchy)
		{
			_scareCardElapsedTime += Time.deltaTime;
			if(_scareCardElapsedTime < _kScareCardMoveTime)
			{
				float ratio = _scareCardElapsedTime / _kScareCardMoveTime;
				ratio *= ratio;
				_scareCardUITexture.transform.position = Vector3.Lerp(_scareCardStartingPosition, _scareCardGotoPosition, ratio);
			}
			else if(_scareCardElapsedTime < _kScareCardMoveTime + _kScareCardStayTime)
			{
				_scareCardUITexture.transform.position = _scareCardGotoPosition;
			}
			else if(_scareCardElapsedTime < _kScareCardMoveTime * 2.0f + _kScareCardStayTime)
			{
				float slideBackTime = _scareCardElapsedTime - _kScareCardMoveTime - _kScareCardStayTime;
				float ratio = slideBackTime / _kScareCardMoveTime;
				ratio *= ratio;
				_scareCardUITexture.transform.position = Vector3.Lerp(_scareCardGotoPosition, _scareCardStartingPosition, ratio);
			}
			else
			{
				_scareCardUITexture.transform.position = _scareCardStartingPosition;
				_scareCardUITexture.gameObject.SetActive(false);
			}
		}

		// Counts time since XP counting finished; it stays at -1 until then.
		if( _XPBarTimeSinceFinishCounting != -1.0f )
		{
			_XPBarTimeSinceFinishCounting += Time.deltaTime;
		}
	}

	/// <summary>
	/// Maps progress within the level onto 0.13 to 1.0. For example, half a level gives 0.5 × 0.87
	/// + 0.13 = 0.565, and an empty level starts at 0.13.
	/// </summary>
	private void UpdateSlider()
	{
		_xpBarSlider.sliderValue = (( _currentXPTotalScore - _startLevelTotalScore )/(_nextLevelTotalScore - _startLevelTotalScore)) * 0.87f + 0.13f;
	}

	/// <summary>
	/// Turns the current panel from 0° to 90° during the first 0.25 s, then shows the next panel
	/// turning from 90° back to 0° by 0.5 s, and then enters nextState. For example, at 0.1 s the
	/// ratio is 0.2 and the current panel is at 36°.
	/// </summary>
	private void UpdateFlipState(GameObject currentPanel, GameObject nextPanel, State nextState)
	{
		const float kFlipSpeed = 1.0f;
		const float kFlipHalfRatio = 0.5f;

		float ratio = Mathf.Clamp(_timeSinceLastState / (kFlipHalfRatio / kFlipSpeed), 0.0f, 1.0f);

		currentPanel.gameObject.SetActive( ratio < kFlipHalfRatio );
		nextPanel.gameObject.SetActive( ratio >= kFlipHalfRatio );

		if(ratio < kFlipHalfRatio)
		{
			currentPanel.transform.rotation = Quaternion.Euler( 0.0f, 180.0f * ratio, 0.0f );
		}
		else
		{
			nextPanel.transform.rotation = Quaternion.Euler( 0.0f, 180.0f * (1.0f - ratio) , 0.0f );
		}

		if(_timeSinceLastState > (kFlipHalfRatio / kFlipSpeed))
		{
			SetState(nextState);
		}
	}

	/// <summary>
	/// Exit work for each state; it runs before the next state's entry work.
	/// </summary>
	public void OnStateEnd(State state)
	{
		switch(state)
		{
		case State.PointCountingTotalScore:
			{
				// Only the label and effects change here; sLastHighScore itself is not updated.
				if(GameData.Instance.CurrentRunData.TotalScore > sLastHighScore)
				{
					_highScoreLabel.text = SellariaLocalization.Instance.GetFormattedInt(GameData.Instance.CurrentRunData.TotalScore);
					_highScoreParticleSystem.Play();
					ManagerSingleton<AudioManager>.Instance.GetAudioNode("SFX.UI.Tally.HighScore").Play();
				}
			}
			break;
		// Reveals the replay and flip buttons. If the next difficulty is not unlocked for the
		// current minigame, it hides Next, moves Replay into Next's slot, selects it, and points
		// the flip buttons' down navigation at it.
		case State.XPCounting:
			{
				_flipToLevelUpButton.gameObject.SetActive(true);
				_replayButton.gameObject.SetActive(true);

				bool isUnlocked = GameManager.SelectedDifficulty < GameData.Instance.CurrentPlayerData.MiniGamesUnlockDifficultyLevel[(int)GameManager.CurrentMinigame];
				if(isUnlocked)
				{
					_replayButton.transform.localPosition = _baseReplayPosition;
					_nextButton.gameObject.SetActive(true);
				}
				else
				{
					_replayButton.transform.localPosition = _baseNextPosition;
					UICamera.selectedObject = _replayButton.gameObject;
					_flipToLevel.GetComponent<UIButtonKeys>().selectOnDown = _replayButton.gameObject.GetComponent<UIButtonKeys>().selectOnClick;
					_flipToScoreCounting.GetComponent<UIButtonKeys>().selectOnDown = _replayButton.gameObject.GetComponent<UIButtonKeys>().selectOnClick;
					_nextButton.gameObject.SetActive(false);
				}

				_finishedCountingScore = true;
				
				// Creates the preferences if they are missing, so the rate-me check below can read
				// them.
				if(GameData.Instance.Preferences == null)
				{
					GameData.Instance.Preferences = new GameData.PlayerPreferences();
					GameData.Instance.Preferences.RateMeAlreadyShowed = false;
				}
				
				// The flag is set at most once, and only after a three-star run at difficulty 3 or
				// higher.
				if(GameData.Instance.Preferences.RateMeAlreadyShowed == false && GameData.Instance.CurrentRunData.StarCount == 3 && GameManager.SelectedDifficulty >= 3)//only trigger after getting 3 stars for the 3rd level or later
				{
					bool isMissing;
					string title = SellariaLocalization.Instance.GetValue("RateMyAppTitle", out isMissing) + "\n\n";
					string message = SellariaLocalization.Instance.GetValue("RateMyAppMsg", out isMissing);
					
					GameData.Instance.Preferences.RateMeAlreadyShowed = true;
				}
			}
			break;

		// Resets both panel rotations so neither stays half-turned, then points the up navigation
		// of every bottom button at the flip button's target.
		case State.FlipToLevelUp:
			{
				_scorePanel.transform.rotation = Quaternion.identity;
				_levelUpPanel.transform.rotation = Quaternion.identity;

				_buttonFlipToScoreCounting = GameObject.Find("Button_FlipToScoreCounting");

				if(_nextButton.gameObject.activeInHierarchy)
				{
					_buttonPlayNext = _nextButton.gameObject;	
				}
				else
				{
					_buttonPlayNext = _replayButton.gameObject;
				}

				UICamera.selectedObject = _buttonFlipToScoreCounting;
				_selectButtonOnUp = _buttonFlipToScoreCounting.GetComponent<UIButtonKeys>().selectOnClick;
			if ( _buttonPlayNext != null ) _buttonPlayNext.GetComponent<UIButtonKeys>().selectOnUp = _selectButtonOnUp;
				if (_replayButton != null) _replayButton.gameObject.GetComponent<UIButtonKeys>().selectOnUp = _selectButtonOnUp;
				if (_shareButton != null) _shareButton.gameObject.GetComponent<UIButtonKeys>().selectOnUp = _selectButtonOnUp;
				if (_homeIcon != null) _homeIcon.gameObject.GetComponent<UIButtonKeys>().selectOnUp = _selectButtonOnUp;
				if (_levelSelectIcon != null) _levelSelectIcon.gameObject.GetComponent<UIButtonKeys>().selectOnUp = _selectButtonOnUp;

			}
			
			break;
		// Selects the other flip button and points the bottom buttons' up navigation at its
		// target.
		case State.FlipToScoreCounting:
			{
				_buttonFlipToLevelUp = GameObject.Find("Button_FlipToLevelUp");
				UICamera.selectedObject = _buttonFlipToLevelUp;

				if(_nextButton.gameObject.activeInHierarchy)
				{
					_buttonPlayNext = _nextButton.gameObject;	
				}
				else
				{
					_buttonPlayNext = _replayButton.gameObject;
				}

				_selectButtonOnUp = _buttonFlipToLevelUp.GetComponent<UIButtonKeys>().selectOnClick;
			if ( _buttonPlayNext != null ) _buttonPlayNext.GetComponent<UIButtonKeys>().selectOnUp = _selectButtonOnUp;
				if (_replayButton != null) _replayButton.gameObject.GetComponent<UIButtonKeys>().selectOnUp = _selectButtonOnUp;
				if (_shareButton != null) _shareButton.gameObject.GetComponent<UIButtonKeys>().selectOnUp = _selectButtonOnUp;
				if (_homeIcon != null) _homeIcon.gameObject.GetComponent<UIButtonKeys>().selectOnUp = _selectButtonOnUp;
				if (_levelSelectIcon != null) _levelSelectIcon.gameObject.GetComponent<UIButtonKeys>().selectOnUp = _selectButtonOnUp;
			}
			break;
		// Marks the level-up sequence as done, so a later flip to the level-up panel goes to
		// FinalResult.
		case State.Unlocks:
			{
				_finishedLevelUp = true;
			}
			break;
		}
	}

	/// <summary>
	/// Maps each power-up to a fixed English name; any value not listed gives an empty string.
	/// </summary>
	string TempGetPowerupName(PowerupType powerupType)
	{
		switch(powerupType)
		{
		case PowerupType.Magnet:
			return "magnet";
		case PowerupType.Invulnerability:
			return "invulnerability";
		case PowerupType.BigCoin:
			return "big coin";
		case PowerupType.TimeBonus:
			return "time bonus";
		case PowerupType.CoinMultiplier:
			return "coin multiplier";
		case PowerupType.SpeedBoost:
			return "speed boost";
		case PowerupType.Count:
			return "...count?";
		case PowerupType.None:
			return "...none?";
		}

		return string.Empty;
	}

	/// <summary>
	/// Sprite names used in the unlock slots; None, Count and any value not listed give an empty
	/// string.
	/// </summary>
	string TempGetPowerupSpriteName(PowerupType powerupType)
	{
		switch(powerupType)
		{
		case PowerupType.Magnet:
			return "TallyBox_Magnet";
		case PowerupType.Invulnerability:
			return "TallyBox_Invulnerability";
		case PowerupType.BigCoin:
			return "Icon_Big_Coin";
		case PowerupType.TimeBonus:
			return "TallyBox_Time";
		case PowerupType.CoinMultiplier:
			return "TallyBox_2X";
		case PowerupType.SpeedBoost:
			return "TallyBox_Speed";
		case PowerupType.Count:
			return string.Empty;
		case PowerupType.None:
			return string.Empty;
		}
		
		return string.Empty;
	}

	/// <summary>
	/// Fixed English descriptions per power-up; any value not listed gives an empty string.
	/// </summary>
	string TempGetPowerupDescription(PowerupType powerupType)
	{
		switch(powerupType)
		{
		case PowerupType.Magnet:
			return "Attracts surrounding coins for 12 seconds";
		case PowerupType.Invulnerability:
			return "Cannot stumble on obstacles";
		case PowerupType.BigCoin:
			return "Increases coin bonus";
		case PowerupType.TimeBonus:
			return "Increases time bonus";
		case PowerupType.CoinMultiplier:
			return "Multiplies points by 2";
		case PowerupType.SpeedBoost:
			return "Give player a speed boost";
		case PowerupType.Count:
			return "...count?";
		case PowerupType.None:
			return "...none?";
		}
		
		return string.Empty;
	}

	/// <summary>
	/// The selection saved before the share popup opens; it is restored when the popup reports a
	/// click.
	/// </summary>
	GameObject _previousSelected;

	/// <summary>
	/// Clears _isBusy so the exit buttons respond again after sharing.
	/// </summary>
	public void SharePopupDelegate()
	{
		_isBusy = false;
		UICamera.selectedObject = _previousSelected;
	}

	/// <summary>
	/// Clears the selection while the popup is up, so controller input does not reach the tally
	/// buttons behind it.
	/// </summary>
	public void Share()
	{
		if(_isBusy)
		{
			return;
		}

		_isBusy = true;
		_previousSelected = UICamera.selectedObject;
		UICamera.selectedObject = null;
		SharePopup.ShowPopup(_sharePopupDelegate);
	}


	/// <summary>
	/// True when the level for the counted score is at or above kMaxPlayerLevel, because Min equals
	/// the maximum only then.
	/// </summary>
	bool ShouldSkipXPCounter()
	{
		return Mathf.Min(GameManager.kMaxPlayerLevel, GameManager.GetLevelByCumulativeScore((int)_currentXPTotalScore)) == GameManager.kMaxPlayerLevel;
	}

	/// <summary>
	/// Navigation targets looked up when a flip ends; they are used to rewire the up navigation of
	/// the bottom buttons.
	/// </summary>
	GameObject _buttonFlipToScoreCounting, _buttonFlipToLevelUp, _buttonPlayNext;
	GameObject _previousSelectedObject;

	PopupMenu.PopupMenuOkDelegate _closePopupMenuOkDelegate;

	/// <summary>
	/// Restores the selection saved before the boost or monster popup.
	/// </summary>
	void ClosePopupDelegate()
	{
		UICamera.selectedObject = _previousSelectedObject;
	}

	/// <summary>
	/// Listed in flow order. None is the starting value set by Open, and is placed last so it does
	/// not shift the other values.
	/// </summary>
	public enum State
	{
		PointCountingDifficultyBonus = 0,
		PointCountingCoins,
		PointCountingTimeBonus,
		PointCountingTotalScore,
		XPCounting,
		FlipToLevelUp,
		FlipToScoreCounting,
		LevelUp,
		Unlocks,
		BoostPopup,
		FinalResult,
		None,
	}
	UIButtonKeys _selectButtonOnUp;

	/// <summary>
	/// Counts a label from 0 to a target at a constant speed over a fixed duration, playing the
	/// flip sound until it arrives. For example, a target of 500 over 2 s counts at 250 per second,
	/// about 4.2 per frame at 60 fps.
	/// </summary>
	public class LabelAnimation
	{
		UILabel _label;
		float _currentValue;
		float _wantedValue;

		float _speed;

		bool _finished;

		AudioNode _flipSound;

		/// <summary>
		/// Building the animation immediately enables the label and starts the sound, so creating
		/// it is enough to start the count.
		/// </summary>
		public LabelAnimation(UILabel label, AudioNode flipSound, float wantedValue, float duration)
		{
			_label = label;
			_flipSound = flipSound;
			_currentValue = 0;
			_wantedValue = wantedValue;

			// The speed is fixed here; a negative target counts down at the same constant rate.
			_speed = (_wantedValue - _currentValue) / duration;
			_finished = false;

			_label.enabled = true;
			_flipSound.Play();
		}

		public bool Finished
		{
			get { return _finished; }
		}

		public float CurrentValue
		{
			get {return _currentValue;}
		}

		public void Update()
		{
			if(_finished == false)
			{
				float tempCurCount = _speed * Time.deltaTime;

				// Snaps to the target once the remaining distance is no more than one frame's
				// step, so the count ends exactly on the target.
				if(Mathf.Abs(_wantedValue - _currentValue) > Mathf.Abs(tempCurCount))
				{
					_currentValue += _speed * Time.deltaTime;
				}
				else
				{
					_currentValue = _wantedValue;
					_finished = true;

					_flipSound.Stop();
				}

				// The label is rewritten every frame until the count finishes, including the frame
				// it snaps to the target.
				_label.text = SellariaLocalization.Instance.GetFormattedInt(_currentValue);
			}
		}
	}
}

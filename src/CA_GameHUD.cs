/*
 * HUD window for a running level that registers with the CA_HUDData singleton in Awake and, on
 * each UpdateHUD call, copies values from CA_HUDData, GameData and the game manager into labels,
 * sliders, particles, buttons and powerup indicators. Cached copies of the last shown values let
 * it touch a widget or restart a tween only when a value changes, and Open resets those caches so
 * the next update rewrites every label. The powerup indicator is shown steadily, hidden while
 * paused, or blinked faster as the powerup runs out. Low battery, the shutdown menu, a shown
 * status bar, app backgrounding and the back key all end in Pause, which hands off to
 * GameUIManager.
 */
using UnityEngine;

public class CA_GameHUD : UIWindow
{
	[SerializeField] private UILabel _coinsLabel	          	                        = null;
	[SerializeField] private UILabel _highScoreLabel                                    = null;
	[SerializeField] private UILabel _highScoreTitleLabel		                        = null;
	[SerializeField] private UILabel _scoreLabel	          	                        = null;
	[SerializeField] private UILabel _secondChanceCountLabel		                    = null;
	[SerializeField] private UnityEngine.GameObject _pounceButton           	        = null;
	[SerializeField] private UnityEngine.GameObject _leanLeftButton			            = null;	
	[SerializeField] private UnityEngine.GameObject _leanRightButton		            = null;
	[SerializeField] private UIRideIndicator _rideIndicator						        = null;
	/// <summary>
	/// Indexed by (int)PowerupType; the array may be shorter than PowerupType.Count and may hold
	/// null entries, so every access checks both first.
	/// </summary>
	[SerializeField] private UnityEngine.GameObject[] _PowerUpIndicators	            = null;
	[SerializeField] private UISlider _rideTimerSlider		                            = null;
	[SerializeField] private UISlider _gameTimerSlider		                            = null;
	[SerializeField] private GameObject _gameTimerObject		                        = null;
	[SerializeField] private ParticleSystem _ridingScoreParticles                       = null;
	[SerializeField] private GameObject _goodJobLabel                                   = null;
	[SerializeField] private GameObject _pauseButton                                    = null;

	/// <summary>
	/// Filled in Awake from the ride timer slider and ride indicator, so UpdateHUD can compare and
	/// set their activeSelf directly.
	/// </summary>
	private GameObject _rideTimerObject;
	private GameObject _rideIndicatorObject;

	[SerializeField] private UITweener _scoreTween                                      = null;
	[SerializeField] private UITweener _coinTween 										= null;
	[SerializeField] private UITweener _clockTween 								  		= null;
	[SerializeField] private UITweener _rideTimerTween							 		= null;
	
	/// <summary>
	/// Restarted once per blink period while the current powerup is below the flash threshold.
	/// </summary>
	private Timer _powerupBlinkTimer                            = new Timer();
	/// <summary>
	/// The powerup the HUD last acted on; UpdateHUD compares it with CA_HUDData.CurrentPowerup to
	/// detect a change.
	/// </summary>
	public PowerupType _currentPowerup                          = PowerupType.None;
	/// <summary>
	/// Tracks whether the current powerup's indicator is active, so SetActive is called only when
	/// the wanted state differs.
	/// </summary>
	private bool _powerUpVisible                                = false;
	
	/// <summary>
	/// Fraction of powerup time left below which the indicator starts blinking instead of staying
	/// on.
	/// </summary>
	private const float _timePercentLeftForPowerupFlash         = 0.75f;
	private const float _powerupFlashOnTimePerPeriodPercent     = 0.5f;
	/// <summary>
	/// Bounds passed with the blink progress to Tools.PercentToRange to choose each blink period's
	/// length in seconds.
	/// </summary>
	private const float kStartBlinkPeriod                       = 1.5f;
	private const float kEndBlinkPeriod                         = 0.4f;
	
	/// <summary>
	/// The -1 starting values differ from any real count or score the data holds other than -1, so
	/// the first UpdateHUD after Open writes every label.
	/// </summary>
	private float _coinsValue							        = -1.0f;
	private float _scoreValue							        = -1.0f;
	private int _secondChanceCount							 	= -1;
	private float _highScoreValue						        = -1.0f;
	
	/// <summary>
	/// Lower bound passed with each timer ratio to Tools.PercentToRange before the result is
	/// written to the slider.
	/// </summary>
	private const float _timerSlidePercentForZero               = 0.15f;
	private const float _rideTimerSlidePercentForZero           = 0.15f;

	private AudioRouteChange  _audioRouteChange;
	private LowBatteryHandler _lowBatteryHandler;
	private ShutdownMenuHandler _shutdownMenuHandler;

	protected void Awake()
	{
		_rideTimerObject = _rideTimerSlider.gameObject;
		_rideIndicatorObject = _rideIndicator.gameObject;
		// The serialized _gameTimerObject is replaced here by the game timer slider's own
		// GameObject.
		_gameTimerObject = _gameTimerSlider.gameObject;

		_scoreTween.enabled	= false;

		// Registers this HUD with the same CA_HUDData singleton that UpdateHUD reads its state
		// from.
		CA_HUDData.Instance.Register( this );
		
		DebugTools.Assert( _coinsLabel != null,                string.Format( "CA_GameHUD {0} has no _coinsLabel\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _highScoreLabel != null,            string.Format( "CA_GameHUD {0} has no _highScoreLabel\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _scoreLabel != null,                string.Format( "CA_GameHUD {0} has no _scoreLabel\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _secondChanceCountLabel != null,            string.Format( "CA_GameHUD {0} has no _saveLabel\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _pounceButton != null,              string.Format( "CA_GameHUD {0} has no _pounceButton\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _leanLeftButton != null,			   string.Format( "CA_GameHUD {0} has no _pounceButton\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _leanRightButton != null,		   string.Format( "CA_GameHUD {0} has no _pounceButton\n", DebugTools.GetHierarchy( gameObject ) ) );
		
		DebugTools.Assert( _gameTimerSlider != null,		   string.Format( "CA_GameHUD {0} has no _gameTimerSlider\n", DebugTools.GetHierarchy( gameObject ) ) );
		DebugTools.Assert( _rideTimerSlider != null,		   string.Format( "CA_GameHUD {0} has no _gameTimerSlider\n", DebugTools.GetHierarchy( gameObject ) ) );

		// All indicators start hidden, matching _powerUpVisible being false and _currentPowerup
		// being None.
		foreach( GameObject powerUpIndicator in _PowerUpIndicators )
		{
			if( powerUpIndicator != null )
			{
				powerUpIndicator.SetActive( false );
			}
		}
		
		_currentPowerup	                                          = PowerupType.None;
		_powerUpVisible	                                          = false;

		_audioRouteChange = gameObject.AddComponent<AudioRouteChange>();
		_audioRouteChange.mo_OnAudioDeviceUnpluggedMethod = AudioDeviceUnplugged;

		// The low battery and shutdown handlers each live on a new standalone GameObject, and both
		// callbacks are routed to LowBattery.
		GameObject lowBatteryHandlerObj = new GameObject();
		lowBatteryHandlerObj.name = "LowBatteryHandler";
		_lowBatteryHandler = lowBatteryHandlerObj.AddComponent<LowBatteryHandler>();
		_lowBatteryHandler.mo_OnLowBatteryMethod = LowBattery;

		GameObject ShutdownHandlerObj = new GameObject();
		ShutdownHandlerObj.name = "ShutdownHandler";
		_shutdownMenuHandler = ShutdownHandlerObj.AddComponent<ShutdownMenuHandler>();
		_shutdownMenuHandler.mo_OnShutdownMenuMethod = LowBattery;

		// Assigning replaces any earlier listener; OnDestroy sets it back to null so the singleton
		// stops calling into this HUD.
		AndroidSettingsManager.Instance.StatusBarVisibilityChanged = new AndroidSettingsManager.StatusBarVisibilityDelegate(StatusBarChanged);
	}

	protected override void Start()
	{
		base.Start();
	}

	void OnDestroy()
	{
		AndroidSettingsManager.Instance.StatusBarVisibilityChanged = null;
	}
	
	public override void Open()
	{
		// Caches are reset before base.Open so the next UpdateHUD sees every value as changed;
		// score and high score widgets are then hidden in a tutorial level.
		_coinsValue							                        = -1.0f;
		_scoreValue							                        = -1.0f;
		_secondChanceCount                                          = -1;
		_highScoreValue						                        = -1.0f;

		base.Open();

		_highScoreLabel.gameObject.SetActive(!((ChaseArchieGameManager)GameManager.Instance).IsTutorialLevel);
		_scoreLabel.gameObject.SetActive(!((ChaseArchieGameManager)GameManager.Instance).IsTutorialLevel);
		_highScoreTitleLabel.gameObject.SetActive(!((ChaseArchieGameManager)GameManager.Instance).IsTutorialLevel);
		
	}

	public override void UpdateHUD()
	{
		CA_HUDData data  = CA_HUDData.Instance;
		// The high score shown is the first entry of RunsBestData at the currently selected
		// difficulty.
		GameData.RunData highestRunData = GameData.Instance.CurrentPlayerData.RunsBestData[0].LevelData[GameManager.SelectedDifficulty];
		
		if( _coinsValue != GameData.Instance.CurrentRunData.Coins )
		{
			_coinsValue						                        = GameData.Instance.CurrentRunData.Coins;
			_coinsLabel.text				                        = SellariaLocalization.Instance.GetFormattedInt( _coinsValue );
			
			// Play the coin anim.
			_coinTween.enabled = true;
			// Reset before Play restarts the coin tween from its beginning on every coin change,
			// even if the previous run has not finished.
			_coinTween.Reset();
			_coinTween.Play(true);
		}

		if( _highScoreValue != highestRunData.TotalScore )
		{
			_highScoreValue			                                = highestRunData.TotalScore;
			_highScoreLabel.text	                                = SellariaLocalization.Instance.GetFormattedInt( _highScoreValue );
		}

		if (_secondChanceCount != GameData.Instance.CurrentPlayerData.SecondChanceCount)
		{
			_secondChanceCount = GameData.Instance.CurrentPlayerData.SecondChanceCount;
			_secondChanceCountLabel.text = SellariaLocalization.Instance.GetFormattedInt(_secondChanceCount);
		}

		if( _scoreValue != GameData.Instance.CurrentRunData.DistanceScore )
		{
			_scoreValue						                        = GameData.Instance.CurrentRunData.DistanceScore;
			_scoreLabel.text				                        = SellariaLocalization.Instance.GetFormattedInt( _scoreValue );
		}
		
		// The same condition, game timer visible and clock started, drives the object's active
		// state, the tween's enabled flag and the tween's play direction.
		if(_gameTimerObject.activeSelf != (data.IsGameTimerVisible && data.ClockStarted))
		{
			_gameTimerObject.SetActive(data.IsGameTimerVisible && data.ClockStarted);
			
			// Play clock anim.
			_clockTween.enabled = data.IsGameTimerVisible && data.ClockStarted;
			_clockTween.Reset();
			_clockTween.Play(data.IsGameTimerVisible && data.ClockStarted);
		}
		
		// Riding starts the particles and the score effect sound; riding ending stops both. In a
		// tutorial level nothing starts, so this branch is entered again on every call while
		// riding.
		if( _ridingScoreParticles.isPlaying != data.IsRidingTime )
		{
			if( data.IsRidingTime )
			{
				if( !((ChaseArchieGameManager)GameManager.Instance).IsTutorialLevel )
				{
					_ridingScoreParticles.Play();
    				AudioManager.Instance.GetAudioNode("SFX.Game.Archie.RidingArchieScoreEffect").Play();
				}
			}
			else
			{
				_ridingScoreParticles.Stop();
    			AudioManager.Instance.GetAudioNode("SFX.Game.Archie.RidingArchieScoreEffect").Stop();
			}
		}
		
		if( _leanLeftButton.activeSelf != data.IsLeanLeftActivated )
		{
			_leanLeftButton.SetActive( data.IsLeanLeftActivated );
		}
		
		if( _leanRightButton.activeSelf != data.IsLeanRightActivated )
		{
			_leanRightButton.SetActive( data.IsLeanRightActivated );
		}

		if(_goodJobLabel.activeSelf != data.IsGoodJobActivated)
		{
			_goodJobLabel.SetActive(data.IsGoodJobActivated);
		}
	
		// The pounce button belongs to the controlled object, not to this HUD; its highlight is
		// switched together with it.
		if( ((ChaseArchieGameManager)GameManager.Instance).ArchieControl.ControlledObject.GrabButton.activeSelf != data.IsPounceActivated )
		{
			((ChaseArchieGameManager)GameManager.Instance).ArchieControl.ControlledObject.GrabButton.SetActive( data.IsPounceActivated );
			((ChaseArchieGameManager)GameManager.Instance).ArchieControl.ControlledObject.SetHighlighted(data.IsPounceActivated);
		}
		
		if( _rideTimerSlider.sliderValue != data.RideTimerRatio )
		{
			// The raw ratio is passed with 0.15 and 1.0 as the range bounds to
			// Tools.PercentToRange, and the slider receives the result.
			float percentSlideValue		            = Tools.PercentToRange(data.RideTimerRatio, _rideTimerSlidePercentForZero,1.0f);
			_rideTimerSlider.sliderValue		    = percentSlideValue;
		}
		
		if( _rideIndicatorObject.activeSelf != data.IsRidingTime )
		{
			_rideIndicatorObject.SetActive( data.IsRidingTime );
		}
		// The indicator value is pushed on every call, whether or not the indicator is active.
		_rideIndicator.UpdateValue( data.RideIndicatorFactor );
		
		// The ride timer shows only while riding with the ride timer active; its tween replays
		// from the start each time the timer becomes visible.
		bool timerObjectActive = (data.IsRidingTime && data.IsRideTimerActive);
		if( _rideTimerObject.activeSelf != timerObjectActive )
		{
			_rideTimerObject.SetActive( timerObjectActive );
			
			// Play the ride timer animation if this is the first time we see it.
			if (timerObjectActive)
			{
				_rideTimerTween.enabled = true;
				_rideTimerTween.Reset();
				_rideTimerTween.Play(true);
			}
		}
		
		if( _gameTimerSlider.sliderValue != data.GameTimerRatio )
		{
			float percentSlideValue		            = Tools.PercentToRange(data.GameTimerRatio, _timerSlidePercentForZero, 1.0f);
			_gameTimerSlider.sliderValue			= percentSlideValue;
		}
		
		// powerup change
		if( _currentPowerup != data.CurrentPowerup )
		{
			if( _currentPowerup != PowerupType.None && (int)_currentPowerup < (int)PowerupType.Count && _PowerUpIndicators.Length > 0 && (int)_currentPowerup < _PowerUpIndicators.Length && _PowerUpIndicators[(int)_currentPowerup] != null )
			{
				_PowerUpIndicators[(int)_currentPowerup].SetActive( false );
			}
			_currentPowerup	                 = data.CurrentPowerup;
			_powerUpVisible	                 = false;
		}
		
		bool shouldShowPowerup = false;
		
		// never show for None && powerups past what we have indicators for
		if( _currentPowerup != PowerupType.None && (int)_currentPowerup < (int)PowerupType.Count )
		{
			// if powerup is paused, dont show it
			if( data.IsPowerupPaused )
			{
				shouldShowPowerup = false;
			}
			// if below the flash threshold
			else if( data.PercentPowerupLeft < _timePercentLeftForPowerupFlash )
			{
				// reset blink timer if needed
				_powerupBlinkTimer.Update( Time.deltaTime );
				if( _powerupBlinkTimer.IsDone() )
				{
					// figure out blink interval
					float percentToInterval        = 1.0f - Tools.ToClampedPercent( _timePercentLeftForPowerupFlash - data.PercentPowerupLeft, 0.0f, _timePercentLeftForPowerupFlash );
					float blinkInterval            = Tools.PercentToRange( percentToInterval, kEndBlinkPeriod, kStartBlinkPeriod );
					_powerupBlinkTimer.Start( blinkInterval );
				}
				// The indicator is on while the timer's elapsed percent is below 0.5 and off for
				// the rest of the period.
				shouldShowPowerup = _powerupBlinkTimer.GetPercentTimeElapsed() < _powerupFlashOnTimePerPeriodPercent;
			}
			// otherwise show
			else
			{
				shouldShowPowerup = true;
			}
			
			// apply visiblity if needed
			if( _powerUpVisible != shouldShowPowerup )
			{
				_powerUpVisible = shouldShowPowerup;
				if( _PowerUpIndicators.Length > 0 && (int)_currentPowerup < _PowerUpIndicators.Length && _PowerUpIndicators[(int)_currentPowerup] != null )
				{
					_PowerUpIndicators[(int)_currentPowerup].SetActive( _powerUpVisible );
				}
			}
		}
		// if no powerup
		else
		{
			// Nothing is deactivated here; an indicator for an earlier powerup was already hidden
			// by the change block above.
			_powerUpVisible = false;
			
		}
	}

	protected override void Update()
	{
		base.Update();

		// The flag is cleared only after a pause actually happens, so while paused or with pausing
		// disabled it stays set and is checked again next frame.
		if( LowBatteryHandler.TriggeredOutsideGameplay && !GameFlowManager.IsPaused() && CA_HUDData.Instance.IsPauseEnabled )
		{
			Debug.Log("LowBattery was triggered in level select. Pausing.");
			Pause();
			LowBatteryHandler.TriggeredOutsideGameplay = false;
		}
		
		if( AndroidSettingsManager.Instance.StatusBarTriggeredOutsideGameplay && !GameFlowManager.IsPaused() && CA_HUDData.Instance.IsPauseEnabled )
		{
			Pause();
			AndroidSettingsManager.Instance.StatusBarTriggeredOutsideGameplay = false;
		}

		// Escape or joystick button 1 pauses the game unless a web page is active.
		if( Input.GetKeyUp( KeyCode.Escape ) || Input.GetKeyUp( KeyCode.JoystickButton1 ) )
		{
			if(!WebManager.Instance.IsActive())
			{
				Pause();
			}
		}
	}
	
	/// <summary>
	/// Returns without doing anything if already paused. Input axes are reset before pausing so
	/// held axis input stops driving the lean.
	/// </summary>
	public void Pause()
	{
		// dont pause if already paused
		if( GameFlowManager.IsPaused() )
		{
			return;
		}
		//Make sure the lean does not happen during pause (E.g Android's trackpad keeps sending axis events so the lean could still be happening)
		UnityEngine.Input.ResetInputAxes();

		GameUIManager.Instance.Pause();
	}

	/// <summary>
	/// Only going to the background pauses; resuming does nothing here.
	/// </summary>
	private void OnApplicationPause( bool pause )
	{
		if( pause )
		{
			Pause();
		}
	}
	
	public void AudioDeviceUnplugged()
	{
	}

	/// <summary>
	/// Also used as the shutdown menu callback, so both low battery and the shutdown menu pause the
	/// game.
	/// </summary>
	public void LowBattery()
	{
		OnApplicationPause(true);
	}

	/// <summary>
	/// Only a shown status bar pauses; hiding it does nothing.
	/// </summary>
	public void StatusBarChanged(bool visibility)
	{
		if (visibility)
			OnApplicationPause(true);
	}

}

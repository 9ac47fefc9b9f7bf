/*
 * Main menu window that spawns the selected character, starts menu music, optionally shows a
 * pre-game ad followed by a banner, and turns button clicks into scene loads, store pages or web
 * pages. The IsBusy getter is true when its own flag is set, while loading, while a web page, the
 * referral store or a GUIHelper dialog is active, or until a short timer runs out after a page
 * opens. Each click handler returns early while busy and most set busy before acting. Update does
 * nothing while paused or before the ad is done; otherwise it handles a one-time first-boot reload
 * on matching devices, the back-key exit popup and a queued voice-over.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MainMenu : UIWindow
{
	/// <summary>
	/// Update does no work until this ad reports IsDone.
	/// </summary>
	public BurstlyInterstitial BurstlyPreGameAd;

	[Serializable]
	public class CharacterType
	{
		/// <summary>
		/// Awake instantiates the Animator of the entry whose Character equals
		/// GameManager.SelectedCharacter.
		/// </summary>
		public GameManager.Characters Character;
		public Animator Animator;
	}

	/// <summary>
	/// Seconds the menu stays busy after a web page or the achievements screen is opened, counted
	/// by _webPageBusyTimer.
	/// </summary>
	private const float kTimeToDeactivateButtonsAfterWebpageClicked = 1f;
	private const string k_DefaultReferralStoreURL = "https://referralstore.example/mobilenetwork/referralstore/bootstrap/";
	private const string k_ReferralStoreVersion = "1.1.0";
	/// <summary>
	/// Delay in seconds before LaunchDelayedAction runs a store or web action.
	/// </summary>
	private const float kf_SecondsBeforeDelayedAction = 0.3f;

	private enum DelayedActions
	{
		MoreCytera,
		MoreMonsters,
		Count
	}

	public CyteraBanner CyteraBanner;
	public LittleCard LittleCard;
	public Transform CharacterParent;
	public List<CharacterType> Characters;
	public Transform ShopNewRibbon;
	public Transform ScareCardNewRibbon;
	public GameObject GameCenterButton;
	/// <summary>
	/// Any code can set this voice-over key; Update starts it once the assets scene has loaded and
	/// clears it back to empty.
	/// </summary>
	public static string voToPlay = string.Empty;

	/// <summary>
	/// Stopped in Awake and Open and restarted with Reset after a page opens; while it is running,
	/// IsBusy stays true. It only advances in Update frames that are not paused.
	/// </summary>
	private Timer _webPageBusyTimer = new Timer( kTimeToDeactivateButtonsAfterWebpageClicked );
	/// <summary>
	/// True from the store click until the store callback reports it closed or the app resumes.
	/// </summary>
	private bool _cyteraStoreOpen = false;
	/// <summary>
	/// Audio pause state saved before the referral store pauses audio, restored when the store
	/// closes.
	/// </summary>
	private bool _originalAudioManagerPauseState;
	private bool _isBusy;
	/// <summary>
	/// Selection remembered so that declining the exit popup can restore it.
	/// </summary>
	private GameObject _previousSelectedObject;
	public GameObject inputBlocker;

	// Two things:
	// 1) Handle input when buttons or other actions are not applicable
	// 3) Block opening other windows/scene changes

	private bool IsBusy
	{
		get
		{
			// Setting IsBusy writes only _isBusy, so setting it false does not clear busy state
			// coming from the other sources here.
			return _isBusy || GameFlowManager.IsLoading() || WebManager.Instance.IsActive() || _cyteraStoreOpen || !_webPageBusyTimer.IsDone() || GUIHelper.IsActive;
		}
		set
		{
			_isBusy = value;
		}
	}

	// main menu-specific things like checking for update only
	// that only apply to the first scene you boot up to
	private static bool firstTimeUpdate = true;
	/// <summary>
	/// When an update check is needed, stores the intended scenes in DownloadingScreen, loads
	/// DownloadScene instead and returns true so the caller skips its own load.
	/// </summary>
	public static bool OpenDownloadSceneIfNeeded(string nextScene, string loadingScene)
	{
		if (AmpsGameManager.Instance.IsCheckForUpdateNeeded)
		{
			DownloadingScreen.sNextSceneName = nextScene;
            DownloadingScreen.sNextLoadingSceneName = loadingScene;
			DownloadingScreen.CheckForUpdateOnly = true;
			DownloadingScreen.NotifyOnNetworkDown = false;
			GameFlowManager.LoadScene("DownloadScene", loadingScene);
			return true;
		}
		return false;
	}

	protected void Awake()
	{
		QualityManager.Instantiate();
		CrittersismPlugin.Instance.Init();

		BundleDownloadManager.Instance.LoadBundle( "Image_Background_Loading", false, null, null, null );

		LittleCard.OnLittleCardClicked += OnLittleCardClicked;
		// Spawn the selected character
		GameObject characterGameObject = ( Instantiate( Characters.Find( x => x.Character == GameManager.SelectedCharacter ).Animator ) as Animator ).gameObject;
		if( characterGameObject != null )
		{
			characterGameObject.transform.parent = CharacterParent;
			characterGameObject.transform.localPosition = Vector3.zero;
			characterGameObject.transform.localRotation = Quaternion.identity;
			characterGameObject.transform.localScale = Vector3.one;
			characterGameObject.AddComponent<IdleBreakController>();
		}

		_webPageBusyTimer.Stop();
		ShopNewRibbon.gameObject.SetActive(GameData.Instance.CurrentPlayerData.HasNewPowerUpUnlocked);
		ScareCardNewRibbon.gameObject.SetActive(GameData.Instance.CurrentPlayerData.HasNewScareCardUnlocked);
	}

	protected override void Start()
	{
		base.Start();

		// On the first pass, on a device whose model matches the checked name and whose first-boot
		// key is missing, the main camera is disabled until Update reloads the scene. The later
		// PlayMusic call runs in both cases.
		if ( firstTimeUpdate && SystemInfo.deviceModel.ToLower().Contains("samsung")  && !(PlayerPrefs.HasKey("isFirstBoot")))
		{
			if (Camera.main != null)
			{
				Camera.main.enabled = false;
			}
		}
		else
		{
			AudioManager.Instance.PlayMusic( "Music.Menu.MU_MonsU_MainMenu", 0f, true, false );
		}
		
		// Update reads Preferences every frame, so default preferences are created when none are
		// loaded.
		if( GameData.Instance.Preferences == null )
		{
			GameData.Instance.Preferences = new GameData.PlayerPreferences();
			GameData.Instance.Preferences.RateMeAlreadyShowed = false;
			GameData.Instance.Preferences.PushNotificationPromptAlreadyShown = false;
			GameData.Instance.Preferences.ArePushNotificationsEnabled = false;
		}
		
		GameCenterService.Instance.AuthenticatePlayer();
		
		AudioManager.Instance.PlayMusic( "Music.Menu.MU_MonsU_MainMenu", 0f, true, false );
		GameCenterButton.SetActive( false );

		// The event is static, so OnDestroy removes this handler.
		WebManager.OnShowWebPage += OnShowWebPage;
		
		PopupMenu.Instance.Close();
		PopupMenu.Instance.incrementZCoordinates( 0.5f );
		
		StartCoroutine( AdRoutine() );
	}

	private void OnShowWebPage(bool show)
	{
		// Showing a web page sets the own busy flag and hiding it clears it.
		_isBusy = show;
	}
	
	private void OnDestroy()
	{
       WebManager.OnShowWebPage -= OnShowWebPage;
	}

	public override void Open()
	{
		base.Open();

		// Clears only the own flag and the timer; IsBusy can still be true from loading, an active
		// page or the store.
		IsBusy = false;
		_webPageBusyTimer.Stop();
	}

	protected override void Update()
	{
		base.Update();
		
		// While paused or before the ad is done, nothing below runs, including the busy timer.
		if( GameFlowManager.IsPaused() || !BurstlyPreGameAd.IsDone )
		{
			return;
		}

		_webPageBusyTimer.Update( Time.deltaTime );

		if (firstTimeUpdate)
		{
			firstTimeUpdate = false;
			if ( SystemInfo.deviceModel.ToLower().Contains("samsung")  && !(PlayerPrefs.HasKey("isFirstBoot")))
			{
				Debug.Log(SystemInfo.deviceModel);
				Debug.Log("MainMenu.Update - firstTimeUpdate && isFirstBoot");
				// Writing the first-boot key and clearing firstTimeUpdate make the reloaded menu
				// take the normal path.
				PlayerPrefs.SetInt("isFirstBoot", 0);
				GameFlowManager.LoadScene( "MainMenu", "LoadingScreen_Black" );
			}
		}
		
		if( !GameData.Instance.Preferences.PushNotificationPromptAlreadyShown && !IsBusy )
		{
			bool isMissing = false;
			
			string kUpsellTitle = SellariaLocalization.Instance.GetValue( "PushNotificationPromptTitle",  out isMissing );
			string kUpsellMessage = SellariaLocalization.Instance.GetValue( "PushNotificationPromptMessage",  out isMissing );
			string kAcceptLabel = SellariaLocalization.Instance.GetValue( "Popup_ButtonOk",  out isMissing );
			string kDeclineLabel = SellariaLocalization.Instance.GetValue( "PopupButton_DontAllow",  out isMissing );
		}

		if( _previousSelectedObject == null )
		{
			_previousSelectedObject = UICamera.selectedObject;
		}

		// Busy is set before the exit popup so other clicks are ignored; ConfirmExit clears it
		// when the answer is no.
		if( !IsBusy )
		{
			if( Input.GetKeyUp( KeyCode.Escape ) || Input.GetKeyUp( KeyCode.JoystickButton1 ) )
			{
				if( !WebManager.Instance.IsActive() )
				{
					IsBusy = true;

					UICamera.selectedObject = null;
					PopupMenu.ShowPopup( "MainMenu_ExitTitle", "MainMenu_ExitMsg", ConfirmExit );
				}
			}
		}

		// An empty string means nothing is queued; clearing it right after starting the coroutine
		// plays each queued sound once.
		if (voToPlay != string.Empty)
		{
			StartCoroutine(PlaySoundWhenReady(voToPlay));
			voToPlay = string.Empty;
		}
	}

	/// <summary>
	/// Starts loading the assets scene, waits one frame at a time until it is finished, then plays
	/// the sound group once.
	/// </summary>
	private IEnumerator PlaySoundWhenReady(string sound)
	{
		AssetsSceneManager.Instance.Load();
		while (!AssetsSceneManager.Instance.IsFinished)
		{
			yield return null;
		}
		AudioManager.Instance.GetAudioGroup(sound).PlayOneShot();
	}

	private void StartNextSceneToPlay( string scene, string loadingScene )
	{
		if (OpenDownloadSceneIfNeeded(scene, loadingScene))
		{
			return;
		}
		GameFlowManager.LoadScene(scene, loadingScene);
	}
	
	private void Play()
	{
		if (IsBusy)
		{
			return;
		}

		IsBusy = true;
		HideBanners();

		StartNextSceneToPlay( "GameSelection", "LoadingScreen_Black");
		
	}

	private void OnApplicationPause( bool pause )
	{
		if( _cyteraStoreOpen && !pause )
		{
			_cyteraStoreOpen = false;
			IsBusy = false;
		}
	}

	private void ConfirmExit( bool isYes )
	{	
		if( isYes )
		{
			// Yes releases the client, sends the app-end event and kills the process; no restores
			// the earlier selection and clears busy.
			AGSClient.release();
			AnalyticsEvent.SendAppEnd();
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
		else
		{
			UICamera.selectedObject = _previousSelectedObject;
			IsBusy = false;
		}
	}
	
	private void HideBanners()
	{
	}

	private void OnSettingsClicked()
	{
		if (IsBusy)
		{
			return;
		}

		IsBusy = true;
		HideBanners();
		GameFlowManager.LoadScene("Settings", "LoadingScreen_Black" );
	}

	private void OnClickMoreMonsters()
	{
		if (IsBusy)
		{
			return;
		}

		// Nothing happens without internet. Busy is set before the delay so repeated clicks within
		// those 0.3 seconds are ignored.
		if ( !GUIHelper.CheckInternetAvailability( false ) )
		{
			return;		
		}

		if( Debug.isDebugBuild )
		{
			Debug.Log( "More monsters" );
		}

		this._isBusy = true;
		StartCoroutine( LaunchDelayedAction( kf_SecondsBeforeDelayedAction, DelayedActions.MoreMonsters ) );
	}

	/// <summary>
	/// Wait <c>seconds</c> and execute the action.
	/// </summary>
	private IEnumerator LaunchDelayedAction( float seconds, DelayedActions action )
	{
		yield return new WaitForSeconds( seconds );

		switch( action )
		{
		case DelayedActions.MoreCytera:
			// Cytera Referral store.
			ReferralStorePlugin.Instance.OpenMoreGamesWindow( OnShowReferralStore );
			_originalAudioManagerPauseState = AudioManager.Instance.IsPaused;
			AudioManager.Instance.PauseAudioManager( true );
			break;
		case DelayedActions.MoreMonsters:
			string url;
			url = "http://cdn.gamestudio.example/monstersu/more-monsters/mu_goo_us.html";
			// Any language other than English gets the second page.
			if( SellariaLocalization.Instance.CurrentLanguage != "English" )
			{
				url = "http://cdn.gamestudio.example/monstersu/more-monsters/mu_goo_world.html";
			}
			
			AnalyticsEvent.showWebPage("Customer Support", url);
			
			// Restarting the timer keeps the menu busy until it runs out after the page opens.
			_webPageBusyTimer.Reset();
			break;
		}
	}

	private void OnShowReferralStore( bool shown )
	{
		Debug.Log( "ShowReferralStore " + shown + "\n" );
		// The shown flag drives both the store flag and busy; on close the input blocker is hidden
		// and the saved audio pause state restored.
		_cyteraStoreOpen = shown;
		IsBusy = shown;
		if( !shown )
		{
			inputBlocker.SetActive( false );
			AudioManager.Instance.PauseAudioManager( _originalAudioManagerPauseState );
		}
	}
	
	public void OnClickMoreCytera()
	{
		if (IsBusy)
		{
			return;
		}

		// Without internet nothing is set; otherwise the input blocker is shown for the delay and
		// for as long as the store stays open.
		if( GUIHelper.CheckInternetAvailability( false ) )
		{
			_cyteraStoreOpen = true;
			IsBusy = true;
			inputBlocker.SetActive( true );
			StartCoroutine( LaunchDelayedAction( kf_SecondsBeforeDelayedAction, DelayedActions.MoreCytera ) );
		}
	}

	private void OnClickGameCenter()
	{
		if (IsBusy)
		{
			return;
		}

		AnalyticsEvent.SendNavigationOption( "Game Center" , "Main Menu", "Game Center", string.Empty);
		GameCenterService.Instance.ShowAchievementsScreen();
		// The busy flag is not set here; restarting the timer keeps the menu busy for one second
		// after the achievements screen opens.
		_webPageBusyTimer.Reset();
	}

	private void OnLittleCardClicked( LittleCard littleCard )
	{
		if (IsBusy)
		{
			return;
		}

		IsBusy = true;
		// Records MainMenu as the scene to return to from character selection.
		CharacterSelection.LastSceneName = "MainMenu";
		GameFlowManager.LoadScene( "CharacterSelect", "LoadingScreen_Black" );
	}

	private void OnClickShop()
	{
		if (IsBusy)
		{
			return;
		}

		IsBusy = true;

		GameFlowManager.LoadScene( "Store", "LoadingScreen_Black" );
	}

	private void OnClickScareCards()
	{
		if (IsBusy)
		{
			return;
		}

		IsBusy = true;

		// Records MainMenu as the scene to return to from scare card selection.
		ScareCardsSelection.LastSceneName = "MainMenu";
		GameFlowManager.LoadScene( "ScareCards", "LoadingScreen_Black" );
	}

	private IEnumerator AdRoutine()
	{
		// The pre-game ad shows only when enabled in the ad data and not yet shown this count. Its
		// first callback silences audio through the ad volume factor and its second counts the
		// showing and restores volume. The banner is shown after the ad is done, or at once when
		// the ad is skipped, if a banner exists and is enabled.
		if (AssetBundleJSONDataLoader<AdManager_Data>.Instance.BurstlyPreGameInterstitialEnabled && AdsManager.Instance.BurstlyPreGameInterstitialShowCount == 0)
		{
			BurstlyPreGameAd.ShowAd(() => {
				AudioManager.Instance.VolumeFactorForAd = 0.0f;
			},
			() => {
				AdsManager.Instance.BurstlyPreGameInterstitialShowCount++;
				AudioManager.Instance.VolumeFactorForAd = 1.0f;
			});
			
			while (!BurstlyPreGameAd.IsDone)
				yield return null;
		}
		
		if (CyteraBanner != null && AssetBundleJSONDataLoader<AdManager_Data>.Instance.CyteraBannerEnabled)
			CyteraBanner.Show();
	}
}

/*
 * Edits game settings on a working copy that is pushed to the settings manager after every slider
 * or switch change, so each change takes effect at once. A cloned baseline taken at start is what
 * Revert restores. Social logins, web links and leaving the screen are blocked by IsBusy, which
 * combines a pending login, a one-second window after a web page opens, and other active overlays.
 * Leaving applies the settings, then either closes to the pause menu or loads the main menu,
 * depending on _isInGame.
 */
using UnityEngine;

public class SettingsMenu : UIWindow
{
    /// <summary>
    /// Length in seconds of the busy window that starts when a web page is opened.
    /// </summary>
    private const float kTimeToDeactivateButtonsAfterWebpageClicked = 1f;

    public UISlider SliderMusic;
    public UISlider SliderSound;
    public UISlider SliderSubtitles;
    public UISlider SliderAccelerometerEnable;
    public UISlider SliderAccelerometerSensitivity;

    public string SliderDownSoundPath;
    public string SliderUpSoundPath;
    public string SliderSlideSoundPath;

    /// <summary>
    /// _startSettings is the baseline for Revert, and _currentSettings is the working copy that the
    /// sliders edit.
    /// </summary>
    GameSettings _startSettings;
    GameSettings _currentSettings;
#pragma warning disable
    [SerializeField]
    GameObject _facebookLoggedInButtonVisuals;
    [SerializeField]
    GameObject _facebookLoggedOutButtonVisuals;
    [SerializeField]
    GameObject _twitterLoggedInButtonVisuals;
    [SerializeField]
    GameObject _twitterLoggedOutButtonVisuals;
    [SerializeField]
    bool _isInGame;
#pragma warning restore	

    /// <summary>
    /// Set while a Facebook or Twitter login is pending and cleared by its completion callback.
    /// </summary>
    bool _isBusy;

    /// <summary>
    /// Delegates are built once in Awake and passed to the login calls.
    /// </summary>
    SellariaFacebookWrapper.ExecutionCompleteDelegate _socialCommandComplete;
    SellariaTwitterWrapper.TwitterDelegate _twitterCommandComplete;

    AudioNode _sliderDownSoundNode;
    AudioNode _sliderUpSoundNode;
    AudioNode _sliderSlideSoundNode;

    Timer _webPageBusyTimer = new Timer(kTimeToDeactivateButtonsAfterWebpageClicked);

    bool IsBusy
    {
        // Any one of these blocks the back, social and web buttons.
        get { return _isBusy || ! _webPageBusyTimer.IsDone() || GUIHelper.IsActive || ManagerSingleton<WebManager>.Instance.IsActive(); }  
    }

    void Awake()
    {
        _socialCommandComplete = new SellariaFacebookWrapper.ExecutionCompleteDelegate(FacebookCommandComplete);
        _twitterCommandComplete = new SellariaTwitterWrapper.TwitterDelegate(TwitterCommandComplete);

        DebugTools.Assert(_facebookLoggedInButtonVisuals != null, string.Format("SettingsMenu {0} has no _facebookLoggedInButtonVisuals\n", DebugTools.GetHierarchy(gameObject)));
        DebugTools.Assert(_facebookLoggedOutButtonVisuals != null, string.Format("SettingsMenu {0} has no _facebookLoggedOutButtonVisuals\n", DebugTools.GetHierarchy(gameObject)));
        DebugTools.Assert(_twitterLoggedInButtonVisuals != null, string.Format("SettingsMenu {0} has no _twitterLoggedInButtonVisuals\n", DebugTools.GetHierarchy(gameObject)));
        DebugTools.Assert(_twitterLoggedOutButtonVisuals != null, string.Format("SettingsMenu {0} has no _twitterLoggedOutButtonVisuals\n", DebugTools.GetHierarchy(gameObject)));

        _sliderDownSoundNode = ManagerSingleton<AudioManager>.Instance.GetAudioNode(SliderDownSoundPath);
        _sliderUpSoundNode = ManagerSingleton<AudioManager>.Instance.GetAudioNode(SliderUpSoundPath);
        _sliderSlideSoundNode = ManagerSingleton<AudioManager>.Instance.GetAudioNode(SliderSlideSoundPath);

        // Must run before SetStartValues, which clones _currentSettings and would fail while it is
        // still null.
        UpdateInterfaceValues();
        SetStartValues();

        // Stopped here and restarted by Reset in the privacy and terms handlers, so the !IsDone
        // part of IsBusy depends on those handlers.
        _webPageBusyTimer.Stop();
    }

    protected override void Start()
    {
        base.Start();
		ManagerSingleton<AudioManager>.Instance.PlayMusic("Music.Menu.MU_WeldaRix_MainMenu",0.0f,true,false);

        // The interstitial is shown only when the ad data enables the menu banner.
        if(AssetBundleJSONDataLoader<AdManager_Data>.Instance.IAdMenuBannerEnabled)
            ManagerSingletonPlugins<SellariaIADManager>.Instance.ShowInterstitial();
    }

    public override void Open()
    {
        base.Open();
        // Reopening clears a pending-login flag, while the other busy sources still apply.
        _isBusy = false;
    }

    protected override void Update()
    {
        base.Update();		
		//Keyboard support - international version
		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
		{
			OnBackClicked();
		}

		// Keeps something focused for keyboard and gamepad by falling back to the object named
		// Button_Back.
		if (UICamera.selectedObject == null)
        {
            UICamera.selectedObject = GameObject.Find("Button_Back");
        }
		//END - Keyboard support - international version
        _webPageBusyTimer.Update(Time.deltaTime);	
    }

    void OnBackClicked()
    {
        if (IsBusy)
            return;

        // Settings are pushed again before leaving, even when unchanged.
        Apply();

        if (_isInGame)
        {
            Close();
            GameUIManager.Instance.ShowWindow ("PauseMenu");
        }
        else
        {
            // Flagged before loading the main menu, and the same WebManager is what IsBusy checks.
            ManagerSingleton<WebManager>.Instance.IsLoadingScene = true;
            GameFlowManager.LoadScene("MainMenu", "LoadingScreen_Black");	
        }
    }

    void OnResetClicked()
    {		
        // Resets only the two volumes to 1. UpdateInterfaceValues then reloads from the manager so
        // the sliders match.
        _currentSettings.MusicVolume = 1f;
        _currentSettings.SFXVolume = 1f;
        Apply();

        UpdateInterfaceValues();
    }

    void OnResetPopupResult(bool mustReset)
    {	
        if(mustReset)
        {
            // Resets in the manager to the defaults, then reloads the screen's copy and takes it as
            // the new baseline.
            ManagerSingleton<SettingsManager>.Instance.ResetGameSettings(false, true);
            UpdateInterfaceValues();
            SetStartValues();
        }
    }

    void OnMusicSliderChanged(float value)
    {
        // Plays the slide sound on every value change and applies it immediately, so music volume
        // follows the drag.
        _sliderSlideSoundNode.Play();
        _currentSettings.MusicVolume = value;
        Apply();
    }

    void OnMusicSliderPressed()
    {
        _sliderDownSoundNode.Play();
    }

    void OnMusicSliderRelease()
    {
        _sliderUpSoundNode.Play();
    }

    void OnSubSwithChanged(float value)
    {
        // Switches are sliders, so any value over 0.5 counts as on.
        _currentSettings.EnableSubtitles = value > 0.5f;
        Apply();
    }

    void OnSoundSliderChanged(float value)
    {
        _sliderSlideSoundNode.Play();
        _currentSettings.SFXVolume = value;
        Apply();
    }

    void OnSoundSliderPressed()
    {
        _sliderDownSoundNode.Play();
    }

    void OnSoundSliderRelease()
    {
        _sliderUpSoundNode.Play();
    }

    void OnAccSwitchChanged(float val)
    {
        _currentSettings.UseAccelerometer = val > 0.5f;
        Apply();
    }

    void OnAccSliderChanged(float value)
    {
        // The raw slider value is stored as sensitivity.
        _currentSettings.AccelerometerSensitivity = value;
        Apply();
    }

    void SetStartValues()
    {
        _startSettings = (GameSettings)_currentSettings.Clone();
    }

    void UpdateInterfaceValues()
    {
        // Reloads the working copy from the manager, so edits not yet applied are lost. Booleans
        // map to slider 1 or 0.
        _currentSettings = (GameSettings)ManagerSingleton<SettingsManager>.Instance.GameSettings.Clone();
        SliderMusic.sliderValue = _currentSettings.MusicVolume;
        SliderSound.sliderValue = _currentSettings.SFXVolume;
        SliderSubtitles.sliderValue = _currentSettings.EnableSubtitles ? 1f : 0f;
        SliderAccelerometerEnable.sliderValue = _currentSettings.UseAccelerometer ? 1f : 0f;
        SliderAccelerometerSensitivity.sliderValue = _currentSettings.AccelerometerSensitivity;
        UpdateTwitterButtonVisuals();
    }

    void Apply()
    {
        // A clone is stored so the manager's copy is a separate object from the working copy.
        ManagerSingleton<SettingsManager>.Instance.GameSettings = (GameSettings)_currentSettings.Clone();
        ManagerSingleton<SettingsManager>.Instance.ApplyGameSettings(true);
    }

    void Revert()
    {
        // UpdateInterfaceValues, called next, reloads _currentSettings from the manager and sets
        // the sliders.
        _currentSettings = (GameSettings)_startSettings.Clone();
        UpdateInterfaceValues();
    }

    public void OnFacebookClick()
    {
        if (IsBusy)
            return;

        // Does nothing without internet. A logged-in session logs out at once, while logging in
        // runs as a coroutine and keeps the screen busy until FacebookCommandComplete.
        if (GUIHelper.CheckInternetAvailability(false)) 
        {
            if (SellariaFacebookWrapper.isSessionValid ())
            {
                SellariaFacebookWrapper.Logout();
                UpdateFacebookButtonVisuals();
            }
            else
            {
                StartCoroutine(SellariaFacebookWrapper.CommandLoginAndAuthorizePublish.Execute(_socialCommandComplete));			
                _isBusy = true;
            }
        }
    }

    public void OnTwitterClick()
    {
        if (IsBusy)
            return;

        if (GUIHelper.CheckInternetAvailability(false)) 
        {
            // Logout updates the buttons at once, while login is asynchronous and keeps the screen
            // busy until TwitterCommandComplete.
            if (ManagerSingleton<SellariaTwitterWrapper>.Instance.IsLoggedIn())
            {
                ManagerSingleton<SellariaTwitterWrapper>.Instance.Logout();
                UpdateTwitterButtonVisuals();
            }
            else
            {
                ManagerSingleton<SellariaTwitterWrapper>.Instance.Login(_twitterCommandComplete);
                _isBusy = true;
            }	
        }
    }

    public void FacebookCommandComplete()
    {
        Debug.Log ("FacebookCommandComplete\n");
        UpdateFacebookButtonVisuals();
        _isBusy = false;
    }

    public void UpdateFacebookButtonVisuals()
    {
        bool loggedIn = SellariaFacebookWrapper.isSessionValid ();
        _facebookLoggedInButtonVisuals.SetActive(loggedIn);
        _facebookLoggedOutButtonVisuals.SetActive(!loggedIn);
    }

    public void TwitterCommandComplete(bool success, string error)
    {
        Debug.Log ("TwitterCommandComplete\n");
        // The buttons follow the actual login state rather than the success flag, and busy is
        // cleared either way.
        UpdateTwitterButtonVisuals();
        _isBusy = false;
    }

    public void UpdateTwitterButtonVisuals()
    {
        bool loggedIn = ManagerSingleton<SellariaTwitterWrapper>.Instance.IsLoggedIn();
        _twitterLoggedInButtonVisuals.SetActive(loggedIn);
        _twitterLoggedOutButtonVisuals.SetActive(!loggedIn);
    }

    public void OnInfoClicked()
    {	
        if(IsBusy)
            return;

        GameFlowManager.LoadScene("About", "LoadingScreen_Black");
    }

    public void OnClickPrivavy()
    {
        if(IsBusy)
            return;

        if (!GUIHelper.CheckInternetAvailability(false))
            return;

        if(Debug.isDebugBuild)
            Debug.Log("OnClickPrivavy");			

        string url = SellariaLocalization.Instance.GetValue ("PrivacyPolicy_URL_Android");
        // After a page opens, the timer restarts so the buttons stay blocked for one second.
        AnalyticsEvent.showWebPage("Customer Support", url);
        _webPageBusyTimer.Reset();
    }

    public void OnClickTermsOfUse()
    {
        if (IsBusy)
            return;

        if (!GUIHelper.CheckInternetAvailability(false))
            return;

        if (Debug.isDebugBuild)
            Debug.Log ("OnClickTermsOfUse");

        string url = SellariaLocalization.Instance.GetValue ("TermsOfUse_URL_Android");
        AnalyticsEvent.showWebPage("Customer Support", url);	
        _webPageBusyTimer.Reset();
    }


    //Keyboard Support
    void KeyBoardInputHandle() {
        
        // Routed through OnBackClicked, so IsBusy still gates it.
        if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
        {
            OnBackClicked();
        }
    }
}

/*
 * Shows a full-screen inline Android web view over the game, pausing audio and game flow while it
 * is open. ShowWebpage saves the earlier pause states before pausing. CloseWebPage, called
 * directly or from LateUpdate on Escape or joystick button 1, restores those states, closes the
 * view and raises OnShowWebPage with false, just as opening raises it with true.
 */
using UnityEngine;
using System;

public class WebManager : ManagerSingleton<WebManager>
{
	// Because the web returns to the game, we use this to guard the user's ESC keypress	
	bool _justReturned;
	bool _webViewOpen;
	bool sceneIsLoading;

	string _url;

	bool _originalGameFlowManagerPauseState;
	bool _originalAudioManagerPauseState;

	public static event Action<bool> OnShowWebPage;

	protected override void Awake()
	 {
	 	base.Awake();
        // Kept alive across scene loads, so the open-view state and the loading flag survive them.
        DontDestroyOnLoad( this );
    }
	
	protected virtual void Start ()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	public bool WebViewIsOpen
	{
		get { return _webViewOpen; }
	}
	public string URL
	{
		get { return _url;}
	}
	
	// Update is called once per frame
	protected virtual void Update()
	{
		if(_justReturned)
			_justReturned = false;
	}

	protected virtual void LateUpdate()
	{
		if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp (KeyCode.JoystickButton1)) {
			if(_webViewOpen)
			{
				CloseWebPage();
				_justReturned = true;
			}
		}
	}
	
	public void ShowWebpage( string url )
	{	
		// Ignores the call while a view is already open or while IsLoadingScene has flagged a
		// pending scene load; OnLevelWasLoaded clears that flag.
		if (IsActive() || sceneIsLoading == true)
			return;

		_url = url;
			
		// Captured before pausing, so CloseWebPage can restore them rather than unpausing
		// unconditionally.
		_originalAudioManagerPauseState = ManagerSingleton<AudioManager>.Instance.IsPaused;
		_originalGameFlowManagerPauseState = GameFlowManager.IsPaused();
		
		ManagerSingleton<AudioManager>.Instance.PauseAudioManager(true);
		GameFlowManager.SetPause(true);
		
		EtceteraAndroid.inlineWebViewShow( _url, 0, 0, Screen.width, Screen.height);		
		_webViewOpen = true;
		if(OnShowWebPage != null)
			OnShowWebPage(true);
	}

	public void CloseWebPage()
	{		
		ManagerSingleton<AudioManager>.Instance.PauseAudioManager(_originalAudioManagerPauseState);
		GameFlowManager.SetPause(_originalGameFlowManagerPauseState);
		
		_originalAudioManagerPauseState = false;
		_originalGameFlowManagerPauseState = false;
		
		_url = String.Empty;
		EtceteraAndroid.inlineWebViewSetUrl(_url);
		
		EtceteraAndroid.inlineWebViewClose();
			
		_webViewOpen = false;
		
		if(OnShowWebPage != null)
			OnShowWebPage(false);
	}

	public bool IsActive()
	{
		return _webViewOpen && !_justReturned;
	}

	private void OnLevelWasLoaded(int level)
	{
		//clear future load call
		sceneIsLoading = false;	
	}

	public bool IsLoadingScene
	{
		set { sceneIsLoading = value; }
	}
}

/*
 * Shows a download window that asks the asset manager whether new assets exist, can ask the player
 * to confirm, and then downloads while copying the progress ratio into a label and a slider before
 * loading the next scene. Awake subscribes CheckForUpdateResult and Start begins the check. The
 * result either exits or goes through PopupMenuClickDelegate, which starts the download and clears
 * _waitForUserAnswer so that Update begins polling. Update polls until the download is done,
 * offers a retry popup if failures were counted, and otherwise exits through DelayExitScene. The
 * static fields are set by other screens before this scene loads, and ExitScene resets most of
 * them, so they only describe one visit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is script allow you to display the loading screen.
/// </summary>
public class DownloadingScreen : UIWindow
{
	/// <summary>
	/// First shows the localized checking-server text, then the ratio formatted through _formatter.
	/// </summary>
	[SerializeField] private UILabel _progressionLabel;
	[SerializeField] private UISlider _progressionSlider;
	/// <summary>
	/// Hidden in Awake and shown only once a download actually starts in PopupMenuClickDelegate.
	/// </summary>
	[SerializeField] private GameObject _activateObject;
	[SerializeField] private GameObject _firstDisplayObject;
	/// <summary>
	/// Shown in Awake only when the splash display is off.
	/// </summary>
	[SerializeField] private GameObject _displayObject;
	/// <summary>
	/// DisplayIndicator projects this object's position through _loadingIndicatorCamera to place
	/// the native indicator.
	/// </summary>
	[SerializeField] private GameObject _loadingIndicatorPosition;
	/// <summary>
	/// Also handed to the splash panel's ImageLoader in Start.
	/// </summary>
	[SerializeField] private Camera _loadingIndicatorCamera;

	[SerializeField] private UILabel _loadingLabel;
	/// <summary>
	/// Starts as a prefab that is instantiated when no SplashScreenPanel exists. Start then
	/// replaces it with the panel in use, which ExitScene destroys.
	/// </summary>
	[SerializeField] private GameObject DefaultBackGround;
	
	/// <summary>
	/// When true, a splash panel is used, the indicator is shown without a position, and the bar is
	/// forced to 100% before exit. ExitScene sets it to false.
	/// </summary>
	public static bool sShowSplashDisplay = true;
	/// <summary>
	/// When false, a found update is downloaded at once, exactly as if the player had accepted the
	/// popup.
	/// </summary>
	public static bool sPromptToDownload = true;
	
	public static string sNextSceneName = "Movie";
	public static string sNextLoadingSceneName = "LoadingScreen_Black"; 
	
	/// <summary>
	/// Bundle ids to fetch. If the list is non-empty, only these are requested through
	/// DownloadAsset; if it is empty, DownloadAssets fetches everything. ExitScene clears it.
	/// </summary>
	public static List<string> sFileToDownload = new List<string>();
	/// <summary>
	/// When true, having no new asset and no internet leads to an immediate exit instead of the
	/// one-second delayed exit.
	/// </summary>
	public static bool NotifyOnNetworkDown = false;
	/// <summary>
	/// When true, the screen exits right after the update check, whatever its result.
	/// </summary>
	public static bool CheckForUpdateOnly = false;
	
	/// <summary>
	/// Localized format string whose {0} receives the ratio in percent.
	/// </summary>
	private string _formatter;
	/// <summary>
	/// Set once an exit path is chosen, so that Update stops polling and cannot start
	/// DelayExitScene a second time.
	/// </summary>
	private bool _disableUpdate = false;
	/// <summary>
	/// Starts true so that Update does nothing until the player answers or a download is started.
	/// </summary>
	private bool _waitForUserAnswer = true;
	/// <summary>
	/// Counts downloadFileFailed events during one download. Update checks it once the download
	/// reports finished.
	/// </summary>
	private int _errorCount = 0;
	
	/// <summary>
	/// While true, counted failures lead to a retry popup instead of a normal exit.
	/// </summary>
	private bool _allowRestart = true;

	#region Mono behavior methods

	/// <summary>
	/// Awake
	/// </summary>
	protected void Awake()
	{
		bool isMissing = false;
		// The out flag only reports a missing key. The returned value is still stored and used as
		// the format string.
		_formatter = SellariaLocalization.Instance.GetValue("DownloadingScreen_Ratio_Label", out isMissing);
		if (isMissing)
		{
			Debug.LogError(string.Format("SellariaLocalize - key DownloadingScreen_Ratio_Label not found in {0}", SellariaLocalization.Instance.CurrentLanguage));
		}

		string stringValue = SellariaLocalization.Instance.GetValue("DownloadingScreen_CheckingServer", out isMissing);
		if (isMissing)
		{
			Debug.LogError(string.Format("SellariaLocalize - key DownloadingScreen_CheckingServer not found in {0}", SellariaLocalization.Instance.CurrentLanguage));
		}

		if(_progressionLabel)
		{
			_progressionLabel.text = stringValue;
		}
		// Resets the shared ratio so the bar does not start at a value left from an earlier
		// download.
		ManagerSingletonPlugins<AmpsWrapper>.Instance.CurrentDownloadRatio = 0;
		UpdateValue(ManagerSingletonPlugins<AmpsWrapper>.Instance.CurrentDownloadRatio);
		_waitForUserAnswer = true;
		
		// This handler unsubscribes itself when it runs, so only one check result is handled.
		AmpsWrapper.CheckForUpdateResult += CheckForUpdateResult;
		_displayObject.SetActive(!sShowSplashDisplay);
		_activateObject.SetActive(false);
		
		_loadingLabel.text = "Loading...";
		
	}

	/// <summary>
	/// Registered only while a download is running: PopupMenuClickDelegate adds it, and Update or
	/// the DownloadAsset failure path removes it.
	/// </summary>
	protected void fileDownloadFailed()
	{
		_errorCount++;
	}

	/// <summary>
	/// Event triggered when there is a response from server
	/// </summary>
	protected void CheckForUpdateResult(bool isNewAssetAvailable)
	{
		// Unregister the event as soon as we have the result
		AmpsWrapper.CheckForUpdateResult -= CheckForUpdateResult;
		
		// Stops the activity indicator that Start showed while the check was pending.
		Handheld.StopActivityIndicator();
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DontShow);

		// The order of these branches matters: update-only mode wins even if new assets exist, and
		// the network check is reached only when nothing new was found.
		if (CheckForUpdateOnly) 
		{
			ExitScene();
		}
		else if (isNewAssetAvailable)
		{
			if (sPromptToDownload)
			{
				PopupMenu.ShowPopup("Popup_ValidateDownload_Title", "Popup_ValidateDownload_Content", PopupMenuClickDelegate);
			}
			else
			{
				// Takes the accept path directly, without showing the popup.
				PopupMenuClickDelegate(true);
			}
		}
		else if (NotifyOnNetworkDown && !GUIHelper.CheckInternetAvailability(false))
		{
			// Offline with notification requested, so the screen leaves immediately.
			ExitScene();
		}
		else
		{
			Debug.Log("AMPS -- There is no new asset available OR there is no internet connection and you didn't wanted to notify the user.");
			// Stops Update polling before the delayed exit shows the finished bar.
			_disableUpdate = true;
			StartCoroutine (DelayExitScene());
		}
	}

	/// <summary>
	/// Start() when created
	/// </summary>
	protected override void Start()
	{
		base.Start();

		if (sShowSplashDisplay)
		{
			// Reuses a splash panel that is still alive from an earlier scene, if one exists.
			GameObject panel = GameObject.Find("SplashScreenPanel");
			
			if (panel == null)
			{
				panel = GameObject.Instantiate(DefaultBackGround) as GameObject;
			}
			

        // Requires an ImageLoader somewhere under the panel; otherwise this line throws.
        panel.GetComponentInChildren<ImageLoader>().camera = _loadingIndicatorCamera;
			
			DefaultBackGround = panel;
		}
		
		// The indicator stays up until CheckForUpdateResult stops it.
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator();
		ManagerSingleton<AmpsGameManager>.Instance.CheckForUpdate();
		_disableUpdate = false;
	}

	/// <summary>
	/// Update the state
	/// </summary>
	protected void UpdateValue(float val)
	{
		// val is a percentage. For example, 42 gives the label the formatted text for 42 and sets
		// the slider to 0.42.
		if(_progressionLabel!=null && _formatter!=null)
		{
			_progressionLabel.text = string.Format(_formatter, val);
		}

		if (_progressionSlider != null) 
		{
			_progressionSlider.sliderValue = val / 100.0f;
		}
	}

	/// <summary>
	/// Update() when created
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// Exit has already been scheduled or performed.
		if (_disableUpdate == true)
		{
			return;
		}

		// No download is running yet, or the retry popup is waiting for an answer.
		if (_waitForUserAnswer == true)
		{
			return;
		}

		if (ManagerSingletonPlugins<AmpsWrapper>.Instance.IsDownloadFinished == false)
		{
			UpdateValue(ManagerSingletonPlugins<AmpsWrapper>.Instance.CurrentDownloadRatio);
			return;
		}


		// Unsubscribes once the download is finished, so failures from later requests are not
		// counted here.
		AmpsEventListener.downloadFileFailed -= fileDownloadFailed;

		if (_errorCount > 0 && _allowRestart)
		{
			// The counter is reset before the retry, so each attempt is judged only on its own
			// failures.
			_errorCount = 0;
			if (!GUIHelper.CheckInternetAvailability(false))
			{
				ExitScene();
				return;
			}
			
			// Pauses polling until the answer arrives. Answering yes goes through
			// PopupMenuClickDelegate again, which re-subscribes and restarts the download.
			_waitForUserAnswer = true;
			PopupMenu.ShowPopup("Error_Download_Title", "Error_Download_Content", PopupMenuClickDelegate);
		}
		else
		{
			_disableUpdate = true;
			StartCoroutine (DelayExitScene());
		}
	}
	
	IEnumerator DelayExitScene ()
	{
		if (sShowSplashDisplay)
		{
			//this is because of the frame rate- if the download is completed at 95 % show 100% for a few seconds- Fensafen.
			//Cleanest fix for the issue. Don't change unless it cause an issue.
			if (ManagerSingletonPlugins<AmpsWrapper>.Instance.CurrentDownloadRatio != 100.0f)
			{
				Debug.Log("Warning - download finished but AmpsWrapper.Instance.CurrentDownloadRatio != 100%...");
			}
			UpdateValue(100.0f);
		}
		// Keeps the final bar state on screen for one second before the scene changes.
		yield return new WaitForSeconds(1.0f);
		ExitScene();
	}

    private void ExitScene()
    {
        // The scene load is requested before the statics are reset. They then take values for the
        // next visit: no splash, no prompt, notify when offline, full check.
        IndicatorPluginBinding.IndicatorHide();	
        GameFlowManager.LoadScene(sNextSceneName, sNextLoadingSceneName);

        // Reset the state
		sShowSplashDisplay = false;
        sFileToDownload.Clear();
		sPromptToDownload = false;
		NotifyOnNetworkDown = true;
		CheckForUpdateOnly = false;

        // After a splash run in Start, this holds the panel instance rather than the prefab.
        if (DefaultBackGround != null)
        {
            Destroy(DefaultBackGround);
        }
    }

	//-----------------------------------------------------------------------------
	/// <summary>
	/// Allow to cancel the downloading. If you hide the progress bar, this function will no be used.
	/// </summary>
	public void CancelDownload()
	{
		ManagerSingleton<AmpsGameManager>.Instance.StopAllDownload();
	}
    
	/// <summary>
	/// Handles the results in Popup.
	/// </summary>
	/// <param name='isUserWantToDownload'>Yes or No the user clicked.</param>
	public void PopupMenuClickDelegate(bool isUserWantToDownload)
	{
		// Clearing this lets Update start polling, unless an exit path below sets _disableUpdate.
		_waitForUserAnswer = false;
		if (isUserWantToDownload)
		{
			//Re-check the existance of internet - incase the user enables the internet.
			if (GUIHelper.CheckInternetAvailability(false))
			{
				_activateObject.SetActive(true);
				AmpsWrapper amps = ManagerSingletonPlugins<AmpsWrapper>.Instance;
				// Subscribed before the request is issued, so failures raised during the request
				// are counted.
				AmpsEventListener.downloadFileFailed += fileDownloadFailed;
				
				_loadingLabel.text = SellariaLocalization.Instance.GetValue("DownloadingScreen_Downloading");
				
				if (sFileToDownload.Count > 0)
				{
					// A false return means the request was not started, so the listener is removed
					// and the screen exits at once.
					if (ManagerSingleton<AmpsGameManager>.Instance.DownloadAsset(sFileToDownload) == false)
					{
						AmpsEventListener.downloadFileFailed -= fileDownloadFailed;
						_disableUpdate = true;
						ExitScene();
						
						return;
					}
				}
				else
				{
					ManagerSingleton<AmpsGameManager>.Instance.DownloadAssets();
				}
				
				// With the splash display, the indicator is shown without a position. Otherwise it
				// is positioned after layout through DisplayIndicator.
				if (sShowSplashDisplay)
				{
					IndicatorPluginBinding.IndicatorShow();
				}
				else
				{
					StartCoroutine(DisplayIndicator());
				}
				// Returns with _disableUpdate still false, so Update polls the download progress.
				return;
			}
			else if (sFileToDownload.Count > 0)
			{
				// Offline with a specific file list: the screen exits without setting
				// _disableUpdate.
				ExitScene();
				return;
			}
		}
		
		// Reached when the player declined, or when offline with an empty file list.
		_disableUpdate = true;
		
		ExitScene();
	}
	
	private IEnumerator DisplayIndicator()
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// Converts the anchor to screen pixels and divides by the screen size to get fractions.
		// For example, x = 540 on a 1080-wide screen gives 0.5.
		float widthRatio = _loadingIndicatorCamera.WorldToScreenPoint(_loadingIndicatorPosition.transform.position).x / Screen.width;
		float heightRatio = _loadingIndicatorCamera.WorldToScreenPoint(_loadingIndicatorPosition.transform.position).y / Screen.height;
		
		IndicatorPluginBinding.IndicatorShow(widthRatio, heightRatio);
	}
	#endregion
}

/*
 * Runs the boot splash as a state machine advanced in Update: sponsor ad, start interstitial,
 * asset update check, optional language-pack download, then the base scene loading. Each ad is
 * shown only when AdManager_Data enables it, and its stage waits for IsDone. When online,
 * CheckForUpdate reports back through CheckForUpdateResult, which either finishes or sets
 * _startDownload to begin the download; offline, the sequence skips straight to Finish.
 * SceneLoader's Update runs only once the state is Finish.
 */
using UnityEngine;

public class DevSplash : SceneLoader
{
    public ELVOFENPromoterInterstitial ELVOFENPromoterSponsor;
    public ELVOFENPromoterInterstitial ELVOFENPromoterStartInterstitial;
    /// <summary>
    /// Set by the update-check callback; true means new assets exist and the language pack must be
    /// fetched.
    /// </summary>
    private bool _startDownload;
    private State _state;

    private enum State
    {
        Start,
        ELVOFENPromoterSponsor,
        ELVOFENPromoterStartInterstitial,
        StartLocalizedAssetsDownload,
        WaitForDownload,
        Finish
    }

    public override void Start()
    {
        base.Start();
        ManagerSingleton<AudioManager>.Instantiate();
        _state = State.Start;
        ManagerSingleton<AndroidSettingsManager>.Instance.ApplySettings();

        ELVOFENAnalytics ELVOFENAnalyticsInstance = ELVOFENAnalytics.Instance;
    }

    private void CheckForUpdateResult(bool isNewAssetAvailable)
    {
        // Unsubscribes itself so it handles a single result per check.
        AmpsWrapper.CheckForUpdateResult -= CheckForUpdateResult;

        _startDownload = isNewAssetAvailable;

        // No new assets: the download is skipped and the splash finishes.
        if (!_startDownload)
        {
            Finish();
        }
    }

    private void DownloadLocalizedAssets()
    {
        // Only the pack for the current language is requested.
        string assetToDownload = ImageSourceTool.GetLanguagePackName();

        if (GUIHelper.CheckInternetAvailability(true))
        {
            // When DownloadAsset returns false, the wrapper's global download is finished directly
            // instead of waiting.
            if (!ManagerSingleton<AmpsGameManager>.Instance.DownloadAsset(new System.Collections.Generic.List<string>() { assetToDownload }))
            {
                ManagerSingletonPlugins<AmpsWrapper>.Instance.GlobalDownloadFinish();
            }
        }
        else
        {
            Finish();
        }
    }

    public override void Update()
    {
        // Allow key Escape to exit game
        if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
        {
            // Escape or joystick button 1 quits at any stage of the splash.
            Application.Quit();
        }

        // Stages are checked in order within one frame, so several can advance in the same Update
        // when their conditions already hold.
        if (_state == State.Start)
        {
            if (AssetBundleJSONDataLoader<AdManager_Data>.Instance.ELVOFENPromoterBootSplashEnabled)
            {
                ELVOFENPromoterSponsor.ShowAd();
            }
            _state = State.ELVOFENPromoterSponsor;
        }

        if (_state == State.ELVOFENPromoterSponsor && ELVOFENPromoterSponsor.IsDone)
        {
            if (AssetBundleJSONDataLoader<AdManager_Data>.Instance.ELVOFENPromoterBootInterstitialEnabled)
            {
                ELVOFENPromoterStartInterstitial.ShowAd();
            }
            _state = State.ELVOFENPromoterStartInterstitial;
        }

        if (_state == State.ELVOFENPromoterStartInterstitial && ELVOFENPromoterStartInterstitial.IsDone)
        {
            // A large activity indicator spins during the update check and download; Finish stops
            // it.
            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
            Handheld.StartActivityIndicator();

            if (GUIHelper.CheckInternetAvailability(true))
            {
                // Subscribes before calling CheckForUpdate so a result raised during the call is
                // not missed.
                AmpsWrapper.CheckForUpdateResult += CheckForUpdateResult;
                ManagerSingleton<AmpsGameManager>.Instance.CheckForUpdate();
                _state = State.StartLocalizedAssetsDownload;
            }
            else
            {
                Finish();
            }
        }

        // Waits until the callback sets _startDownload; if it reported no assets, Finish has
        // already changed the state.
        if (_state == State.StartLocalizedAssetsDownload && _startDownload)
        {
            DownloadLocalizedAssets();
            _state = State.WaitForDownload;
        }

        if (_state == State.WaitForDownload)
        {
            // When the download ends, the splash image for the language is loaded into the
            // ImageLoader under SplashScreenPanel, if both exist, before finishing.
            if (ManagerSingletonPlugins<AmpsWrapper>.Instance.IsDownloadFinished)
            {
                LocalAssetPathData splashImageAsset = ImageSourceTool.GetSplashImageAsset();
                if (splashImageAsset != null)
                {
                    GameObject splashScreenPanel = GameObject.Find("SplashScreenPanel");
                    if (splashScreenPanel != null)
                    {
                        ImageSourceTool.displayTexture = new ImageSourceTool.DisplayTextureDelegate(splashScreenPanel.GetComponentInChildren<ImageLoader>().displayTexture);
                        ImageSourceTool.textureAsset = splashImageAsset;
                        ImageSourceTool.LoadTextureFromAsset(splashImageAsset.FileName, splashImageAsset.FilePath);
                    }
                    else
                    {
                        Debug.LogWarning("No SplashScreenPanel gameobject found in the DevSplash scene!");
                    }
                }

                Finish();
            }
            else if (!GUIHelper.CheckInternetAvailability(true))
            {
                Debug.Log("DevSplash - Amps Download interrupted, internet connection was lost.");
                // Losing the connection mid-download ends the global download rather than waiting
                // on it.
                ManagerSingletonPlugins<AmpsWrapper>.Instance.GlobalDownloadFinish();
            }
        }

        if (_state == State.Finish)
        {
            // Scene loading from SceneLoader runs only after all splash stages are done.
            base.Update();
        }
    }

    private void Finish()
    {
        // Stops the indicator and hides its style, then marks the sequence done.
        Handheld.StopActivityIndicator();
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DontShow);
        _state = State.Finish;
    }
}

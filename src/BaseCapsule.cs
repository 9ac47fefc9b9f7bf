/*
 * Shows one capsule in one of three states (coming soon, locked, unlocked) and tracks whether its
 * asset bundle is available locally or through a provider. Setting IsComingSoon or IsLocked
 * refreshes the state objects at once. DownloadBundle starts the shared asset download. While it
 * runs, Update mirrors the wrapper's progress on the slider. When the wrapper reports completion,
 * Update hides the slider and checks the bundle again.
 */
using System.Collections;
using UnityEngine;

public class BaseCapsule : MonoBehaviour
{
    public GameObject ComingSoonObject;
    public GameObject LockObject;
    public GameObject UnlockObject;
    public UISlider DownloadProgressSlider;
    public string BundleID;

    private bool _isComingSoon;
    public bool IsComingSoon
    {
        get { return _isComingSoon; }
        set
        {
            _isComingSoon = value;
            UpdateInterface();
        }
    }

    private bool _isLocked;
    public bool IsLocked
    {
        get { return _isLocked; }
        set
        {
            _isLocked = value;
            UpdateInterface();
        }
    }

    private bool _isDownloaded;
    public bool IsDownloaded
    {
        get { return _isDownloaded; }
        protected set { _isDownloaded = value; }
    }

    private float _downloadProgress;

    private bool _isDownloading;
    protected bool IsDownloading
    {
        get { return _isDownloading; }
        set
        {
            _isDownloading = value;
            // DownloadProgressSlider must be assigned, because every assignment to IsDownloading,
            // including the one in Start, shows or hides it.
            DownloadProgressSlider.gameObject.SetActive(_isDownloading);
        }
    }

    protected virtual void Start()
    {
        IsDownloading = false;

        UpdateDownloadedStatus();
    }

    public virtual void UpdateInterface()
    {
        if (ComingSoonObject != null)
            ComingSoonObject.SetActive(_isComingSoon);

        // Coming soon takes priority over the lock flag: with both true, only ComingSoonObject is
        // shown.
        if (LockObject != null)
            LockObject.SetActive(_isLocked && !_isComingSoon);

        if (UnlockObject != null)
            UnlockObject.SetActive(!_isLocked && !_isComingSoon);
    }

    protected virtual void Update()
    {
        if (IsDownloading)
        {
            // CurrentDownloadRatio is read as a percentage, so 50 becomes 0.5. The slider then
            // maps it into 0.13..1 (0.5 gives 0.565), so the bar never shows empty.
            _downloadProgress = ManagerSingletonPlugins<AmpsWrapper>.Instance.CurrentDownloadRatio / 100.0f;

            //eviter le 0 car sinon la slider met la largeur fixe a 0
            //barre de progression minimal pendant le loading amps
            DownloadProgressSlider.sliderValue = _downloadProgress * 0.87f + 0.13f;

            if (ManagerSingletonPlugins<AmpsWrapper>.Instance.IsDownloadFinished)
            {
                IsDownloading = false;
                UpdateDownloadedStatus();
            }
        }
    }

    public virtual void UpdateDownloadedStatus()
    {
        // A capsule with no BundleID needs no bundle and counts as downloaded.
        if (string.IsNullOrEmpty(BundleID))
        {
            IsDownloaded = true;
        }
        else
        {
            BundleInfo bundleInfo = UnityService<BundleLibrary>.Instance.GetBundleInfo(BundleID, true);
            IsDownloaded = (bundleInfo != null && (bundleInfo.HasLocalBundle || bundleInfo.HasBundleProvider));
        }
    }

    public virtual void DownloadBundle()
    {
        // This guard keeps repeated calls from starting a second download or restarting one that
        // has finished.
        if (!IsDownloading && !IsDownloaded)
        {
            IsDownloading = true;
            ManagerSingleton<AmpsGameManager>.Instance.DownloadAssets();
        }
    }

    /// <summary>
    /// Raises _downloadProgress from 0 to 1 at 0.5 per second, about two seconds in all, then marks
    /// the bundle downloaded without querying the download wrapper.
    /// </summary>
    private IEnumerator EditorFakeDownloadProgress()
    {
        _downloadProgress = 0;
        while (_downloadProgress < 1)
        {
            _downloadProgress = Mathf.Clamp(_downloadProgress + 0.5f * Time.deltaTime, 0, 1);
           
            yield return null;
        }

        IsDownloading   = false;
        IsDownloaded    = true;
    }
}

/*
 * Fetches asset bundles, either one by one or as a group with their dependencies, and can also
 * load them; each fetch runs as a coroutine on this service. For a group,
 * BundlesAndDependenciesProcessHelper looks up each bundle in BundleLibrary, gathers their
 * dependencies without duplicates, and hands the counting to a DownloadBundleHelper whose own
 * callbacks are given to every member fetch. Once every member has reported, the helper commits
 * the data, reports success and saves to the cache, or reports failure and unloads. It then
 * disposes of the downloaded data one bundle per frame and flags itself ready to delete, and
 * Update drops helpers with that flag. BundleProcess takes one bundle through dictionary waits,
 * the already-loaded and in-progress checks, the local cache, and finally a remote download. No
 * more than kNumberOfParallelDownloads remote downloads run at once, and none starts while paused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BundleDownloadManager : UnityService<BundleDownloadManager>
{
    /// <summary>
    /// Read through Status; the Paused setter switches it between Paused and Idle.
    /// </summary>
    public enum DownloadStatus
    {
        Idle,
        Paused,
        Downloading,
    }

    /// <summary>
    /// Tracks one group request. Its OnBundleLoadSucceeded and OnBundleLoadFailed methods are
    /// passed as the per-bundle callbacks of every member fetch. The caller's own callbacks fire
    /// from here only once, based on the counts of member results.
    /// </summary>
    public class DownloadBundleHelper
    {
        /// <summary>
        /// Requested bundles, in the order of the given IDs; the dependencies of all of them are
        /// kept in _dependencies.
        /// </summary>
        private List<BundleInfo> _bundles;
        private List<BundleInfo> _dependencies;
        /// <summary>
        /// Success and error counts together are compared with TotalNumberOfBundles to detect when
        /// every member has reported.
        /// </summary>
        private int _successCount;
        private int _errorCount;
        /// <summary>
        /// Set in CheckCompletion once every member has reported. _readyToDelete is set only after
        /// the last disposal step.
        /// </summary>
        private bool _finished;
        private bool _readyToDelete;
        private BundleInfo.OnBundleLoadSucceededDelegate _onBundleLoadSucceeded;
        private BundleInfo.OnBundleLoadFailedDelegate _onBundleLoadFailed;
        private object _customData;

        public DownloadBundleHelper(
            List<BundleInfo> bundles,
            List<BundleInfo> dependencies,
            BundleInfo.OnBundleLoadSucceededDelegate onBundleLoadSucceeded,
            BundleInfo.OnBundleLoadFailedDelegate onBundleLoadFailed,
            object customData)
        {
            _bundles = bundles;
            _dependencies = dependencies;
            _onBundleLoadSucceeded = onBundleLoadSucceeded;
            _onBundleLoadFailed = onBundleLoadFailed;
            _customData = customData;
        }

        /// <summary>
        /// Becomes true once every member has reported, even while the save, unload or dispose
        /// coroutines are still running.
        /// </summary>
        public bool Finished
        {
            get
            {
                return _finished;
            }
        }

        public int TotalCompleted
        {
            get
            {
                return _successCount + _errorCount;
            }
        }

        /// <summary>
        /// This is the number of member fetches started for the group, one per requested bundle and
        /// one per dependency.
        /// </summary>
        public int TotalNumberOfBundles
        {
            get
            {
                return _bundles.Count + _dependencies.Count;
            }
        }

        /// <summary>
        /// Only set when exactly one bundle was requested. With several IDs, the caller's callbacks
        /// receive null here. UnloadBundleInfoManually also matches helpers by this value.
        /// </summary>
        public BundleInfo MainBundleInfo
        {
            get
            {
                return _bundles.Count == 1 ? _bundles[0] : null;
            }
        }

        /// <summary>
        /// Update in the manager removes the helper from its list once this is true.
        /// </summary>
        public bool ReadyToDelete
        {
            get
            {
                return _readyToDelete;
            }
        }

        /// <summary>
        /// Will return between 0 and 1 to indicate the progress of the download.
        /// </summary>
        /// <returns></returns>
        public float GetProgress()
        {
            // Mean of the members' DownloadProgress values. For example, three members at 1, 0.5
            // and 0 give 0.5. A group with no members has nothing left to download.
            float progress = 0f;

            foreach (BundleInfo bundle in _bundles)
            {
                progress += bundle.DownloadProgress;
            }

            foreach (BundleInfo dependency in _dependencies)
            {
                progress += dependency.DownloadProgress;
            }

            return TotalNumberOfBundles == 0 ? 1f : progress / TotalNumberOfBundles;
        }

        /// <summary>
        /// The member and its data are ignored; only the count matters. The caller is told nothing
        /// until CheckCompletion sees that all members have reported.
        /// </summary>
        internal void OnBundleLoadSucceeded(BundleInfo bundleInfo, object customData)
        {
            _successCount++;
            CheckCompletion();
        }

        /// <summary>
        /// The caller gets the group's own custom data, not the member's. With any error counted,
        /// CheckCompletion only disposes of the data, so the caller receives exactly one failure
        /// report for the group.
        /// </summary>
        internal void OnBundleLoadFailed(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
        {
            _errorCount++;

            // Report failure on the first failed member, even when others succeeded before it
            if (_errorCount == 1)
            {
                if (_onBundleLoadFailed != null)
                {
                    _onBundleLoadFailed(MainBundleInfo, errorCode, error, _customData);
                }
            }

            CheckCompletion();
        }

        internal void CheckCompletion()
        {
            // Only execute the succeed or fail request when we're eatin root bundle and it's done.
            if (TotalCompleted == TotalNumberOfBundles)
            {
                // From here on no member reported an error. The assets must still be pulled from
                // the downloaded data before the group counts as a success.
                if (_errorCount == 0)
                {
                    // May take several frames to complete. We need to make sure they've completed before we can continue
                    bool bundlesLoaded = true;
                    foreach (BundleInfo bundle in _bundles)
                    {
                        // A member whose asset is not ready yet stops the scan. The whole group is
                        // then reported as BundleLoadError and unloaded; nothing here retries it.
                        if (!bundle.GetAssetFromWWW())
                        {
                            bundlesLoaded = false;
                            break;
                        }
                    }

                    if (bundlesLoaded)
                    {
                        foreach (BundleInfo dependency in _dependencies)
                        {
                            if (!dependency.GetAssetFromWWW())
                            {
                                bundlesLoaded = false;
                                break;
                            }
                        }
                    }

                    // Every member, dependencies included, is committed before the caller's
                    // success callback runs.
                    if (bundlesLoaded)
                    {
                        foreach (BundleInfo bundle in _bundles)
                        {
                            bundle.CommitRemoteToLocal();
                        }

                        foreach (BundleInfo dependency in _dependencies)
                        {
                            dependency.CommitRemoteToLocal();
                        }

                        if (_onBundleLoadSucceeded != null)
                        {
                            _onBundleLoadSucceeded(MainBundleInfo, _customData);
                        }

                        // Caching runs as a coroutine after the callback, so the success report
                        // does not wait for it.
                        UnityService<BundleDownloadManager>.Instance.StartCoroutine(SaveBundlesToCache());
                    }
                    else
                    {
                        if (_onBundleLoadFailed != null)
                        {
                            _onBundleLoadFailed(MainBundleInfo, BundleInfo.ErrorCode.BundleLoadError, string.Empty, _customData);
                        }

                        UnityService<BundleDownloadManager>.Instance.StartCoroutine(UnloadBundles());
                    }
                }
                else
                {
                    // The failure was already reported when the first error arrived, so this path
                    // only frees the downloaded data.
                    UnityService<BundleDownloadManager>.Instance.StartCoroutine(DisposeOfWWWData());
                }

                // Set after the coroutines are started. The steps they have not run yet still go
                // on in later frames.
                _finished = true;
            }
        }

        /// <summary>
        /// Saves dependencies first, then the requested bundles, one per frame. For example, two
        /// dependencies and one bundle take three frames before disposal starts.
        /// </summary>
        internal IEnumerator SaveBundlesToCache()
        {
            foreach (BundleInfo dependency in _dependencies)
            {
                dependency.SaveBundleToLocalCache();
                yield return null;
            }

            foreach (BundleInfo bundle in _bundles)
            {
                bundle.SaveBundleToLocalCache();
                yield return null;
            }

            UnityService<BundleDownloadManager>.Instance.StartCoroutine(DisposeOfWWWData());
        }

        /// <summary>
        /// Uses the same order and one-per-frame pacing as saving. Each bundle is unloaded with
        /// false before its downloaded data is disposed.
        /// </summary>
        internal IEnumerator UnloadBundles()
        {
            foreach (BundleInfo dependency in _dependencies)
            {
                dependency.UnloadBundle(false);
                yield return null;
            }

            foreach (BundleInfo bundle in _bundles)
            {
                bundle.UnloadBundle(false);
                yield return null;
            }

            UnityService<BundleDownloadManager>.Instance.StartCoroutine(DisposeOfWWWData());
        }

        /// <summary>
        /// This is the last step of every path through CheckCompletion. The flag set at the end is
        /// what lets Update drop the helper.
        /// </summary>
        internal IEnumerator DisposeOfWWWData()
        {
            foreach (BundleInfo dependency in _dependencies)
            {
                dependency.DisposeOfWWWData();
                yield return null;
            }

            foreach (BundleInfo bundle in _bundles)
            {
                bundle.DisposeOfWWWData();
                yield return null;
            }

            _readyToDelete = true;
        }
    }

    private bool _paused;
    private DownloadStatus _downloadStatus;
    /// <summary>
    /// Names of bundles with a remote download in progress. A name is added just before Download
    /// starts and removed once the bundle stops loading; the count of names limits parallel
    /// downloads.
    /// </summary>
    private List<string> _currentDownloads = new List<string>();
    public const int kNumberOfParallelDownloads = 8;

    /// <summary>
    /// Holds group helpers until their cleanup finishes, so the manager keeps a reference while
    /// their coroutines run.
    /// </summary>
    private List<DownloadBundleHelper> _downloadBundleHelpers = new List<DownloadBundleHelper>();

    /// <summary>
    /// Pausing only holds back downloads still waiting for a slot in BundleProcess. Downloads
    /// already started carry on. Unpausing sets the status to Idle.
    /// </summary>
    public bool Paused
    {
        get
        {
            return _paused;
        }
        set
        {
            _paused = value;

            _downloadStatus = _paused ? DownloadStatus.Paused : DownloadStatus.Idle;
        }
    }

    public DownloadStatus Status
    {
        get
        {
            return _downloadStatus;
        }
    }


    public int DownloadingCount
    {
        get
        {
            return _currentDownloads.Count;
        }
    }


    /// <summary>
    /// The index only moves on when nothing is removed, so the element that slides into place is
    /// checked too. For example, with [ready, ready, busy], i stays 0 for two removals and then
    /// moves to 1.
    /// </summary>
    public override void Update()
    {
        int i = 0;
        while (i < _downloadBundleHelpers.Count)
        {
            if (_downloadBundleHelpers[i].ReadyToDelete)
            {
                _downloadBundleHelpers.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
    }

    /// <summary>
    /// Removes the first helper whose single requested bundle matches. Groups of several bundles
    /// have a null MainBundleInfo, so passing null matches the first of those. Removing the helper
    /// does not stop its coroutines or callbacks.
    /// </summary>
    public void UnloadBundleInfoManually(BundleInfo bundleInfo)
    {
        int bundleHelperIndex = _downloadBundleHelpers.FindIndex(p => p.MainBundleInfo == bundleInfo);

        if (bundleHelperIndex != -1)
        {
            _downloadBundleHelpers.RemoveAt(bundleHelperIndex);
        }
    }

    /// <summary>
    /// Commits the remote data to local, does not prefer local assets on tags, and loads the bundle
    /// once it is fetched.
    /// </summary>
    public void LoadBundle(string bundleID, bool updateIfAvailable, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData)
    {
        BundleProcessHelper(bundleID, updateIfAvailable, successCallback, failureCallback, customData, true, false, true);
    }

    /// <summary>
    /// Every ID is its own request sharing the same callbacks and custom data, so the callbacks
    /// fire once per bundle rather than once for the set.
    /// </summary>
    public void LoadBundles(IEnumerable<string> bundleIDs, bool updateIfAvailable, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData)
    {
        foreach (string bundleID in bundleIDs)
        {
            BundleProcessHelper(bundleID, updateIfAvailable, successCallback, failureCallback, customData, true, false, true);
        }
    }

    public DownloadBundleHelper LoadBundleAndDependencies(string bundleID, bool updateIfAvailable, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData)
    {
        return BundlesAndDependenciesProcessHelper(new string[] { bundleID }, updateIfAvailable, successCallback, failureCallback, customData, true);
    }

    public DownloadBundleHelper LoadBundlesAndDependencies(IEnumerable<string> bundleIDs, bool updateIfAvailable, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData)
    {
        return BundlesAndDependenciesProcessHelper(bundleIDs, updateIfAvailable, successCallback, failureCallback, customData, true);
    }

    /// <summary>
    /// Same as LoadBundle, except the bundle is not loaded. A bundle already in the local cache is
    /// reported as a success without being loaded.
    /// </summary>
    public void DownloadBundle(string bundleID, bool updateIfAvailable, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData)
    {
        BundleProcessHelper(bundleID, updateIfAvailable, successCallback, failureCallback, customData, true, false, false);
    }

    public void DownloadBundles(IEnumerable<string> bundleIDs, bool updateIfAvailable, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData)
    {
        foreach (string bundleID in bundleIDs)
        {
            BundleProcessHelper(bundleID, updateIfAvailable, successCallback, failureCallback, customData, true, false, false);
        }
    }

    public DownloadBundleHelper DownloadBundleAndDependencies(string bundleID, bool updateIfAvailable, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData)
    {
        return BundlesAndDependenciesProcessHelper(new string[] { bundleID }, updateIfAvailable, successCallback, failureCallback, customData, false);
    }

    /// <summary>
    /// The group form of DownloadBundleAndDependencies, taking several IDs.
    /// </summary>
    public DownloadBundleHelper DownoadBundlesAndDependencies(IEnumerable<string> bundleIDs, bool updateIfAvailable, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData)
    {
        return BundlesAndDependenciesProcessHelper(bundleIDs, updateIfAvailable, successCallback, failureCallback, customData, false);
    }

    /// <summary>
    /// Every ID is resolved before any fetch starts. The first unknown ID reports
    /// BundleNameDoesNotExist and returns null with no helper and no fetch started, even for IDs
    /// that were already resolved. A null customData is replaced by that ID in the report.
    /// </summary>
    public DownloadBundleHelper BundlesAndDependenciesProcessHelper(IEnumerable<string> bundleIDs, bool updateIfAvailable, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData, bool loadBundle)
    {
        List<BundleInfo> bundles = new List<BundleInfo>();
        List<BundleInfo> dependencies = new List<BundleInfo>();

        foreach (string bundleID in bundleIDs)
        {
            // Get the current bundleInfo for the provided bundleID.
            BundleInfo bundle = UnityService<BundleLibrary>.Instance.GetBundleInfo(bundleID, false);
            if (bundle == null)
            {
                if (customData == null)
                {
                    customData = bundleID;
                }

                if (failureCallback != null)
                {
                    failureCallback(null, BundleInfo.ErrorCode.BundleNameDoesNotExist, "Bundle: " + bundleID + " does not exist", customData);
                }

                // Should always exist
                return null;
            }
            else
            {
                bundles.Add(bundle);

                // Load any dependency bundles as well.
                foreach (BundleInfo bundleDependency in bundle.GetDependenciesToDownload(updateIfAvailable, false))
                {
                    if (!dependencies.Contains(bundleDependency))
                    {
                        dependencies.Add(bundleDependency);
                    }
                }
            }
        }

        // Object used to keep track of current status of the group being downloaded.
        DownloadBundleHelper helper = new DownloadBundleHelper(bundles, dependencies, successCallback, failureCallback, customData);
        // Dependencies start before the requested bundles. Member fetches get null custom data and
        // do not commit, because the helper commits all of them itself once the group completes.
        foreach (BundleInfo bundleDependency in dependencies)
        {
            BundleProcessHelper(bundleDependency.Name, updateIfAvailable, helper.OnBundleLoadSucceeded, helper.OnBundleLoadFailed, null, false, false, loadBundle);
        }

        foreach (BundleInfo bundle in bundles)
        {
            BundleProcessHelper(bundle.Name, updateIfAvailable, helper.OnBundleLoadSucceeded, helper.OnBundleLoadFailed, null, false, false, loadBundle);
        }

        // Registered here so that Update can remove the helper after its DisposeOfWWWData
        // finishes.
        _downloadBundleHelpers.Add(helper);

        return helper;
    }

    /// <summary>
    /// Fast path: a bundle that is loaded, does not need an update and has no dependencies left to
    /// download reports success right away, in the same call, with no coroutine. For example, with
    /// updateIfAvailable set, local version 3 and remote version 4, the check fails and the
    /// coroutine runs instead.
    /// </summary>
    private void BundleProcessHelper(string bundleID, bool updateIfAvailable, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData, bool commitRemoteToLocal, bool localAssetFirstOnTags, bool loadBundle)
    {
        // When caching bundles, we need to be able to use local assets first ref #CACHINGR
        // Check if cached bundles are loaded and current.
        BundleInfo bundle = UnityService<BundleLibrary>.Instance.GetBundleInfo(bundleID, localAssetFirstOnTags);
        if (bundle != null &&
            bundle.IsLoaded &&
            (!updateIfAvailable || bundle.LocalVersion >= bundle.RemoteVersion) &&
            bundle.GetDependenciesToDownload(updateIfAvailable, localAssetFirstOnTags).Count() == 0)
        {
            // Bundle is ready to go. Therefore we don't need to progress any further, just return the bundle
            if (successCallback != null)
            {
                successCallback(bundle, customData);
            }

            return;
        }

        if (BundleConfig.Instance.IsVerbose)
            UnityEngine.Debug.Log("BundleProcess ID: " + bundleID + " load: " + loadBundle);

        StartCoroutine(BundleProcess(bundleID, successCallback, failureCallback, customData, updateIfAvailable, commitRemoteToLocal, localAssetFirstOnTags, loadBundle));
    }

    /// <summary>
    /// The checks run in order: wait for the dictionaries, already loaded, already loading, local
    /// cache, remote download disabled, and then a download that waits for a slot. Each path ends
    /// in a callback, a queued request, or an error.
    /// </summary>
    private IEnumerator BundleProcess(string bundleName, BundleInfo.OnBundleLoadSucceededDelegate successCallback, BundleInfo.OnBundleLoadFailedDelegate failureCallback, object customData, bool updateIfAvailable, bool commitRemoteToLocal, bool localAssetFirstOnTags, bool loadBundle)
    {
        // Wait for bundle dictionary processed
        while (UnityService<BundleLibrary>.Instance.LocalBundleDictionaryLoaded == false)
        {
            yield return null;
        }

        BundleInfo bundleInfo = UnityService<BundleLibrary>.Instance.GetBundleInfo(bundleName, localAssetFirstOnTags);
        if (bundleInfo == null)
        {
            // Only waits for the remote dictionary when it is enabled. Otherwise the second lookup
            // below sees the same local data.
            if (BundleConfig.Instance.UseRemoteDictionary)
            {
                // Wait for the remote bundle dictionary
                while (UnityService<BundleLibrary>.Instance.RemoteBundleDictionaryDownloaded == false)
                {
                    yield return null;
                }
            }

            // Try to get the bundle infor after the remote dictonary has been downloded
            bundleInfo = UnityService<BundleLibrary>.Instance.GetBundleInfo(bundleName, localAssetFirstOnTags);
            if (bundleInfo == null)
            {
                string error = "AssetBundleDownloadManager cannot find bundle with name: " + bundleName;
                if (failureCallback != null)
                {
                    // The bundle passed to the callback is null here, since no entry was found.
                    failureCallback(bundleInfo, BundleInfo.ErrorCode.BundleNameDoesNotExist, error, customData);
                }
                else
                {
                    UnityEngine.Debug.LogError(error);
                }

                yield break;
            }
        }

        // Is the bundle already loaded, and the bundle does not need to be updated, tell caller that
        // the bundle has been loaded successfully.
        if (bundleInfo.IsLoaded && (!updateIfAvailable || bundleInfo.LocalVersion >= bundleInfo.RemoteVersion))
        {
            if (successCallback != null)
            {
                successCallback(bundleInfo, customData);
            }
            yield break;
        }

        // Joins the load already in progress. The request is queued on the BundleInfo, and the
        // callbacks are run from there when that load ends.
        if (bundleInfo.IsLoading)
        {
            // If the bundle is already being loaded, just queue the request
            bundleInfo.AddLoadingRequest(successCallback, failureCallback, customData, loadBundle);
            yield break;
        }

        // Check if we have the bundle in the storage cache
        if (bundleInfo.HasLocalBundle && (!updateIfAvailable || bundleInfo.LocalVersion >= bundleInfo.RemoteVersion))
        {
            if (BundleConfig.Instance.IsVerbose)
                UnityEngine.Debug.Log("Loading bundle [" + bundleName + "] from local cache");

            // The request is queued first so that LoadFromLocal can deliver the callbacks. The
            // local load is stepped inline and its yields are passed on, so this coroutine waits
            // for it across frames.
            if (loadBundle)
            {
                bundleInfo.AddLoadingRequest(successCallback, failureCallback, customData, loadBundle);

                IEnumerator localLoad = bundleInfo.LoadFromLocal();
                while (localLoad.MoveNext())
                {
                    yield return localLoad.Current;
                }
            }
            else if (successCallback != null)
            {
                successCallback(bundleInfo, customData);
            }

            yield break;
        }

        // Check if remote dictionary is set to false
        if (BundleConfig.Instance.UseRemoteDictionary == false)
        {
            string error = "Could not find bundle with ID: " + bundleName + " and remote dictionary is disabled";
            if (BundleConfig.Instance.IsVerbose)
                UnityEngine.Debug.LogError(error);

            if (failureCallback != null) failureCallback(bundleInfo, BundleInfo.ErrorCode.BundleNameDoesNotExist, error, customData);
            yield break;
        }

        // Check if there are currently too many downloads
        while (_currentDownloads.Count >= kNumberOfParallelDownloads || _downloadStatus == DownloadStatus.Paused)
        {
            yield return null;
        }

        if (BundleConfig.Instance.IsVerbose)
            UnityEngine.Debug.Log("Downloading bundle [" + bundleName + "] from remote location");

        _currentDownloads.Add(bundleName);
        // The request is queued before downloading, so the callbacks are run by BundleInfo rather
        // than by this coroutine.
        bundleInfo.AddLoadingRequest(successCallback, failureCallback, customData, loadBundle);

        IEnumerator download = bundleInfo.Download(commitRemoteToLocal);
        while (download.MoveNext())
        {
            yield return download.Current;
        }

        // The slot stays taken until the bundle has stopped loading, not just until the download
        // finishes.
        while (bundleInfo.IsLoading)
        {
            yield return null;
        }
        _currentDownloads.Remove(bundleName);
    }
}

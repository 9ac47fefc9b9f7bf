using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One versioned asset bundle, as BundleLibrary's dictionaries list it. Its local copy is the
/// download cache, a bundle provider's file (BundleInfoPlugin's folder) or an initial bundle shipped
/// in Resources; its remote copy is on the CDN (BundleConfig's remote path). Loading requests are
/// queued with their callbacks while it loads or downloads, and all of them are answered when it
/// ends. A downloaded copy is committed to local and saved to the cache, then its WWW data is
/// disposed.
/// </summary>
public class BundleInfo
{
	public enum BundleTypes
	{
		Prefab,
		Texture2D,
		TextAsset,
	}

	public enum ErrorCode
	{
		BundleNameDoesNotExist,
		DownloadError,
		BundleLoadError,
	}

	public delegate void OnBundleLoadSucceededDelegate(BundleInfo bundleInfo, object customData);
	public delegate void OnBundleLoadFailedDelegate(BundleInfo bundleInfo, ErrorCode errorCode, string error, object customData);

	private class LoadingRequest
	{
		public OnBundleLoadSucceededDelegate OnSucceeded;
		public OnBundleLoadFailedDelegate OnFailed;
		public object CustomData;
		public bool LoadBundle;
	}

	private List<LoadingRequest> _loadingRequests = new List<LoadingRequest>();
	private bool _isLoading;
	private WWW _www;
	private AssetBundle _assetBundle;
	/// <summary>
	/// Downloaded data committed to local and not yet saved to the cache.
	/// </summary>
	private byte[] _committedData;

	public BundleInfo(string name, BundleTypes bundleType, string assetName, string bundlePath, List<string> dependencies)
	{
		Name = name;
		BundleType = bundleType;
		Dependencies = dependencies ?? new List<string>();

		// "Atlas_MainMenu+retina" is the variant of ID "Atlas_MainMenu" with the tag "retina".
		int tagIndex = name.IndexOf(BundleConfig.Instance.TagsDetectionCharacter);
		ID = tagIndex == -1 ? name : name.Substring(0, tagIndex);
		Tag = tagIndex == -1 ? string.Empty : name.Substring(tagIndex + 1);
		Tags = new List<string>();
		if (BundleConfig.Instance.UseTagsInFilename && Tag.Length > 0)
		{
			Tags.AddRange(Tag.Split(BundleConfig.Instance.TagsDetectionCharacter));
		}

		AssetName = string.IsNullOrEmpty(assetName) ? ID : assetName;
		BundlePath = string.IsNullOrEmpty(bundlePath) ? name + BundleLibrary.kBundleExtension : bundlePath;
	}

	#region Identity

	/// <summary>
	/// The bundle's full name, tags included: its key in the dictionaries.
	/// </summary>
	public string Name { get; private set; }

	/// <summary>
	/// The name without its tags, shared by every variant of the bundle.
	/// </summary>
	public string ID { get; private set; }

	/// <summary>
	/// The tags part of the name ("retina", "fr+1024x768"), empty for the default variant.
	/// </summary>
	public string Tag { get; private set; }

	public List<string> Tags { get; private set; }

	/// <summary>
	/// The bundle's file name, as dependency lists and the caches name it.
	/// </summary>
	public string BundleName
	{
		get { return Name; }
	}

	/// <summary>
	/// The name of the main asset inside the bundle.
	/// </summary>
	public string AssetName { get; private set; }

	/// <summary>
	/// The bundle file, relative to the remote path (and to the initial bundles' folder).
	/// </summary>
	public string BundlePath { get; private set; }

	public BundleTypes BundleType { get; private set; }

	/// <summary>
	/// Names (or IDs) of the bundles this one needs loaded first.
	/// </summary>
	public List<string> Dependencies { get; private set; }

	#endregion

	#region State

	public UnityEngine.Object Asset { get; private set; }

	public bool IsLoaded { get; private set; }

	public bool IsLoading
	{
		get { return _isLoading; }
	}

	/// <summary>
	/// 0 to 1 while it downloads or loads; 1 once it is done.
	/// </summary>
	public float DownloadProgress { get; private set; }

	/// <summary>
	/// Version of the initial bundle shipped in Resources, 0 if none.
	/// </summary>
	public int InitialVersion { get; internal set; }

	/// <summary>
	/// Version of the copy in the download cache, 0 if none.
	/// </summary>
	public int CacheVersion { get; internal set; }

	/// <summary>
	/// Version on the CDN's dictionary, 0 when the remote dictionary does not list it.
	/// </summary>
	public int RemoteVersion { get; internal set; }

	/// <summary>
	/// Version of the local copy that LoadFromLocal reads, 0 if there is none.
	/// </summary>
	public int LocalVersion
	{
		get
		{
			int version = Mathf.Max(CacheVersion, InitialVersion);
			// A provider's file is what the provider downloaded last, so it counts as current.
			if (version == 0 && HasBundleProvider)
			{
				version = Mathf.Max(RemoteVersion, 1);
			}
			return version;
		}
	}

	public bool HasLocalBundle
	{
		get { return _committedData != null || (CacheVersion > 0 && File.Exists(CacheFilePath)) || InitialVersion > 0 || HasBundleProvider; }
	}

	/// <summary>
	/// True when the bundle provider (the folder that BundleInfoPlugin names, where the asset
	/// download service puts its files) holds this bundle's file.
	/// </summary>
	public bool HasBundleProvider
	{
		get { return ProviderFilePath != null; }
	}

	private string CacheFilePath
	{
		get { return Path.Combine(UnityService<BundleLibrary>.Instance.CacheFolder, Name + BundleLibrary.kBundleExtension); }
	}

	private string ProviderFilePath
	{
		get
		{
			DirectoryInfo directory = BundleInfoPlugin.GetBundleDirectory();
			if (directory == null)
			{
				return null;
			}

			string path = Path.Combine(directory.FullName, Name + BundleLibrary.kBundleExtension);
			return File.Exists(path) ? path : null;
		}
	}

	#endregion

	#region Loading

	/// <summary>
	/// Loads the bundle (from local, or by downloading it) and calls back when it is done.
	/// </summary>
	public void Load(OnBundleLoadSucceededDelegate onSucceeded, OnBundleLoadFailedDelegate onFailed)
	{
		UnityService<BundleDownloadManager>.Instance.LoadBundle(Name, false, onSucceeded, onFailed, null);
	}

	/// <summary>
	/// Queues a request that is answered when the current load or download ends. With loadBundle
	/// false the request only wants the bundle downloaded, not its asset loaded.
	/// </summary>
	public void AddLoadingRequest(OnBundleLoadSucceededDelegate onSucceeded, OnBundleLoadFailedDelegate onFailed, object customData, bool loadBundle)
	{
		_loadingRequests.Add(new LoadingRequest { OnSucceeded = onSucceeded, OnFailed = onFailed, CustomData = customData, LoadBundle = loadBundle });
		_isLoading = true;
	}

	/// <summary>
	/// Every bundle whose load this one waits for (its dependencies and theirs) and that is not
	/// loaded yet, or that has a newer remote version when updateIfAvailable.
	/// </summary>
	public IEnumerable<BundleInfo> GetDependenciesToDownload(bool updateIfAvailable, bool localFirst)
	{
		List<BundleInfo> result = new List<BundleInfo>();
		AddDependenciesToDownload(result, new HashSet<BundleInfo> { this }, updateIfAvailable, localFirst);
		return result;
	}

	private void AddDependenciesToDownload(List<BundleInfo> result, HashSet<BundleInfo> visited, bool updateIfAvailable, bool localFirst)
	{
		foreach (string dependencyName in Dependencies)
		{
			BundleInfo dependency = UnityService<BundleLibrary>.Instance.GetBundleInfo(dependencyName, localFirst);
			if (dependency == null)
			{
				Debug.LogError("BundleInfo - " + Name + " depends on the unknown bundle " + dependencyName);
				continue;
			}

			if (!visited.Add(dependency))
			{
				continue;
			}

			dependency.AddDependenciesToDownload(result, visited, updateIfAvailable, localFirst);
			if (!dependency.IsLoaded || (updateIfAvailable && dependency.LocalVersion < dependency.RemoteVersion))
			{
				result.Add(dependency);
			}
		}
	}

	/// <summary>
	/// Loads the asset from the local copy (cache, provider or initial bundle) and answers the
	/// queued requests.
	/// </summary>
	public IEnumerator LoadFromLocal()
	{
		_isLoading = true;
		DownloadProgress = 0f;

		byte[] data = ReadLocalData();
		if (data == null)
		{
			Fail(ErrorCode.BundleLoadError, "BundleInfo - no local copy of " + Name);
			yield break;
		}

		IEnumerator open = OpenAssetBundle(data);
		while (open.MoveNext())
		{
			yield return open.Current;
		}

		if (!IsLoaded)
		{
			Fail(ErrorCode.BundleLoadError, "BundleInfo - " + Name + " holds no asset " + AssetName);
			yield break;
		}

		DownloadProgress = 1f;
		Succeed();
	}

	/// <summary>
	/// Downloads the bundle from the CDN, loads its asset if a queued request wants it, and
	/// answers the requests. With commitRemoteToLocal the download also becomes the local copy and
	/// is saved to the cache; otherwise the caller commits it (a group commits once all its members
	/// arrived).
	/// </summary>
	public IEnumerator Download(bool commitRemoteToLocal)
	{
		_isLoading = true;
		DownloadProgress = 0f;

		string url = UnityService<BundleLibrary>.Instance.GetRemoteUrl(BundlePath);
		if (url == null)
		{
			Fail(ErrorCode.DownloadError, "BundleInfo - no remote path to download " + Name);
			yield break;
		}

		DisposeOfWWWData();
		_www = new WWW(url);
		while (!_www.isDone)
		{
			DownloadProgress = _www.progress;
			yield return null;
		}

		if (!string.IsNullOrEmpty(_www.error))
		{
			string error = "BundleInfo - download of " + Name + " failed: " + _www.error;
			DisposeOfWWWData();
			Fail(ErrorCode.DownloadError, error);
			yield break;
		}

		if (_loadingRequests.Exists(r => r.LoadBundle))
		{
			IEnumerator open = OpenAssetBundle(_www.bytes);
			while (open.MoveNext())
			{
				yield return open.Current;
			}

			if (!IsLoaded)
			{
				DisposeOfWWWData();
				Fail(ErrorCode.BundleLoadError, "BundleInfo - " + Name + " holds no asset " + AssetName);
				yield break;
			}
		}

		DownloadProgress = 1f;
		if (commitRemoteToLocal)
		{
			CommitRemoteToLocal();
			SaveBundleToLocalCache();
			DisposeOfWWWData();
		}

		Succeed();
	}

	/// <summary>
	/// True when the bundle's downloaded data (if it was downloaded) arrived whole, and its asset
	/// is loaded if one was asked for.
	/// </summary>
	public bool GetAssetFromWWW()
	{
		if (_www == null)
		{
			return true;
		}

		return _www.isDone && string.IsNullOrEmpty(_www.error) && _www.bytes != null && _www.bytes.Length > 0;
	}

	/// <summary>
	/// The downloaded data becomes the local copy, at the remote version.
	/// </summary>
	public void CommitRemoteToLocal()
	{
		if (_www == null || !string.IsNullOrEmpty(_www.error))
		{
			return;
		}

		_committedData = _www.bytes;
		CacheVersion = Mathf.Max(RemoteVersion, 1);
	}

	/// <summary>
	/// Writes the committed copy into the download cache and lists it in the cache's dictionary.
	/// </summary>
	public void SaveBundleToLocalCache()
	{
		if (_committedData == null)
		{
			return;
		}

		Directory.CreateDirectory(UnityService<BundleLibrary>.Instance.CacheFolder);
		File.WriteAllBytes(CacheFilePath, _committedData);
		_committedData = null;
		UnityService<BundleLibrary>.Instance.SaveCacheDictionary();
	}

	public void DisposeOfWWWData()
	{
		if (_www != null)
		{
			_www.Dispose();
			_www = null;
		}
	}

	/// <summary>
	/// Releases the asset bundle. The asset taken from it stays usable unless
	/// unloadAllLoadedObjects; the next load reads the bundle again.
	/// </summary>
	public void UnloadBundle(bool unloadAllLoadedObjects)
	{
		if (_assetBundle != null)
		{
			_assetBundle.Unload(unloadAllLoadedObjects);
			_assetBundle = null;
		}

		if (unloadAllLoadedObjects)
		{
			Asset = null;
		}

		IsLoaded = false;
	}

	private byte[] ReadLocalData()
	{
		if (_committedData != null)
		{
			return _committedData;
		}

		if (CacheVersion > 0 && CacheVersion >= InitialVersion && File.Exists(CacheFilePath))
		{
			return File.ReadAllBytes(CacheFilePath);
		}

		string providerFile = ProviderFilePath;
		if (providerFile != null)
		{
			return File.ReadAllBytes(providerFile);
		}

		if (InitialVersion > 0)
		{
			TextAsset initialBundle = Resources.Load(BundleConfig.Instance.RuntimeInitialBundlesPath + "/" + Path.GetFileNameWithoutExtension(BundlePath), typeof(TextAsset)) as TextAsset;
			if (initialBundle != null)
			{
				return initialBundle.bytes;
			}
		}

		return null;
	}

	private IEnumerator OpenAssetBundle(byte[] data)
	{
		AssetBundleCreateRequest request = AssetBundle.CreateFromMemory(data);
		while (!request.isDone)
		{
			DownloadProgress = request.progress;
			yield return null;
		}

		if (_assetBundle != null)
		{
			_assetBundle.Unload(false);
		}

		_assetBundle = request.assetBundle;
		Asset = null;
		if (_assetBundle != null)
		{
			Asset = _assetBundle.Contains(AssetName) ? _assetBundle.Load(AssetName) : _assetBundle.mainAsset;
		}

		IsLoaded = Asset != null;
	}

	/// <summary>
	/// Answers every queued request with success. The queue is emptied first, so a callback may
	/// queue a new request.
	/// </summary>
	private void Succeed()
	{
		List<LoadingRequest> requests = new List<LoadingRequest>(_loadingRequests);
		_loadingRequests.Clear();
		_isLoading = false;

		foreach (LoadingRequest request in requests)
		{
			if (request.OnSucceeded != null)
			{
				request.OnSucceeded(this, request.CustomData);
			}
		}
	}

	private void Fail(ErrorCode errorCode, string error)
	{
		List<LoadingRequest> requests = new List<LoadingRequest>(_loadingRequests);
		_loadingRequests.Clear();
		_isLoading = false;
		DownloadProgress = 0f;

		if (BundleConfig.Instance.IsVerbose || requests.Count == 0)
		{
			Debug.LogWarning(error);
		}

		foreach (LoadingRequest request in requests)
		{
			if (request.OnFailed != null)
			{
				request.OnFailed(this, errorCode, error, request.CustomData);
			}
		}
	}

	#endregion

	public override string ToString()
	{
		return Name;
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Service that knows every bundle: the local dictionaries (the initial bundles shipped in
/// Resources and the download cache's dictionary, read at once) and the remote dictionary on the
/// CDN (downloaded with retries, stepping through BundleConfig's remote paths). GetBundleInfo
/// resolves a bundle ID to the variant whose tags best fit the device, by BundleConfig's weights.
/// </summary>
public class BundleLibrary : UnityService<BundleLibrary>
{
	public const string kBundleExtension = ".unity3d";
	private const string kDictionaryExtension = ".json";

	/// <summary>
	/// One entry of a bundle dictionary file: { "Bundles": [ { "Name", "Type", "Asset", "Path",
	/// "Version", "Dependencies" } ] }.
	/// </summary>
	private class DictionaryEntry
	{
		public string Name;
		public string Type;
		public string Asset;
		public string Path;
		public int Version;
		public List<string> Dependencies;
	}

	private class DictionaryFile
	{
		public List<DictionaryEntry> Bundles = new List<DictionaryEntry>();
	}

	private static readonly JsonSerializerOptions kJsonOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

	/// <summary>
	/// Every bundle by name, from the local and the remote dictionaries; a bundle on both is one
	/// BundleInfo with its local and remote versions.
	/// </summary>
	private Dictionary<string, BundleInfo> _bundles = new Dictionary<string, BundleInfo>();
	private Dictionary<string, DictionaryEntry> _entries = new Dictionary<string, DictionaryEntry>();

	private bool _localBundleDictionaryLoaded;
	private bool _remoteBundleDictionaryDownloaded;
	private WWW _remoteDictionaryWWW;
	private int _remoteRetries;
	private float _nextRemoteTry;

	public bool LocalBundleDictionaryLoaded
	{
		get
		{
			LoadLocalBundleDictionary();
			return _localBundleDictionaryLoaded;
		}
	}

	/// <summary>
	/// True once the remote dictionary is read, or every remote path failed (or it is not used).
	/// </summary>
	public bool RemoteBundleDictionaryDownloaded
	{
		get
		{
			UpdateRemoteBundleDictionary();
			return _remoteBundleDictionaryDownloaded;
		}
	}

	/// <summary>
	/// The download cache: persistentDataPath/BundlesCacheFolder.
	/// </summary>
	public string CacheFolder
	{
		get { return Path.Combine(Application.persistentDataPath, BundleConfig.Instance.BundlesCacheFolder); }
	}

	public override void Update()
	{
		LoadLocalBundleDictionary();
		UpdateRemoteBundleDictionary();
	}

	/// <summary>
	/// The bundle named id, or, for an ID shared by tagged variants, the variant whose tags fit
	/// the device with the most weight (a variant with a tag that does not fit is never chosen).
	/// With localAssetFirstOnTags, a fitting variant with a local copy wins over one without.
	/// Null if no fitting bundle is known.
	/// </summary>
	public BundleInfo GetBundleInfo(string id, bool localAssetFirstOnTags = false)
	{
		LoadLocalBundleDictionary();
		UpdateRemoteBundleDictionary();

		if (string.IsNullOrEmpty(id))
		{
			return null;
		}

		BundleInfo named;
		if (id.IndexOf(BundleConfig.Instance.TagsDetectionCharacter) != -1 && _bundles.TryGetValue(id, out named))
		{
			return named;
		}

		BundleInfo best = null;
		int bestWeight = -1;
		bool bestIsLocal = false;
		foreach (BundleInfo bundle in _bundles.Values)
		{
			if (bundle.ID != id)
			{
				continue;
			}

			int weight = GetTagsWeight(bundle);
			if (weight < 0)
			{
				continue;
			}

			bool isLocal = localAssetFirstOnTags && bundle.HasLocalBundle;
			if (best == null || (isLocal && !bestIsLocal) || (isLocal == bestIsLocal && weight > bestWeight))
			{
				best = bundle;
				bestWeight = weight;
				bestIsLocal = isLocal;
			}
		}

		return best;
	}

	/// <summary>
	/// The URL of a file on the CDN, or null when every remote path failed. A remote path without
	/// a scheme is a folder relative to Application.dataPath.
	/// </summary>
	public string GetRemoteUrl(string file)
	{
		string root = BundleConfig.Instance.BundleRemotePath;
		if (root == null)
		{
			return null;
		}

		if (root.IndexOf("://", StringComparison.Ordinal) == -1)
		{
			root = new Uri(Path.GetFullPath(Path.Combine(Application.dataPath, root))).AbsoluteUri;
		}

		return root.TrimEnd('/') + "/" + Uri.EscapeDataString(file);
	}

	/// <summary>
	/// Writes the dictionary of the bundles in the download cache, with their versions.
	/// </summary>
	public void SaveCacheDictionary()
	{
		DictionaryFile cache = new DictionaryFile();
		foreach (BundleInfo bundle in _bundles.Values)
		{
			if (bundle.CacheVersion > 0)
			{
				DictionaryEntry entry = _entries[bundle.Name];
				cache.Bundles.Add(new DictionaryEntry { Name = entry.Name, Type = entry.Type, Asset = entry.Asset, Path = entry.Path, Version = bundle.CacheVersion, Dependencies = entry.Dependencies });
			}
		}

		Directory.CreateDirectory(CacheFolder);
		File.WriteAllText(Path.Combine(CacheFolder, BundleConfig.Instance.BundlesDictionaryName + kDictionaryExtension), JsonSerializer.Serialize(cache, kJsonOptions));
	}

	/// <summary>
	/// Sum of the weights of the bundle's tags, or -1 when one of them does not fit the device.
	/// </summary>
	private int GetTagsWeight(BundleInfo bundle)
	{
		BundleConfig config = BundleConfig.Instance;
		int weight = 0;
		foreach (string tag in bundle.Tags)
		{
			int width;
			int height;
			if (tag == config.RetinaTag)
			{
				if (!config.CurrentRetinaDisplay)
				{
					return -1;
				}
				weight += config.WeightOfRetinaDisplay;
			}
			else if (Enum.IsDefined(typeof(Locales.Code), tag))
			{
				if (tag != config.CurrentLanguage.ToString())
				{
					return -1;
				}
				weight += config.WeightOfLanguage;
			}
			else if (Enum.IsDefined(typeof(BundleTags.iDeviceGeneration), tag))
			{
				if (tag != config.CurrentiDeviceGeneration.ToString())
				{
					return -1;
				}
				weight += config.WeightOfiDeviceGeneration;
			}
			else if (TryParseResolution(tag, out width, out height))
			{
				// A resolution variant fits a screen at least that large.
				if (width > config.CurrentResolutionWidth || height > config.CurrentResolutionHeight)
				{
					return -1;
				}
				weight += config.WeightOfResolution;
			}
			else if (config.CurrentTags.Contains(tag))
			{
				int tagWeight;
				weight += config.WeightOfTags.TryGetValue(tag, out tagWeight) ? tagWeight : config.WeightOfOtherTags;
			}
			else
			{
				return -1;
			}
		}

		return weight;
	}

	private static bool TryParseResolution(string tag, out int width, out int height)
	{
		width = 0;
		height = 0;
		string[] sides = tag.Split('x');
		return sides.Length == 2 && int.TryParse(sides[0], out width) && int.TryParse(sides[1], out height);
	}

	/// <summary>
	/// Reads the initial bundles' dictionary (Resources) and the download cache's dictionary, once.
	/// </summary>
	private void LoadLocalBundleDictionary()
	{
		if (_localBundleDictionaryLoaded)
		{
			return;
		}
		_localBundleDictionaryLoaded = true;

		BundleConfig config = BundleConfig.Instance;
		if (config.InitialBundlesAreInResourcesFolder)
		{
			TextAsset initial = Resources.Load(config.RuntimeInitialBundlesPath + "/" + config.InitialBundlesDictionaryName, typeof(TextAsset)) as TextAsset;
			if (initial != null)
			{
				foreach (DictionaryEntry entry in ReadDictionary(initial.text))
				{
					AddEntry(entry).InitialVersion = GetVersion(entry);
				}
			}
		}

		string cacheDictionary = Path.Combine(CacheFolder, config.BundlesDictionaryName + kDictionaryExtension);
		if (File.Exists(cacheDictionary))
		{
			foreach (DictionaryEntry entry in ReadDictionary(File.ReadAllText(cacheDictionary)))
			{
				AddEntry(entry).CacheVersion = entry.Version;
			}
		}
	}

	/// <summary>
	/// Downloads the CDN's dictionary: on an error it retries after DownloadRetryDelay, up to
	/// DownloadMaxNumRetries times (-1: without end), then goes on to the next remote path.
	/// </summary>
	private void UpdateRemoteBundleDictionary()
	{
		if (_remoteBundleDictionaryDownloaded)
		{
			return;
		}

		BundleConfig config = BundleConfig.Instance;
		if (!config.UseRemoteDictionary)
		{
			_remoteBundleDictionaryDownloaded = true;
			return;
		}

		if (_remoteDictionaryWWW == null)
		{
			if (Time.realtimeSinceStartup < _nextRemoteTry)
			{
				return;
			}

			string url = GetRemoteUrl(config.BundlesDictionaryName + kDictionaryExtension);
			if (url == null)
			{
				Debug.LogWarning("BundleLibrary - the remote bundle dictionary could not be downloaded from any remote path");
				_remoteBundleDictionaryDownloaded = true;
				return;
			}

			_remoteDictionaryWWW = new WWW(url);
		}

		if (!_remoteDictionaryWWW.isDone)
		{
			return;
		}

		WWW www = _remoteDictionaryWWW;
		_remoteDictionaryWWW = null;
		if (string.IsNullOrEmpty(www.error))
		{
			foreach (DictionaryEntry entry in ReadDictionary(www.text))
			{
				AddEntry(entry).RemoteVersion = GetVersion(entry);
			}
			_remoteBundleDictionaryDownloaded = true;
		}
		else
		{
			Debug.LogWarning("BundleLibrary - remote bundle dictionary " + www.url + ": " + www.error);
			_remoteRetries++;
			if (config.DownloadMaxNumRetries >= 0 && _remoteRetries > config.DownloadMaxNumRetries)
			{
				_remoteRetries = 0;
				config.CurrentBundlePathIndex++;
			}
			else
			{
				_nextRemoteTry = Time.realtimeSinceStartup + config.DownloadRetryDelay;
			}
		}

		www.Dispose();
	}

	private static List<DictionaryEntry> ReadDictionary(string json)
	{
		try
		{
			DictionaryFile file = JsonSerializer.Deserialize<DictionaryFile>(json, kJsonOptions);
			if (file != null && file.Bundles != null)
			{
				return file.Bundles;
			}
		}
		catch (JsonException e)
		{
			Debug.LogError("BundleLibrary - unreadable bundle dictionary: " + e.Message);
		}

		return new List<DictionaryEntry>();
	}

	private static int GetVersion(DictionaryEntry entry)
	{
		return BundleConfig.Instance.VersioningSystem == UnityBundleConfig.VersioningSystems.ConfigVersion ? BundleConfig.Instance.ConfigVersion : entry.Version;
	}

	private BundleInfo AddEntry(DictionaryEntry entry)
	{
		BundleInfo bundle;
		if (!_bundles.TryGetValue(entry.Name, out bundle))
		{
			BundleInfo.BundleTypes type;
			if (!Enum.TryParse(entry.Type, out type))
			{
				type = BundleInfo.BundleTypes.Prefab;
			}

			bundle = new BundleInfo(entry.Name, type, entry.Asset, entry.Path, entry.Dependencies);
			_bundles.Add(entry.Name, bundle);
			_entries.Add(entry.Name, entry);
		}

		return bundle;
	}
}

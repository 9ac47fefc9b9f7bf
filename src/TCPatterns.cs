using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// The Toxicity Challenge pattern library, on the game manager's object: the obstacle and
/// collectable patterns that the track's blocks can carry, read from ToxicityGameManager_Data.
/// A resource pattern names the Resources files of its layout; a spawnable names the bundle asset
/// of its prefab. Each parameter of an entry ("Big/1", ...) files it under a pattern type (the part
/// before ParamIncasePathSeparator).
/// </summary>
public class TCPatterns : MonoBehaviour
{
	public static readonly char ParamIncasePathSeparator = '/';

	[Serializable]
	public class PatternDesc
	{
		public string Name;
		public List<string> ParameterList = new List<string>();
		public string[] Paths = new string[0];
	}

	/// <summary>
	/// A spawnable pattern: its prefab comes from the bundle asset AssetName, and its Name is the
	/// Spawnable component type on that prefab.
	/// </summary>
	[Serializable]
	public class SpawnableDesc : PatternDesc
	{
		public string AssetName;

		private BundleInfo _bundleInfo;

		[JsonIgnore]
		public BundleInfo BundleInfo
		{
			get
			{
				if (_bundleInfo == null && !string.IsNullOrEmpty(AssetName))
					_bundleInfo = UnityService<BundleLibrary>.Instance.GetBundleInfo(AssetName, false);
				return _bundleInfo;
			}
		}

		[JsonIgnore]
		public Spawnable Prefab { get; set; }

		public bool IsValidFormat()
		{
			return !string.IsNullOrEmpty(Name) && BundleInfo != null;
		}
	}

	public class Pattern
	{
		public string Name;

		public Pattern(TCPatterns library, PatternDesc description)
		{
			Name = description.Name;
		}
	}

	/// <summary>
	/// How many copies of a spawnable's prefab to load before the race.
	/// </summary>
	public class SpawnablePrefabPreload
	{
		public BundleInfo BundleInfo;
		public int PreloadAmt;

		public SpawnablePrefabPreload(BundleInfo bundleInfo)
		{
			BundleInfo = bundleInfo;
		}
	}

	private Dictionary<string, PatternDesc> _resourcePaths;
	private Dictionary<string, SpawnableDesc> _spawnables;

	public Dictionary<string, PatternDesc> ResourcePaths
	{
		get
		{
			if (_resourcePaths == null)
			{
				_resourcePaths = new Dictionary<string, PatternDesc>();
				foreach (PatternDesc desc in AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.ResourcePaths)
					_resourcePaths[desc.Name] = desc;
			}
			return _resourcePaths;
		}
	}

	public Dictionary<string, SpawnableDesc> Spawnables
	{
		get
		{
			if (_spawnables == null)
			{
				_spawnables = new Dictionary<string, SpawnableDesc>();
				foreach (SpawnableDesc desc in AssetBundleJSONDataLoader<ToxicityGameManager_Data>.Instance.Spawnables)
					_spawnables[desc.Name] = desc;
			}
			return _spawnables;
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bundle manager's settings asset (Resources "Services/BundleManager"), read by BundleConfig:
/// versioning, the tag weights that pick a bundle variant, the folders and dictionary names, the
/// download retries and, per platform, the remote paths of the CDN. A remote path without "://" is
/// a folder relative to Application.dataPath (BundleLibrary resolves it to a file:// URL).
/// </summary>
public class UnityBundleConfig : ScriptableObject
{
	/// <summary>
	/// ConfigVersion: every bundle has the config's Version. BundleVersion: each bundle has the
	/// version its dictionary entry gives.
	/// </summary>
	public enum VersioningSystems
	{
		ConfigVersion,
		BundleVersion,
	}

	[Serializable]
	public class TagWeight
	{
		public string Tag;
		public int Weight;
	}

	[Serializable]
	public class PlatformSpecificConfig
	{
		public RuntimePlatform Platform;
		public List<string> BundleRemotePaths = new List<string>();
		public string BuildTimeInitialBundlesPath;
		public string RuntimeInitialBundlesPath;
	}

	public VersioningSystems VersioningSystem = VersioningSystems.BundleVersion;
	public int Version = 1;

	public bool IsRetinaInEditor;
	public bool UseRemoteDictionary;
	public bool UseUnityProject;
	public bool IsVerbose;
	public bool IsUselessDependencyRemoved;
	public bool UseTagsInFilename = true;

	public string RetinaTag = "retina";
	public int WeightOfRetinaDisplay;
	public int WeightOfLanguage;
	public int WeightOfiDeviceGeneration;
	public int WeightOfResolution;
	public int WeightOfOtherTags;
	public List<TagWeight> WeightOfTags = new List<TagWeight>();

	public float DownloadRetryDelay = 1f;
	public int DownloadMaxNumRetries = 3;

	public string BundlesSourceFolder;
	public string BundlesArtifactsFolder;
	public string BundlesDependenciesFolder;
	public string BundlesOutputFolder;
	public string BundlesCacheFolder = "BundleCache";
	public string BundlesDictionaryName = "BundleDictionary";
	public string InitialBundlesSourceFolder;
	public string InitialBundlesDictionaryName = "InitialBundleDictionary";
	public string TagsDetectionCharacter = "+";

	public string P4Port;
	public string P4User;
	public string P4Password;
	public string P4Path;

	public List<PlatformSpecificConfig> PlatformSpecificConfigs = new List<PlatformSpecificConfig>();
}

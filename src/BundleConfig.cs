using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Singleton that holds the editor-made config asset, the slice for the running platform, and the
/// device values (language, screen size, retina, tags) used to weight bundle variants. The first
/// access to Instance creates it.
/// </summary>
public class BundleConfig
{
    #region Members

    /// <summary>
    /// Configuration file for the bundle manager
    /// </summary>
    private UnityBundleConfig _config = null;

    /// <summary>
    /// Stores the config that matches the current platform
    /// </summary>
    private UnityBundleConfig.PlatformSpecificConfig _cachedConfig = null;

    /// <summary>
    /// Holds and index of the bundle base path that is being used (where from the list)
    /// </summary>
    private int _currentBundlePathIndex = 0;

    /// <summary>
    /// Let us know if the asset data is between the project's Resources folder
    /// </summary>
    private bool _initialBundlesAreInResourcesFolder = false;

    /// <summary>
    /// Let us know if the asset data is inside the Application path
    /// </summary>
    private bool _initialBundlesAreInStreamingAssetsFolder = true;

    /// <summary>
    /// Holds the current list of tags configured by the host
    /// </summary>
    private List<string> _currentTags = new List<string>();

    /// <summary>
    /// Holds the weight of each tag
    /// </summary>
    private Dictionary<string, int> _cachedTagWeights = new Dictionary<string, int>();

    #endregion

    #region Getters

    /// <summary>
    /// Determiens how our bundles are versioned
    /// </summary>
    public UnityBundleConfig.VersioningSystems VersioningSystem
    {
        // These getters read _config directly. The constructor always sets _config, falling back
        // to a default instance, so it is never null here.
        get { return _config.VersioningSystem; }
    }

    /// <summary>
    /// Determiens the uses config version if versioning is not in use
    /// </summary>
    public int ConfigVersion
    {
        get { return _config.Version; }
    }

    /// <summary>
    /// If the artist is on Retina, we can forse everything in the editor to be retina
    /// </summary>
    public bool IsRetinaInEditor
    {
        get { return _config.IsRetinaInEditor; }
    }

    /// <summary>
    /// Determines if we should look for a remote dictionary when determine what bundle to load
    /// </summary>
    public bool UseRemoteDictionary
    {
        get { return _config.UseRemoteDictionary; }
    }

    /// <summary>
    /// Let us know if we're connected to Unity asset bundle management. This means we can
    /// pull in our dictionary files like local and remote depenency data.
    /// </summary>
    public bool UseUnityProject
    {
        // Outside the editor this is always false, whatever the asset says.
        get { return (Application.isEditor ? _config.UseUnityProject : false); }
    }

    /// <summary>
    /// Tells the system to print out debug data
    /// </summary>
    public bool IsVerbose
    {
        get { return _config.IsVerbose; }
    }

    /// <summary>
    /// Tels the system to programmaticaly remove useless depdencies after dictionary load
    /// </summary>
    public bool IsUselessDependencyRemoved
    {
        get { return _config.IsUselessDependencyRemoved; }
    }

    /// <summary>
    /// Let the system know if we expect to look for files based on what's in the name.
    /// </summary>
    public bool UseTagsInFilename
    {
        get { return _config.UseTagsInFilename; }
    }

    /// <summary>
    /// The string to have in the name to identify retina assets
    /// </summary>
    public string RetinaTag
    {
        get { return _config.RetinaTag; }
    }

    /// <summary>
    /// The amount by which to weight retina assets.
    /// </summary>
    public int WeightOfRetinaDisplay
    {
        get { return _config.WeightOfRetinaDisplay; }
    }

    /// <summary>
    /// The amount by which to weight language specific bundles
    /// </summary>
    public int WeightOfLanguage
    {
        get { return _config.WeightOfLanguage; }
    }

    /// <summary>
    /// The amount by which to weight iPhone generation specific bundles.
    /// </summary>
    public int WeightOfiDeviceGeneration
    {
        get { return _config.WeightOfiDeviceGeneration; }
    }

    /// <summary>
    /// The amount by which to weight resolution specific bundles.
    /// </summary>
    public int WeightOfResolution
    {
        get { return _config.WeightOfResolution; }
    }

    /// <summary>
    /// The amount by which to weight bundles with specific tags.
    /// </summary>
    public Dictionary<string, int> WeightOfTags
    {
        // Built from the asset's list at load time. If a tag is listed twice, the later weight
        // wins.
        get { return _cachedTagWeights; }
    }

    /// <summary>
    /// The amount by which to weight bundles with other tags.
    /// </summary>
    public int WeightOfOtherTags
    {
        get { return _config.WeightOfOtherTags; }
    }

    /// <summary>
    /// The amount of time to wait before retrying to find the correct bundle
    /// </summary>
    public float DownloadRetryDelay
    {
        get { return _config.DownloadRetryDelay; }
    }

    /// <summary>
    /// The number of times to retry to download the manifest before
    /// stopping (-1 for infinite)
    /// </summary>
    public int DownloadMaxNumRetries
    {
        get { return _config.DownloadMaxNumRetries; }
    }

    /// <summary>
    /// Get the current base URL we need to pull files from
    /// </summary>
    public string BundleRemotePath
    {
        // Returns null once the index runs past the list. For example, index 2 with two remote
        // paths gives null, which marks the end when stepping through the paths.
        get { return (_currentBundlePathIndex < this.BundleRemotePaths.Count ? this.BundleRemotePaths[_currentBundlePathIndex] : null); }
    }

    /// <summary>
    /// Base URL to remote location where asset bundles are stored
    /// </summary>
    public List<string> BundleRemotePaths
    {
        get { return _cachedConfig.BundleRemotePaths; }
    }

    /// <summary>
    /// Specifies the current index in the remote download paths
    /// </summary>
    public int CurrentBundlePathIndex
    {
        get { return _currentBundlePathIndex; }
        // Not clamped. An index at or beyond BundleRemotePaths.Count makes BundleRemotePath return
        // null.
        set { _currentBundlePathIndex = value; }
    }

    /// <summary>
    /// Determines if the initial bundles are hosted between the project's Resources folder
    /// </summary>
    public bool InitialBundlesAreInResourcesFolder
    {
        get { return _initialBundlesAreInResourcesFolder; }
    }

    /// <summary>
    /// Determines if the initial bundles are hosted inside the StreamingAssets path
    /// </summary>
    public bool InitialBundlesAreInStreamingAssetsFolder
    {
        get { return _initialBundlesAreInStreamingAssetsFolder; }
    }

    /// <summary>
    /// This tells the builder where to put the initial build bundles
    /// </summary>
    public string BuildTimeInitialBundlesPath
    {
        get { return _cachedConfig.BuildTimeInitialBundlesPath; }
    }

    /// <summary>
    /// Base path to where the asse bundles...
    /// </summary>
    public string RuntimeInitialBundlesPath
    {
        get { return _cachedConfig.RuntimeInitialBundlesPath; }
    }

    /// <summary>
    /// Specifies where the bundle source assets can be found
    /// </summary>
    public string BundlesSourceFolder
    {
        get { return _config.BundlesSourceFolder; }
    }

    /// <summary>
    /// Specifies where the output artifacts are stored. Note, this should
    /// be two levels up from the output folder.
    /// </summary>
    public string BundlesArtifactsFolder
    {
        get { return _config.BundlesArtifactsFolder; }
    }

    /// <summary>
    /// Specifies where the bundle dependency files can be found
    /// </summary>
    public string BundlesDependenciesFolder
    {
        get { return _config.BundlesDependenciesFolder; }
    }

    /// <summary>
    /// Specifies where the output assets are stored
    /// </summary>
    public string BundlesOutputFolder
    {
        get { return _config.BundlesOutputFolder; }
    }

    /// <summary>
    /// Specifies where the bundles are stored in the cache
    /// </summary>
    public string BundlesCacheFolder
    {
        get { return _config.BundlesCacheFolder; }
    }

    /// <summary>
    /// Specifies the name of the bundle dictionary meta file
    /// </summary>
    public string BundlesDictionaryName
    {
        get { return _config.BundlesDictionaryName; }
    }

    /// <summary>
    /// Specifies where the bundle source
    /// </summary>
    public string InitialBundlesSourceFolder
    {
        get { return _config.InitialBundlesSourceFolder; }
    }

    /// <summary>
    /// Specifies the name of the bundle dictionary meta file
    /// </summary>
    public string InitialBundlesDictionaryName
    {
        get { return _config.InitialBundlesDictionaryName; }
    }

    /// <summary>
    /// Specifies the first char that is used to indicate the beginning of a tag in a file name
    /// </summary>
    public char TagsDetectionCharacter
    {
        // Only the first character of the configured string is used.
        get { return _config.TagsDetectionCharacter[0]; }
    }

    #endregion

    #region Getters

    /// <summary>
    /// Port (and IP address) of the perforce server.
    /// </summary>
    public string P4Port
    {
        get { return _config.P4Port; }
    }

    /// <summary>
    /// Perforce user account used to pull down data.
    /// </summary>
    public string P4User
    {
        get { return _config.P4User; }
    }

    /// <summary>
    /// Perforce password for the user
    /// </summary>
    public string P4Password
    {
        get { return _config.P4Password; }
    }

    /// <summary>
    /// Perforce path to the asset bundles to pull down
    /// </summary>
    public string P4Path
    {
        get { return _config.P4Path; }
    }

    #endregion

    #region Properties
    /// <summary>
    /// Stores if we are currently retina or not
    /// </summary>
    public bool CurrentRetinaDisplay { get; set; }

    /// <summary>
    /// Determines if the resolution is intentionally downsampled
    /// </summary>
    public bool CurrentRetinaDisplayConstrained { get; set; }

    /// <summary>
    /// Stores the current language that has been selected
    /// </summary>
    public Locales.Code CurrentLanguage { get; set; }

    /// <summary>
    /// Stores the current generation of the iphone that we're on
    /// </summary>
    public BundleTags.iDeviceGeneration CurrentiDeviceGeneration { get; set; }

    /// <summary>
    /// Stores any current tags that are being driven by code
    /// </summary>
    public List<string> CurrentTags
    {
        get { return _currentTags; }
    }

    /// <summary>
    /// Stores the current resolution width
    /// </summary>
    public int CurrentResolutionWidth { get; set; }

    /// <summary>
    /// Stores the current resolution height
    /// </summary>
    public int CurrentResolutionHeight { get; set; }
    #endregion

    #region Singleton
    /// <summary>
    /// Point to our singleton instance
    /// </summary>
    private static BundleConfig _instance = null;

    /// <summary>
    /// Singleton instance
    /// </summary>
    public static BundleConfig Instance
    {
        get
        {
            // Creation is lazy and has no locking. Whatever first touches Instance triggers the
            // Resources load and the Screen reads, so that access must come from where Unity calls
            // are allowed.
            if (_instance == null)
            {
                _instance = new BundleConfig();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Disable the default constructor
    /// </summary>
    private BundleConfig()
    {
        // Config is loaded before the default tags are set. SetDefaultTags reads only Unity state,
        // not the config.
        LoadConfiguration();
        SetDefaultTags();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Add a tag to the current list of tags
    /// </summary>
    /// <param name="tag"></param>
    public void AddCurrentTag(string tag)
    {
        // Keeps the list free of duplicates. Adding a tag that is already present does nothing.
        if (!CurrentTags.Contains(tag))
        {
            CurrentTags.Add(tag);
        }
    }

    /// <summary>
    /// Set some defulat values for players to have default tag data
    /// </summary>
    public void SetDefaultTags()
    {
        // Screen size and system language are read once here. Later changes are not followed
        // unless a caller sets the properties again.
        CurrentRetinaDisplayConstrained = false;
        CurrentLanguage = Locales.FromSystemLanguage(Application.systemLanguage);
        CurrentResolutionWidth = Screen.width;
        CurrentResolutionHeight = Screen.height;
        CurrentiDeviceGeneration = BundleTags.iDeviceGeneration.Unknown;

        // Only the iPhone player sets retina to true. On other platforms CurrentRetinaDisplay
        // keeps its current value, which is false right after construction.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            CurrentRetinaDisplay = true;
        }
    }

    /// <summary>
    /// Returns the correct platform specific configuration
    /// </summary>
    public UnityBundleConfig.PlatformSpecificConfig GetPlatformSpecificConfig(RuntimePlatform platform)
    {
        // The first entry whose Platform matches wins. If none matches, a fallback with no remote
        // paths and initial bundles under "Assets/Resources/Bundles" is returned, so callers never
        // get null.
        for (int i = 0; i < _config.PlatformSpecificConfigs.Count; i++)
        {
            if (_config.PlatformSpecificConfigs[i].Platform == platform)
            {
                return _config.PlatformSpecificConfigs[i];
            }
        }

        // This defalt should prevent us sending a null back
        return new UnityBundleConfig.PlatformSpecificConfig
        {
            Platform = platform,
            BundleRemotePaths = new List<string>(),
            BuildTimeInitialBundlesPath = "Assets/Resources/Bundles",
            RuntimeInitialBundlesPath = "Bundles"
        };
    }

    /// <summary>
    /// Loads in any configuration that was set up using the special editor.
    /// </summary>
    private void LoadConfiguration()
    {
        // If no asset exists at this Resources path, a default-constructed config is used so every
        // getter still has an object to read.
        _config = Resources.Load("Services/BundleManager") as UnityBundleConfig;
        if (_config == null) { _config = ScriptableObject.CreateInstance<UnityBundleConfig>(); }

        // Chosen once for the platform running at construction time and not refreshed afterwards.
        _cachedConfig = GetPlatformSpecificConfig(Application.platform);

        // With no build-time path, bundles are assumed to be in StreamingAssets.
        _initialBundlesAreInResourcesFolder = false;
        _initialBundlesAreInStreamingAssetsFolder = true;
        if (!string.IsNullOrEmpty(_cachedConfig.BuildTimeInitialBundlesPath))
        {
            // Both prefixes include the trailing slash. "Assets/Resources/Bundles" sets only the
            // Resources flag, while a bare "Assets/Resources" matches neither and leaves both
            // flags false.
            _initialBundlesAreInResourcesFolder = _cachedConfig.BuildTimeInitialBundlesPath.StartsWith("Assets/Resources/");
            _initialBundlesAreInStreamingAssetsFolder = _cachedConfig.BuildTimeInitialBundlesPath.StartsWith("Assets/StreamingAssets/");
        }

        foreach (UnityBundleConfig.TagWeight lTagWeight_Temp in _config.WeightOfTags)
        {
            // Assigning through the indexer overwrites duplicate tags, where Dictionary.Add would
            // throw.
            _cachedTagWeights[lTagWeight_Temp.Tag] = lTagWeight_Temp.Weight;
        }
    }

    #endregion
}

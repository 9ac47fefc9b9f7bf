using UnityEngine;
using System.Collections.Generic;

// this config asset will be excluded from AssetBundles when built,
// (uses path "Atlas/" which is excluded by AssetBundleSettings.cs "IgnoreResourcesPathNames[]")
// The _AtlasConfig.asset will not appear in build bundles
public class CDNAtlasConfig : ScriptableObject
{
    /// <summary>
    /// Config read from Resources at "Atlas/_AtlasConfig".
    /// </summary>
    private const string kResourcesPath = "Assets/Resources/";
    private const string kPath = "Atlas/";
    private const string kFileName = "_AtlasConfig";
    private const string kExtension = ".asset";

    private static CDNAtlasConfig _config = null;

    // Here is an example (from 2048) of possible atlases that are on rotation.
    // this can be used to grab locally side
    // Using this array, we can set to grab atlases only needed for that particular scene (can save hugely on memory).

    public List<PerSceneConfig> SceneConfigs;

    /// <summary>
    /// Atlas names wanted for one scene, keyed by scene name.
    /// </summary>
    [System.Serializable]
    public class PerSceneConfig
    {
        public string Scene;
        public List<string> AtlasNames;
    }
    
    [SerializeField]
    private List<string> _atlasNames = new List<string>();
    /// <summary>
    /// Returns the serialized list itself, so callers can change its contents.
    /// </summary>
    public List<string> AtlasNames
    {
        get { return _atlasNames; }
    }

    /// <summary>
    /// Loaded once and cached. If the resource is absent, an empty in-memory instance is cached
    /// instead, so this never returns null.
    /// </summary>
    public static CDNAtlasConfig Instance
    {
        get
        {
            if (_config == null)
            {
                _config = Resources.Load(kPath + kFileName) as CDNAtlasConfig;
            }
            
            if (_config == null)
            {
                _config = CDNAtlasConfig.CreateInstance<CDNAtlasConfig>();
            }
            return _config;
        }
    }
}

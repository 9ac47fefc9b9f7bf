using UnityEngine;
using System.Collections.Generic;
using System.IO;


/// <summary>
/// One entry per path component, with the object names it needs.
/// </summary>
[System.Serializable]
public class DictionaryBlockEntry
{
    // dependency path name which will go form any virtual path name of the various asset sizes
    // this is the path which is in the AssetBundle.doman table (i think this is same as press id)
    public string PathComponentName;
    // we add the dependencies here and AssetBundleBuilder supplies all necessary dependencies for given block name in its domain
    public List<string> ObjectRefNames = new List<string>();
}
/// <summary>
/// Config read from Resources at "Services/BlockDependencies".
/// </summary>
public class CDNBlockReferences : ScriptableObject
{
    private const string kDefaultResourceFolder = "Assets/Resources/Services/";
    private const string kResourcePath = "Services/";
    private const string kFileName = "BlockDependencies";
    private const string kExtension = ".asset";

    private static CDNBlockReferences _config = null;

    [SerializeField]
    public List<DictionaryBlockEntry> Dependendies = new List<DictionaryBlockEntry>();

    // fields for easy entry of configurations from unity

    // Path for all MFTNS, including dependencies
    public string BundlePath = "/_Bundles/Initial/Toxicity/"; // Streaming to build bundles path : can serve files straight out of build manager (e.g. convenient cdn offline testing)
    public string DependenciesPath = "Dependencies/Test/";
    // Block folder name
    public string BlockFolderName = "Blocks/";
    public string ObstacleFolderName = "Obstacles/";
    /// <summary>
    /// Mesh and texture dependency asset names start with these prefixes.
    /// </summary>
    public string MeshDependenciesPrefix = "DEP_TC_MESH_";
    public string TextureDependenciesPrefix = "DEP_TC_TEX_";

    public static CDNBlockReferences Instance
    {
        get
        {
            // The Resources load is tried only while nothing is cached. A fallback empty instance
            // is cached too, so a missing asset is not looked up again.
            if (_config == null)
            {
                _config = Resources.Load(kResourcePath + kFileName) as CDNBlockReferences;

                if (_config == null)
                {
                    _config = CDNBlockReferences.CreateInstance<CDNBlockReferences>();
                }
            }

            return _config;
        }
    }
}

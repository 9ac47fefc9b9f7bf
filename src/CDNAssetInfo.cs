using UnityEngine;
using System;

/// <summary>
/// Base for components whose asset is swapped when a CDN bundle arrives. Subclasses supply
/// AssetName, OwnType and the load and unload steps.
/// </summary>
[AddComponentMenu("NGUI/UI/CDNAssetInfo")]
public class CDNAssetInfo : MonoBehaviour, ICDNAssetInterface
{
    private bool BundleRegistered = false;
    private bool _isLoaded = false;

    /// <summary>
    /// The inverse of _isLoaded. Success and failure both set it, so it means no callback has
    /// arrived yet.
    /// </summary>
    public bool IsLoading
    {
        get
        {

            return !_isLoaded;
        }
        set
        {
            _isLoaded = !value;
        }
    }

    protected virtual void Awake()
    {
        _isLoaded = false;

        // The flag keeps a second Awake from registering twice.
        if (!BundleRegistered)
        {
            ManagerSingleton<CDNBundleManager>.Instance.Register(this);
            BundleRegistered = true;
        }
    }

    protected virtual void Start()
    {       
    }

    // cdn async request will fail if it is run in the awake or start function.
    protected virtual void OnEnable()
    {
    }

    public void OnDestroy()
    {
        // IsValid keeps teardown from reaching a manager that has already gone.
        if (BundleRegistered && ManagerSingleton<CDNBundleManager>.IsValid())
        {
            BundleRegistered = false;
            ManagerSingleton<CDNBundleManager>.Instance.Unregister(this);
        }
    }

    // Use the Name of the GameObject.
    public string GameObjectName
    {
        get
        {
            return gameObject.name;
        }
        private set
        {
            
        }
    }
    /// <summary>
    /// Null here, so a subclass must return a name before a request makes sense.
    /// </summary>
    public virtual string AssetName
    {
        get
        {
            // if there is no sprite name I cant use it yet.
            return null;
        }
    }

    /// <summary>
    /// Subclasses name the component or asset type to take from the bundle.
    /// </summary>
    protected virtual Type OwnType
    {
        get
        {
            return null;
        }
    }

    public virtual void LoadCurrentAsset(UnityEngine.Object newAsset)
    {
    }

    public virtual void UnloadCurrentAsset()
    {
    }

    protected virtual void LoadFailed()
    {

    }

    protected virtual bool IsNewAsset(UnityEngine.Object newTexture)
    {
        return true;
    }
    // Called when the atlas finishes loading
    // NOTE : In order for CDNAtlasRef to be a good observer, we need the "delegate" already instantiated,
    // like with AtlasRef or "ISpriteProvider".
    // We don want to depend on it because of replacement atlas handling !
    // We want to chnage replacement of an atlas, and keep CDNAtlasRef unvisible to atlases lifecycle.
    public virtual void OnAssetLoaded(BundleInfo bundleInfo, System.Object customData)
    {
        // Marked loaded first, so the early returns below still count as finished.
        _isLoaded = true;

        DebugLogCDNAssetInfo(String.Format("OnAssetLoaded - bundleInfo.Name : {0} - GameObjectName : {1}", bundleInfo.Name, GameObjectName));
        
        if (bundleInfo.Asset == null)
        {
            Debug.LogError("CDNAssetInfo - OnAssetLoaded GameObjectName (" + GameObjectName + "), but bundleInfo.Asset is null");
            bundleInfo.UnloadBundle(false);
            return;
        }

        UnityEngine.Object textureAsset = null;
        switch (bundleInfo.BundleType)
        {
            case BundleInfo.BundleTypes.Prefab:
                GameObject prefab = bundleInfo.Asset as GameObject;

                if (prefab == null)
                {
                    Debug.LogError("CDNAssetInfo - OnAssetLoaded GameObjectName(" + GameObjectName + "), go is null : " + prefab);
                    bundleInfo.UnloadBundle(false);
                    return;
                }

                // For a prefab bundle, the asset is the OwnType component on the prefab.
                textureAsset = prefab.GetComponent(OwnType);
                if (textureAsset == null)
                {
                    Debug.LogError("CDNAssetInfo - OnAssetLoaded : " + GameObjectName + ", go is valid : "  + prefab+ " but asset component not found " + OwnType);
                    bundleInfo.UnloadBundle(false);
                    return;
                }

                break;

            case BundleInfo.BundleTypes.Texture2D:
                // A texture bundle is accepted only when OwnType is Texture2D. Otherwise, and for
                // any other bundle type, textureAsset stays null.
                if (this.OwnType == typeof(Texture2D))
                {
                    textureAsset = bundleInfo.Asset;
                }
                else
                {
                    Debug.LogError("CDNAssetInfo - OnAssetLoaded : trying to load a texture2d, but T is " + OwnType);
                }
                break;
        }

        // The current asset is unloaded before the new one is loaded. IsNewAsset lets a subclass
        // skip the swap when nothing changed; with no asset, the current one stays.
        if (textureAsset != null && IsNewAsset(textureAsset))
        {
            UnloadCurrentAsset();
  
            LoadCurrentAsset(textureAsset);
        }

        bundleInfo.UnloadBundle(false);
    }

    public virtual void OnAssetLoadFailed(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
    {
        // A failure also ends loading, so IsLoading turns false either way.
        _isLoaded = true;

        DebugLogCDNAssetInfo(String.Format("OnAtlasLoadFailed - {0} - error : {1}", bundleInfo, error));

        LoadFailed();
    }

    public static void DebugLogCDNAssetInfo(string message)
    {
        // Logs only in verbose mode.
        if (BundleConfig.Instance.IsVerbose)
        {
            Debug.Log(String.Format("CDNAssetInfo - {0}", message));
        }
    }
}

using UnityEngine;
using System;

/// <summary>
/// CDNAtlasRef dynamically connects to the specified atlas
/// </summary>

[AddComponentMenu("NGUI/UI/CDNAtlasRef")]
public class CDNAtlasRef : MonoBehaviour, ICDNAssetInterface
{
    /// <summary>
    /// Presents the UIAtlas on this GameObject. When its bundle loads, the bundled atlas becomes
    /// that atlas's replacement. Names come from the GameObject name.
    /// </summary>
    private UIAtlas atlasSrc;

    // Use the Name of the GameObject
    public string AtlasName
    {
        get
        {
            return gameObject.name;
        }
        private set
        {
            
        }
    }

    public UIAtlas Atlas
    {
        get
        {
            // Looked up on every access. Null when no UIAtlas is attached.
            return gameObject.GetComponent<UIAtlas>();
        }
        private set
        {
            
        }
    }
    public string AssetName
    {
        get
        {
            return AtlasName;
        }
    }
    
    public string GameObjectName
    {
        get
        {
            return gameObject.name;
        }
    }
    
    public void OnAssetLoaded(BundleInfo bundleInfo, System.Object customData)
    {
        DebugLogCDNAtlasRef(String.Format("OnAtlasLoaded - bundleInfo.Name : {0} - atlasName : {1}", bundleInfo.Name, AtlasName));
      
        // Every exit path unloads the bundle, including the error returns.
        if (bundleInfo.Asset == null)
        {
            Debug.LogError("CDNAtlas - OnAtlasLoaded asset name (" + AtlasName + "), but bundleInfo.Asset is null");
            bundleInfo.UnloadBundle(false);
            return;
        }

        GameObject prefab = bundleInfo.Asset as GameObject;

        if (prefab == null)
        {
            Debug.LogError("CDNAtlas - OnAtlasLoaded asset name (" + AtlasName + "), go is null : " + prefab);
            bundleInfo.UnloadBundle(false);
            return;
        }
        
        UIAtlas newAtlas = prefab.GetComponent<UIAtlas>();

        if (newAtlas == null)
        {
            Debug.LogError("CDNAtlas - OnAtlasLoaded : " + AtlasName + ", go is valid : "  + prefab+ " but atlas component not found");
            bundleInfo.UnloadBundle(false);
            return;
        }

        // if the atlas has changed to a new atlas and then change back quickly, we could have a set replacement to what 
        // is already set as main. When this happens we end up in a recursive loop that is infinite.
        if (Atlas.replacement == null || newAtlas.spriteMaterial.mainTexture.name != Atlas.replacement.spriteMaterial.mainTexture.name)
        {
            Atlas.replacement = newAtlas;
        }
        
        bundleInfo.UnloadBundle(false);
    }

    public void OnAssetLoadFailed(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
    {
        // A failure only logs. The current replacement stays as it is.
        DebugLogCDNAtlasRef(String.Format("OnAtlasLoadFailed - {0} - error : {1}", bundleInfo, error));
    }

    /// <summary>
    /// Unload the atlas.
    /// </summary>
    public void Restore()
    {
    }

    public static void DebugLogCDNAtlasRef(string message)
    {
        if (BundleConfig.Instance.IsVerbose)
        {
            Debug.Log(String.Format("CDNAtlasRef {0}", message));
        }
    }
}

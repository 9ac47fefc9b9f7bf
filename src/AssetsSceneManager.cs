/*
 * Collects audio samples and atlas bundles for a scene and keeps loaded assets in shared
 * dictionaries that other components read by name. Load clears IsFinished and starts LoadRoutine
 * as a coroutine. LoadRoutine asks AudioManager for each audio node's samples and
 * BundleDownloadManager for each atlas. Its callbacks store AudioSources in AudioSamples and
 * forward atlas bundles to the CDNAtlasRef passed as customData. OnAssetLoaded adds entries to
 * AssetsDatas, which the Bundle*Name components read in Awake. Unload, also run from OnDestroy,
 * releases audio nodes, sample clips and the mesh, material and texture referenced by each stored
 * GameObject, then empties both dictionaries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Asset Manager to be used when you mix "SceneIntroLoading" and "AssetScene"
// "AssetScene" will be "scriptX" and mixed with "SceneIntroLoading" (for loading bar for instance).
// OBSOLETE - No longer used !
public class AssetsSceneManager : ManagerSingleton<AssetsSceneManager> 
{
    /// <summary>
    /// Cleared by Load and Unload; set true at the end of each.
    /// </summary>
    public bool IsFinished = false;
    

    /// <summary>
    /// Audio node paths: LoadRoutine requests each node's loading-bar samples, and Unload calls
    /// TraverseUnload on each node.
    /// </summary>
    public List<string> AudioNodePaths = new List<string>();
    // Audio
    public Dictionary<string, AudioSource> AudioSamples = new Dictionary<string, AudioSource>();

    /// <summary>
    /// Each atlas is requested by its AssetName, and the CDNAtlasRef itself travels as customData
    /// so OnAtlasLoaded can hand the bundle back to it.
    /// </summary>
    public List<CDNAtlasRef> AtlasRefs = new List<CDNAtlasRef>();

    /// <summary>
    /// Values are read as GameObjects carrying BundleMeshReference, BundleMaterialReference or
    /// BundleTextureReference; entries that are not GameObjects are skipped by Unload and only
    /// removed by Clear.
    /// </summary>
    public Dictionary<string, object> AssetsDatas = new Dictionary<string, object>();
    public AssetsSceneManager()
    {
    }

    public void Load()
    {
        // Cleared before the coroutine starts, so anything polling IsFinished sees false until
        // LoadRoutine sets it.
        IsFinished = false;
        StartCoroutine(LoadRoutine());
    }

    void OnAssetLoaded(BundleInfo bundleInfo, object customData)
    {
        // customData is expected to be the key string; Add throws if that name is already stored.
        string lv_Name = customData as string;
        AssetsDatas.Add(lv_Name, bundleInfo.Asset);

        Debug.Log("AssetsSceneManager - OnAssetLoaded - " + lv_Name);
        bundleInfo.UnloadBundle(false);

        // This flag is set on both success and failure, as in OnAssetLoadFailed.
        _blockLoadingFinished = true;
    }

    void OnAssetLoadFailed(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
    {
        _blockLoadingFinished = true;
    }

    void OnDestroy()
    {
        Debug.Log("AssetsSceneManager - OnDestroy - Unload is called" );
        // Destroying the manager releases everything it still holds.
        Unload();
    }

	// Unload ALL assets......
    public void Unload()
    {
        IsFinished = false;

        foreach(string path in AudioNodePaths)
        {
            AudioManager.Instance.GetAudioNode(path).TraverseUnload();
        }

        foreach (KeyValuePair<string, AudioSource> value in AudioSamples)
        {
            // Only the clip is unloaded; the AudioSource entries themselves are dropped by the
            // Clear below.
            Resources.UnloadAsset(value.Value.clip);
        }

        AudioSamples.Clear();

        foreach (KeyValuePair<string, object> value in AssetsDatas)
        {
            GameObject lv_Go = value.Value as GameObject;

            if(lv_Go != null)
            {
                // Each reference field is nulled right after its asset is unloaded, so the prefab
                // component no longer points at a released object.
                BundleMeshReference lv_MeshReference = lv_Go.GetComponent<BundleMeshReference>();
                if (lv_MeshReference != null)
                {
                    Resources.UnloadAsset(lv_MeshReference.MeshRef);
                    lv_MeshReference.MeshRef = null;
                }
                BundleMaterialReference lv_MaterialReference = lv_Go.GetComponent<BundleMaterialReference>();
                if (lv_MaterialReference != null)
                {
                    Resources.UnloadAsset(lv_MaterialReference.MaterialRef);
                    lv_MaterialReference.MaterialRef = null;
                    Resources.UnloadAsset(lv_MaterialReference.TextureRef);
                    lv_MaterialReference.TextureRef = null;
                }
                BundleTextureReference lv_TextureReference = lv_Go.GetComponent<BundleTextureReference>();
                if (lv_TextureReference != null)
                {
                    Resources.UnloadAsset(lv_TextureReference.TextureRef);
                    lv_TextureReference.TextureRef = null;
                }
            }
        }
        
        AssetsDatas.Clear();
        // Set true only after every list and dictionary has been walked and cleared.
        IsFinished = true;
    }

    void OnAtlasLoaded(BundleInfo bundleInfo, object customData)
    {
        Debug.Log("OnAssetLoaded " + bundleInfo.ID + " Path :" + bundleInfo.BundlePath);
        // If customData is not an ICDNAssetInterface, nothing is forwarded, but the bundle is
        // still released and the flag is still set.
        ICDNAssetInterface lCDNInterface = customData as ICDNAssetInterface;
        if (lCDNInterface != null)
        {
            lCDNInterface.OnAssetLoaded(bundleInfo, customData);
        }

        bundleInfo.UnloadBundle(false);

        _isBundleLoaded = true;
    }

    void OnAtlasLoadFailed(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
    {
        // bundleInfo can be null on failure, so the id and path fall back to placeholder text
        // instead of being dereferenced.
        string lv_BundleId = bundleInfo != null ? bundleInfo.ID : "Unknown bundle ID";
        ICDNAssetInterface lCDNInterface = customData as ICDNAssetInterface;
        Debug.Log("OnAssetLoaded " + lv_BundleId + " Path :" + (bundleInfo != null ? bundleInfo.BundlePath : ""));
        if (lCDNInterface != null)
        {
            lCDNInterface.OnAssetLoadFailed(bundleInfo, errorCode, error, customData);
            if (bundleInfo == null)
            {
                lv_BundleId = lCDNInterface.AssetName;
            }
        }
        if (bundleInfo != null)
        {
            bundleInfo.UnloadBundle(false);
        }
        // Set on failure too, matching OnAtlasLoaded.
        _isBundleLoaded = true;
    }

    bool _isBundleLoaded;
    bool _blockLoadingFinished = false;
    /// <summary>
    /// Starts every sample and atlas load in a single pass and does not wait between them. Each
    /// callback sets _isBundleLoaded whether it succeeded or not.
    /// </summary>
    IEnumerator LoadRoutine()
    {
        for (int i = 0; i < AudioNodePaths.Count; i++)
        {
            string p = AudioNodePaths[i];
            bool lv_Compressed = AudioManager.Instance.IsCompressed(p);
            List<AudioDataSample> lv_WantedSamples = AudioManager.Instance.GetContextSamplesForLoadingBar(p);

            for (int j = 0; j < lv_WantedSamples.Count; j++)
            {
                AudioDataSample lCurrentSample = lv_WantedSamples[j];
                // lCurrentSample is declared inside the loop, so each pair of delegates captures
                // its own sample rather than the last one in the list.
                string lv_SampleName = lCurrentSample.SampleName;

                AudioManager.Instance.LoadSample( lCurrentSample,
                    delegate(BundleInfo b, object o)
                    {
                        // Only a prefab that has an AudioSource is recorded; any other asset just
                        // sets the flag and releases the bundle.
                        GameObject prefab = b.Asset as GameObject;
                        if (prefab != null)
                        {
                            AudioSource prefabAudioSouce = prefab.GetComponent<AudioSource>();
                            if( prefabAudioSouce != null ) 
                            {
                                Debug.Log("Audio Sample :"  + lCurrentSample.SampleName);
                                AudioSamples.Add(lCurrentSample.SampleName, prefabAudioSouce);
                            }
                        }

                        _isBundleLoaded = true;
                        b.UnloadBundle(false);
                    },
                    
                    delegate(BundleInfo b, BundleInfo.ErrorCode errc, string err, object o)
                    {
                        Debug.LogError("Couldn't load prefab : " + lCurrentSample.SampleName);
                        _isBundleLoaded = true;
                    }
                );
            }
        }
        // Each atlas reference is handed its bundle through OnAtlasLoaded, as customData.
        foreach (CDNAtlasRef atlasRef in AtlasRefs)
        {
            // atlasRef is passed as customData, which OnAtlasLoaded casts back to
            // ICDNAssetInterface.
            UnityService<BundleDownloadManager>.Instance.LoadBundle(atlasRef.AssetName, false, OnAtlasLoaded, OnAtlasLoadFailed, atlasRef);
        }
        // Becomes true as soon as all requests are issued; callbacks arriving later still add to
        // AudioSamples.
        IsFinished = true;
        yield break;
    }
}

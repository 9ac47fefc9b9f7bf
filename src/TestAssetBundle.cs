/*
 * Swaps a reference UIAtlas between atlases. Awake points it at the serialized _atlas. Each click
 * flips the retina flag, logs the bundle tag and loads Atlas_MainMenu through
 * BundleDownloadManager, and on success the loaded atlas becomes the replacement.
 */
using UnityEngine;

public class TestAssetBundle : MonoBehaviour
{
    [SerializeField]
    private UIAtlas _atlasRef;
    [SerializeField]
    private UIAtlas _atlas;
    private bool toggle;
	
	private void Awake()
	{
		_atlasRef.replacement = _atlas;
	}

    private void OnClick()
    {
        // The flag is assigned before it is toggled, so the first click sets false, the second
        // true, and so on.
        BundleConfig.Instance.CurrentRetinaDisplay = toggle;
        toggle = !toggle;
        BundleInfo bundleInfo = UnityService<BundleLibrary>.Instance.GetBundleInfo("Atlas_MainMenu",	true);

        Debug.Log(bundleInfo.Tag);

        UnityService<BundleDownloadManager>.Instance.LoadBundle(
            "Atlas_MainMenu",
            false,
            OnSuccess,
            OnError,
            null);
    }

    private void OnSuccess(BundleInfo bundleInfo, object customData)
    {
        Debug.Log(string.Format("bundleInfo.Asset ? {0}", bundleInfo.Asset));
        GameObject itemRoot = Instantiate(bundleInfo.Asset) as GameObject;
        // The bundle's main asset is instantiated, and its UIAtlas becomes the replacement. The
        // instance stays in the scene.
        _atlasRef.replacement = itemRoot.GetComponent<UIAtlas>();
        Debug.Log(string.Format("Atlas not null ? {0} * bundleInfo.Asset ? {1}", _atlasRef.replacement != null, bundleInfo.Asset));
    }

    private void OnError(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
    {
        Debug.Log("NO " + errorCode.ToString() + " " + error);
    }

    /// <summary>
    /// Loads the bundle bytes from Resources rather than through the download manager and waits for
    /// the bundle to be created. It then instantiates the main asset and unloads the bundle
    /// together with its loaded objects.
    /// </summary>
    private System.Collections.IEnumerator startShit()
    {
        TextAsset assetData = Resources.Load("Bundle/Atlas_MainMenu_1") as TextAsset;

        Debug.Log(assetData);

        if (assetData != null)
        {
            yield return null;

            AssetBundleCreateRequest bundle = AssetBundle.CreateFromMemory(assetData.bytes);

            while (!bundle.isDone)
            {
                yield return null;
            }

            bundle.assetBundle.LoadAll();

            Instantiate(bundle.assetBundle.mainAsset);

            Debug.Log(bundle.assetBundle.mainAsset);

            bundle.assetBundle.Unload(true);
        }

        Resources.UnloadAsset(assetData);
    }
}

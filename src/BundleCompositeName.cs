using UnityEngine;

// Use this script to instanciate prefab which have sub-prefab !
// Things can be simpler with delegate DidLoadAll which is usable from Bundle Provider.
public class BundleCompositeName : MonoBehaviour 
{
    public string BundleName;

    /// <summary>
    /// Clones the stored prefab under this object with an identity local transform. When the name
    /// is missing, it logs whether the library knows the bundle locally or through a provider.
    /// </summary>
    void Awake()
    {
        if (AssetsSceneManager.Instance.AssetsDatas.ContainsKey(BundleName))
        {
            GameObject go = GameObject.Instantiate(AssetsSceneManager.Instance.AssetsDatas[BundleName] as Object) as GameObject;
            go.transform.parent = gameObject.transform;
            GameObjectTools.ChangeTransformToIndentity(go.transform);
        }
        else
        {
            BundleInfo bundleInfo = UnityService<BundleLibrary>.Instance.GetBundleInfo(BundleName, false);

            Debug.Log("Error loading BundleCompositeName :" + BundleName + " - " + (bundleInfo != null && ( bundleInfo.HasLocalBundle || bundleInfo.HasBundleProvider)));
        }
    }
}

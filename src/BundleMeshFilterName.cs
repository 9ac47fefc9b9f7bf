/*
 * On Awake, gives this object's MeshFilter the mesh held by the BundleMeshReference on the prefab
 * stored in AssetsSceneManager.AssetsDatas under BundleName. If the name is missing, it only logs
 * whether BundleLibrary has a local bundle or a provider for it.
 */
using UnityEngine;

public class BundleMeshFilterName : MonoBehaviour 
{
	public string BundleName;

	void Awake()
    {
        if (AssetsSceneManager.Instance.AssetsDatas.ContainsKey(BundleName))
        {
            MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
            GameObject prefab = AssetsSceneManager.Instance.AssetsDatas[BundleName] as GameObject;
            BundleMeshReference meshReference = prefab.GetComponent<BundleMeshReference>();
            meshFilter.sharedMesh = meshReference.MeshRef;
            
        }
        else
        {
            BundleInfo bundleInfo = UnityService<BundleLibrary>.Instance.GetBundleInfo(BundleName, false);
            Debug.Log("Error loading BundleMeshFilterName :" + BundleName + " - " + (bundleInfo != null && (bundleInfo.HasLocalBundle || bundleInfo.HasBundleProvider)) + " - AssetsSceneManager.AssetsDatas.Count :" + AssetsSceneManager.Instance.AssetsDatas.Count);
        }
	}
}

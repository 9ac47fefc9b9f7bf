/*
 * On Awake, fills this MeshRenderer's material slots from the BundleMaterialReference on prefabs
 * stored in AssetsSceneManager.AssetsDatas, taken in the order of BundleNames.
 */
using UnityEngine;
using System.Collections.Generic;

// mono script to add on a mesh renderer to handle material loading by bundle names !
public class BundleMeshRendererName : MonoBehaviour 
{
	public List<string> BundleNames = new List<string>();
    
	void Awake()
    {
        MeshRenderer meshRenderer = gameObject.GetComponent<MeshRenderer>();
        // materials returns a copy of the array, so slots are edited here and written back at the
        // end. BundleNames[i] fills slot i, so the list must not be longer than the renderer's
        // slot count.
        Material[] materials = meshRenderer.materials;
        for(int index = 0; index < BundleNames.Count; index++)
        {
            string materialName = BundleNames[index];
            object lv_RefsName;
            if(AssetsSceneManager.Instance.AssetsDatas.TryGetValue(materialName, out lv_RefsName))
            {
                GameObject prefab = lv_RefsName as GameObject;
                BundleMaterialReference materialReference = prefab.GetComponent<BundleMaterialReference>();
                materials[index] = materialReference.MaterialRef;
                if (index == 0)
                {
                    // Slot 0 is also set as sharedMaterial before the full array is assigned
                    // below.
                    meshRenderer.sharedMaterial = materialReference.MaterialRef;
                }
            }
            else
            {
                // A missing name leaves that slot's existing material in place.
                Debug.LogWarning("BundleMeshRendererName - error loading materialName :" + materialName + " - index :" + index);
            }
        }
        meshRenderer.materials = materials;
	}
}

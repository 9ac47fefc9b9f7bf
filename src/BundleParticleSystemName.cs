/*
 * On Awake, gives this ParticleSystem's renderer the material from the BundleMaterialReference on
 * the prefab stored in AssetsSceneManager.AssetsDatas under BundleName. A missing name leaves it
 * unchanged, and nothing is logged.
 */
using UnityEngine;
public class BundleParticleSystemName : MonoBehaviour 
{
	public string BundleName; // particle system names have "SFX_P_" in prefix !

	// Use this for initialization
	void Awake()
	{
		var ps = gameObject.GetComponent<ParticleSystem>();
        object lv_RefsName;
		if (AssetsSceneManager.Instance.AssetsDatas.TryGetValue(BundleName, out lv_RefsName))
		{
            GameObject prefab = lv_RefsName as GameObject;
            BundleMaterialReference materialReference = prefab.GetComponent<BundleMaterialReference>();
			ps.renderer.sharedMaterial = materialReference.MaterialRef;
		}
	}
}

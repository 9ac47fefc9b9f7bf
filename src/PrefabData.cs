/*
 * Fills the shared object pool in Awake, topping up each listed prefab's inactive copies to
 * preloadCount.
 */
using UnityEngine;

public class PrefabData : ManagerSingleton<PrefabData> {

	[SerializeField] GameObject[] mto_PrefabList;

	public bool toggle = false;
	bool oldToggle = false;

	public int preloadCount = 30;

	protected override void Awake()
	{
		base.Awake();

		// init with one pool
		foreach (GameObject prefab in mto_PrefabList)
			GameObjectPool.Instance.PreLoad( prefab, preloadCount );
	}
}

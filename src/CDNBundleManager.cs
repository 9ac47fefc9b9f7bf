using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the CDNAssetInfo components that registered in their Awake. A request sent from Awake or
/// Start fails, so each one's bundle (its AssetName) is asked for on the manager's next Update; the
/// component is called back with the loaded bundle or the failure, unless it unregistered since.
/// </summary>
public class CDNBundleManager : ManagerSingleton<CDNBundleManager>
{
	private List<CDNAssetInfo> _assetInfos = new List<CDNAssetInfo>();
	private List<CDNAssetInfo> _pendingAssetInfos = new List<CDNAssetInfo>();

	public void Register(CDNAssetInfo assetInfo)
	{
		if (!_assetInfos.Contains(assetInfo))
		{
			_assetInfos.Add(assetInfo);
			_pendingAssetInfos.Add(assetInfo);
		}
	}

	public void Unregister(CDNAssetInfo assetInfo)
	{
		_assetInfos.Remove(assetInfo);
		_pendingAssetInfos.Remove(assetInfo);
	}

	private void Update()
	{
		if (_pendingAssetInfos.Count == 0)
		{
			return;
		}

		List<CDNAssetInfo> pending = new List<CDNAssetInfo>(_pendingAssetInfos);
		_pendingAssetInfos.Clear();
		foreach (CDNAssetInfo assetInfo in pending)
		{
			// A component with no asset name yet has nothing to ask for.
			if (assetInfo == null || string.IsNullOrEmpty(assetInfo.AssetName))
			{
				continue;
			}

			UnityService<BundleDownloadManager>.Instance.LoadBundle(assetInfo.AssetName, false, OnAssetLoaded, OnAssetLoadFailed, assetInfo);
		}
	}

	private void OnAssetLoaded(BundleInfo bundleInfo, object customData)
	{
		CDNAssetInfo assetInfo = customData as CDNAssetInfo;
		if (assetInfo != null && _assetInfos.Contains(assetInfo))
		{
			assetInfo.OnAssetLoaded(bundleInfo, customData);
		}
		else
		{
			bundleInfo.UnloadBundle(false);
		}
	}

	private void OnAssetLoadFailed(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
	{
		CDNAssetInfo assetInfo = customData as CDNAssetInfo;
		if (assetInfo != null && _assetInfos.Contains(assetInfo))
		{
			assetInfo.OnAssetLoadFailed(bundleInfo, errorCode, error, customData);
		}
	}
}

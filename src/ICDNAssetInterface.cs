/*
 * Contract for objects that name a bundled asset and receive its load success or failure
 * callbacks.
 */
using System;
using UnityEngine;

public interface ICDNAssetInterface
{
    string AssetName { get; }
    void OnAssetLoaded(BundleInfo bundleInfo, System.Object customData);
    void OnAssetLoadFailed(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, System.Object customData);
}

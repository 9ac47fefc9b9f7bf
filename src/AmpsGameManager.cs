using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's side of the asset download service (AmpsWrapper): update checks and downloads of
/// named assets or of everything new. It survives scene loads and remembers when the last update
/// check was answered, so the menus know when a new check is due.
/// </summary>
public class AmpsGameManager : ManagerSingleton<AmpsGameManager>
{
	private const float kCheckForUpdateInterval = 3600.0f;

	private float _lastCheckTime = -1.0f;

	/// <summary>
	/// True until an update check has been answered, and again an hour after the last answer.
	/// </summary>
	public bool IsCheckForUpdateNeeded
	{
		get { return _lastCheckTime < 0.0f || Time.realtimeSinceStartup - _lastCheckTime > kCheckForUpdateInterval; }
	}

	protected override void Init()
	{
		base.Init();
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Asks the service for new assets; the answer comes through AmpsWrapper.CheckForUpdateResult.
	/// </summary>
	public void CheckForUpdate()
	{
		AmpsWrapper.CheckForUpdateResult -= OnCheckForUpdateResult;
		AmpsWrapper.CheckForUpdateResult += OnCheckForUpdateResult;
		ManagerSingletonPlugins<AmpsWrapper>.Instance.CheckForUpdate();
	}

	/// <summary>
	/// Starts downloading the named assets; false when none of them can be downloaded.
	/// </summary>
	public bool DownloadAsset(List<string> assetNames)
	{
		return ManagerSingletonPlugins<AmpsWrapper>.Instance.DownloadAsset(assetNames);
	}

	/// <summary>
	/// Starts downloading every new asset.
	/// </summary>
	public void DownloadAssets()
	{
		ManagerSingletonPlugins<AmpsWrapper>.Instance.DownloadAssets();
	}

	public void StopAllDownload()
	{
		ManagerSingletonPlugins<AmpsWrapper>.Instance.StopAllDownload();
	}

	private void OnCheckForUpdateResult(bool isNewAssetAvailable)
	{
		AmpsWrapper.CheckForUpdateResult -= OnCheckForUpdateResult;
		_lastCheckTime = Time.realtimeSinceStartup;
	}
}

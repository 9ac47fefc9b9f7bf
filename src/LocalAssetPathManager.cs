using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps the names of downloaded assets to their local files (the download service keeps them in
/// persistentDataPath). A load request is answered on a later frame: with the file once it is
/// there, or with an empty path when no download is running that could bring it.
/// </summary>
public class LocalAssetPathManager : ManagerSingleton<LocalAssetPathManager>
{
	private class LoadRequest
	{
		public string FileName;
		public Action<string, string> OnLoaded;
	}

	private readonly Dictionary<string, LocalAssetPathData> _assets = new Dictionary<string, LocalAssetPathData>();
	private readonly List<LoadRequest> _requests = new List<LoadRequest>();

	protected override void Init()
	{
		base.Init();
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Never null: an asset that is not downloaded has an empty FilePath.
	/// </summary>
	public LocalAssetPathData GetLocalAssetPathInfo(string fileName)
	{
		LocalAssetPathData data;
		if (!_assets.TryGetValue(fileName, out data))
		{
			data = new LocalAssetPathData(fileName);
			_assets.Add(fileName, data);
		}
		data.SetFilePath(ManagerSingletonPlugins<AmpsWrapper>.Instance.GetLocalFilePath(fileName));
		return data;
	}

	/// <summary>
	/// onLoaded(fileName, filePath) is called once, on a later frame, unless the request is
	/// cancelled first.
	/// </summary>
	public void RequestForLoad(string fileName, Action<string, string> onLoaded)
	{
		LoadRequest request = new LoadRequest();
		request.FileName = fileName;
		request.OnLoaded = onLoaded;
		_requests.Add(request);
	}

	public void CancelRequest(string fileName, Action<string, string> onLoaded)
	{
		_requests.RemoveAll(r => r.FileName == fileName && r.OnLoaded == onLoaded);
	}

	private void Update()
	{
		// An asset whose file arrives or is downloaded again raises FileLoaded.
		foreach (LocalAssetPathData data in new List<LocalAssetPathData>(_assets.Values))
		{
			GetLocalAssetPathInfo(data.FileName);
		}

		bool isDownloading = !ManagerSingletonPlugins<AmpsWrapper>.Instance.IsDownloadFinished;
		// A callback may cancel or add requests, so the list is walked on a copy.
		foreach (LoadRequest request in _requests.ToArray())
		{
			if (!_requests.Contains(request))
			{
				continue;
			}
			LocalAssetPathData data = GetLocalAssetPathInfo(request.FileName);
			if (!string.IsNullOrEmpty(data.FilePath) || !isDownloading)
			{
				_requests.Remove(request);
				request.OnLoaded(request.FileName, data.FilePath);
			}
		}
	}
}

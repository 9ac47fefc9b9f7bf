// Stand-in for the AMPS asset-download plug-in (a CDN client). It serves the files of a folder on
// this machine: the setting AMPS_SOURCE_DIR (an environment variable), else the folder "Amps" beside
// Game.slnx (found by walking up from the current directory). An asset is a served file, named by
// its file name without extension. Downloading copies files into Application.persistentDataPath
// over several frames, with CurrentDownloadRatio going from 0 to 100. A file that is not served,
// or a download while offline, raises AmpsEventListener.downloadFileFailed.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Checks for and downloads new asset files.
/// </summary>
public class AmpsWrapper : MonoBehaviour
{
	private const string kSourceSetting = "AMPS_SOURCE_DIR";
	private const int kFramesPerDownload = 20;

	/// <summary>Raised (on the frame after CheckForUpdate) with whether new files are served.</summary>
	public static event Action<bool> CheckForUpdateResult;

	private readonly Queue<string> _queue = new Queue<string>();
	private bool _checkPending;
	private bool _isDownloadFinished = true;
	private long _totalBytes;
	private long _doneBytes;
	private FileStream _reader;
	private FileStream _writer;
	private string _targetPath;

	/// <summary>Progress of the current download, 0..100.</summary>
	public float CurrentDownloadRatio { get; set; }

	/// <summary>False while a download runs.</summary>
	public bool IsDownloadFinished
	{
		get { return _isDownloadFinished; }
	}

	private static bool IsOffline
	{
		get { return Application.internetReachability == NetworkReachability.NotReachable; }
	}

	private static string SourceFolder
	{
		get
		{
			string folder = Environment.GetEnvironmentVariable(kSourceSetting);
			if (!string.IsNullOrEmpty(folder))
				return folder;
			for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "Game.slnx")))
					return Path.Combine(dir.FullName, "Amps");
			}
			return null;
		}
	}

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		CloseCurrent(false);
	}

	/// <summary>
	/// Asks whether the source serves files not yet downloaded; answered by CheckForUpdateResult.
	/// </summary>
	public void CheckForUpdate()
	{
		_checkPending = true;
	}

	/// <summary>
	/// Downloads the named assets that are not yet local; a name that is not served fails in its
	/// turn. False (and nothing starts) when offline or when none of the names is served.
	/// </summary>
	public bool DownloadAsset(List<string> assetNames)
	{
		if (IsOffline || assetNames == null || !assetNames.Exists(name => FindServedFile(name) != null))
			return false;
		foreach (string name in assetNames)
		{
			FileInfo file = FindServedFile(name);
			if (file == null || !IsLocal(file))
				Enqueue(name, file);
		}
		if (_isDownloadFinished)
			CurrentDownloadRatio = 100f;
		return true;
	}

	/// <summary>
	/// Downloads every served file not yet local.
	/// </summary>
	public void DownloadAssets()
	{
		foreach (FileInfo file in ServedFiles())
		{
			if (!IsLocal(file))
				Enqueue(Path.GetFileNameWithoutExtension(file.Name), file);
		}
		if (_isDownloadFinished)
			CurrentDownloadRatio = 100f;
	}

	/// <summary>
	/// Full path of the downloaded asset, or null when it is not (yet) downloaded.
	/// </summary>
	public string GetLocalFilePath(string assetName)
	{
		string folder = Application.persistentDataPath;
		if (string.IsNullOrEmpty(assetName) || !Directory.Exists(folder))
			return null;
		foreach (string path in Directory.GetFiles(folder, assetName + "*"))
		{
			if (Path.GetFileNameWithoutExtension(path) == assetName && !path.EndsWith(".part"))
				return path;
		}
		return null;
	}

	/// <summary>
	/// Cancels the running and queued downloads; the finished files stay.
	/// </summary>
	public void StopAllDownload()
	{
		CloseCurrent(false);
		_queue.Clear();
		_totalBytes = 0;
		_doneBytes = 0;
		_isDownloadFinished = true;
	}

	/// <summary>
	/// Ends the download: everything left is dropped and the progress shows 100.
	/// </summary>
	public void GlobalDownloadFinish()
	{
		StopAllDownload();
		CurrentDownloadRatio = 100f;
	}

	private void Update()
	{
		if (_checkPending)
		{
			_checkPending = false;
			bool isNew = false;
			if (!IsOffline)
			{
				foreach (FileInfo file in ServedFiles())
					isNew |= !IsLocal(file);
			}
			if (CheckForUpdateResult != null)
				CheckForUpdateResult(isNew);
		}
		if (_isDownloadFinished)
			return;
		if (_reader == null && !OpenNext())
			return;
		byte[] buffer = new byte[Math.Max(1L, Math.Min(_reader.Length, (_totalBytes + kFramesPerDownload - 1) / kFramesPerDownload))];
		int read = _reader.Read(buffer, 0, buffer.Length);
		_writer.Write(buffer, 0, read);
		_doneBytes += read;
		CurrentDownloadRatio = _totalBytes > 0 ? Math.Min(100f, 100f * _doneBytes / _totalBytes) : 100f;
		if (_reader.Position >= _reader.Length)
			CloseCurrent(true);
	}

	private void Enqueue(string assetName, FileInfo file)
	{
		if (_isDownloadFinished)
		{
			_totalBytes = 0;
			_doneBytes = 0;
			CurrentDownloadRatio = 0f;
			_isDownloadFinished = false;
		}
		_queue.Enqueue(assetName);
		if (file != null)
			_totalBytes += file.Length;
	}

	private bool OpenNext()
	{
		if (_queue.Count == 0)
		{
			GlobalDownloadFinish();
			return false;
		}
		string name = _queue.Dequeue();
		FileInfo file = FindServedFile(name);
		try
		{
			if (file != null && !IsOffline)
			{
				_targetPath = Path.Combine(Application.persistentDataPath, file.Name);
				_reader = file.OpenRead();
				_writer = File.Create(_targetPath + ".part");
				return true;
			}
		}
		catch (IOException)
		{
			if (_reader != null)
				_reader.Dispose();
			_reader = null;
		}
		Debug.LogWarning("AmpsWrapper stand-in: download of " + name + " failed");
		AmpsEventListener.RaiseDownloadFileFailed();
		return false;
	}

	private void CloseCurrent(bool keep)
	{
		if (_reader == null)
			return;
		_reader.Dispose();
		_writer.Dispose();
		_reader = null;
		_writer = null;
		if (keep)
			File.Move(_targetPath + ".part", _targetPath, true);
		else
			File.Delete(_targetPath + ".part");
		_targetPath = null;
	}

	private static FileInfo[] ServedFiles()
	{
		string folder = SourceFolder;
		return Directory.Exists(folder) ? new DirectoryInfo(folder).GetFiles() : new FileInfo[0];
	}

	private static FileInfo FindServedFile(string assetName)
	{
		foreach (FileInfo file in ServedFiles())
		{
			if (Path.GetFileNameWithoutExtension(file.Name) == assetName)
				return file;
		}
		return null;
	}

	private static bool IsLocal(FileInfo served)
	{
		FileInfo local = new FileInfo(Path.Combine(Application.persistentDataPath, served.Name));
		return local.Exists && local.Length == served.Length;
	}
}

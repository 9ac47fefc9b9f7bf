using System;
using System.IO;

/// <summary>
/// A downloadable asset and, once it is downloaded, its local file.
/// </summary>
public class LocalAssetPathData
{
	/// <summary>
	/// Raised with (FileName, FilePath) when the asset's local file arrives or is downloaded again.
	/// </summary>
	public event Action<string, string> FileLoaded;

	private DateTime _fileTime;

	public string FileName { get; private set; }

	/// <summary>
	/// Full path of the local file; empty while the asset is not downloaded.
	/// </summary>
	public string FilePath { get; private set; }

	public LocalAssetPathData(string fileName)
	{
		FileName = fileName;
		FilePath = string.Empty;
	}

	/// <summary>
	/// Records the local file; FileLoaded is raised when it is new or newer than the one recorded.
	/// </summary>
	public void SetFilePath(string filePath)
	{
		filePath = filePath ?? string.Empty;
		DateTime fileTime = filePath.Length > 0 ? File.GetLastWriteTimeUtc(filePath) : DateTime.MinValue;
		bool isNewFile = filePath.Length > 0 && (filePath != FilePath || fileTime != _fileTime);
		FilePath = filePath;
		_fileTime = fileTime;
		if (isNewFile && FileLoaded != null)
		{
			FileLoaded(FileName, FilePath);
		}
	}
}

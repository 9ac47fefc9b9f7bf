// Stand-in for the native plug-in that tells where the app's downloaded files live: here
// Application.persistentDataPath, where AmpsWrapper puts them.
using System.IO;
using UnityEngine;

/// <summary>
/// The folder of the downloaded files.
/// </summary>
public static class BundleInfoPlugin
{
	/// <summary>
	/// The downloaded files' folder, or null when there is none.
	/// </summary>
	public static DirectoryInfo GetBundleDirectory()
	{
		string path = Application.persistentDataPath;
		return string.IsNullOrEmpty(path) ? null : new DirectoryInfo(path);
	}
}

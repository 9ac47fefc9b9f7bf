using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the bundles that an object names in its BundleDependencyNames, with their own
/// dependencies, as one group.
/// </summary>
public class BundleDependenciesManager
{
	/// <summary>
	/// Ends when the whole group is loaded or has failed; a failure is logged under context.
	/// </summary>
	public static IEnumerator LoadDependencyList(BundleDependencyNames names, string context)
	{
		if (names == null || names.BundlesDependencies.Count == 0)
		{
			yield break;
		}

		bool done = false;
		BundleDownloadManager.DownloadBundleHelper helper = UnityService<BundleDownloadManager>.Instance.LoadBundlesAndDependencies(
			names.BundlesDependencies,
			false,
			delegate(BundleInfo bundleInfo, object customData)
			{
				done = true;
			},
			delegate(BundleInfo bundleInfo, BundleInfo.ErrorCode errorCode, string error, object customData)
			{
				Debug.LogError(context + " - dependencies not loaded (" + errorCode + "): " + error);
				done = true;
			},
			context);

		while (!done && helper != null && !helper.Finished)
		{
			yield return null;
		}
	}
}

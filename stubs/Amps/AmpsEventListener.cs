// Stand-in for the AMPS asset-download plug-in's event relay: reports a file that failed to download.
using System;

/// <summary>
/// Download failure events.
/// </summary>
public static class AmpsEventListener
{
	public static event Action downloadFileFailed;

	internal static void RaiseDownloadFileFailed()
	{
		if (downloadFileFailed != null)
			downloadFileFailed();
	}
}

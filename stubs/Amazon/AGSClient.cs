// Stand-in for the Amazon GameCircle client. Nobody signs in on this machine: the service never
// becomes ready and nothing leaves the machine.
using System;

/// <summary>
/// GameCircle's service start-up.
/// </summary>
public static class AGSClient
{
	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	private static bool s_initAnswered;

	/// <summary>
	/// Starts the service. The first call reports it not ready (no player signed in); later calls,
	/// made while that answer is known, change nothing.
	/// </summary>
	public static void Init(bool devOverride, bool enableAIV, bool enableBetaLogging)
	{
		if (s_initAnswered)
			return;
		s_initAnswered = true;
		if (ServiceNotReadyEvent != null)
			ServiceNotReadyEvent("not signed in");
	}

	/// <summary>
	/// Releases the service.
	/// </summary>
	public static void release()
	{
		s_initAnswered = false;
	}
}

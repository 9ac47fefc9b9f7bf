// Stand-in for the studio's native listener of the device's power (shutdown) menu. Its opening is
// the native callback OnShutdownMenu, which the Host delivers with `send ShutdownHandler OnShutdownMenu`.
using System;
using UnityEngine;

/// <summary>
/// Calls mo_OnShutdownMenuMethod when the device's power menu opens.
/// </summary>
public class ShutdownMenuHandler : MonoBehaviour
{
	public Action mo_OnShutdownMenuMethod;

	/// <summary>
	/// Native callback: the power menu opened.
	/// </summary>
	public void OnShutdownMenu()
	{
		if (mo_OnShutdownMenuMethod != null)
			mo_OnShutdownMenuMethod();
	}
}

// Stand-in for the studio's native low-battery listener. The device's warning is the native
// callback OnLowBattery, which the Host delivers with `send LowBatteryHandler OnLowBattery`.
using System;
using UnityEngine;

/// <summary>
/// Calls mo_OnLowBatteryMethod when the device warns of a low battery.
/// </summary>
public class LowBatteryHandler : MonoBehaviour
{
	/// <summary>Set when the warning came outside gameplay, for the game to pause once it starts.</summary>
	public static bool TriggeredOutsideGameplay;

	public Action mo_OnLowBatteryMethod;

	/// <summary>
	/// Native callback: the battery is low.
	/// </summary>
	public void OnLowBattery()
	{
		if (mo_OnLowBatteryMethod != null)
			mo_OnLowBatteryMethod();
	}
}

// Stand-in for the studio's native check of the device's guided-access (kiosk) mode. It is off here.

/// <summary>
/// Tells whether guided access locks the device (purchases are then refused).
/// </summary>
public static class SellariaGuidedAccessDetector
{
	public static bool IsGuidedAccessEnabled()
	{
		return false;
	}
}

using UnityEngine;

/// <summary>
/// Facts about the device the game runs on. Ready on first use, so TouchInfo's static thresholds
/// can read it when they are initialised.
/// </summary>
public class DeviceManager
{
	/// <summary>
	/// Used when the screen does not report its density (Screen.dpi is 0).
	/// </summary>
	public const float kf_DefaultDpi = 160f;

	private static DeviceManager _instance;

	private float mf_Dpi;

	public static DeviceManager Instance
	{
		get
		{
			if ( _instance == null )
			{
				_instance = new DeviceManager();
			}
			return _instance;
		}
	}

	private DeviceManager()
	{
		mf_Dpi = Screen.dpi > 0f ? Screen.dpi : kf_DefaultDpi;
	}

	/// <summary>
	/// Screen density in dots per inch.
	/// </summary>
	public float Dpi
	{
		get { return mf_Dpi; }
	}
}

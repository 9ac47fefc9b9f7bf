using System;
using UnityEngine;

public class QualityManager : MonoBehaviour {
	
	[Serializable]
	public class QualitySetting{
		public string Setting;
		public BundleTags.iDeviceGeneration DisableOnLowerThan;
	}
	
	public bool TestAllSettingsDisabled;
	public QualitySetting[] Settings;
	
	public string[] HighQualityAndroidDevices;

	protected static QualityManager _instance = null;
	public static string SingletonName { get { return "QualityManagerSingleton"; } }
	public static bool IsValid( ) {
		return ( _instance != null );
	}


	// return a valid instance. If an instance of the manager isn't already
	// in the scene, this function will add one.	
	public static QualityManager Instance
	{
		get
		{	
			Instantiate( );
			return _instance;
		}
	}
	
	// this code will be called when the class is NOT attached to a 
	// GameObject in the scene. 
	public static void Instantiate( )
	{
		if( _instance == null ) {
			// Instantiating the prefab runs its Awake, which sets _instance, so Instance stays
			// null unless that prefab carries this component.
			Instantiate(Resources.Load(@"Services/QualitySettings"));
		}		
	}
		
	// returns whether the given setting is disabled
	// on this device.	
	public bool IsDisabledOnDevice( string setting ){
		if(TestAllSettingsDisabled) {
			return true;
		}
		for(int i = 0; i < Settings.Length; ++i) {
			if(Settings[i].Setting == setting) {
				return false;
			}
		}
		return false;
	}

    public bool UseHighResShadow = true;

    public int MinimumQualityForTransparent = 1;
	protected void Awake()
    {
        _instance = this;
        int lCurrentQuality = GetQualityForCurrentDevice();
        Debug.Log("Zalvono : currentQuality Level => " + lCurrentQuality);
        // Caps rendering at 60 frames per second on every device.
        Application.targetFrameRate = 60;
        UseHighResShadow = true;
    }

	public bool StringListContains(ref string[] p_DeviceList)
	{
		// The whole model name must match one entry, ignoring case; entries are not trimmed here.
		string currentDevice = SystemInfo.deviceModel.ToLower();
		
		for(int i = 0; i < p_DeviceList.Length; ++i)
		{
			if(currentDevice == p_DeviceList[i].ToLower())
			{
				return true;
			}
		}
		
		return false;
	}

    public bool DeactivateInsteadOfTransparent = false;

    public int GetQualityForCurrentDevice()
    {
        string modelLowercase = UnityEngine.SystemInfo.deviceModel.ToLower();
        for (int j = 0; j < HighQualityAndroidDevices.Length; j++)
        {
            // Entries are trimmed and lowercased, so stray spaces or capitals in the list still
            // match.
            if (HighQualityAndroidDevices[j].ToLower().Trim() == modelLowercase)
            {
                // Listed models get the highest quality index, e.g. 5 when six levels are defined;
                // all others get 0.
                return UnityEngine.QualitySettings.names.Length - 1;
            }
        }
        return 0;
    }

}

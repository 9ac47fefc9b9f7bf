/// <summary>
/// Build settings (service IDs, debug menus), read from Resources/Data/BuildConfig_Data.json.
/// </summary>
public class BuildConfig_Data
{
	public static BuildConfig_Data Instance
	{
		get { return AssetBundleJSONDataLoader<BuildConfig_Data>.Instance; }
	}

	public bool UseReleaseGameCenterIDs;
	/// <summary>Percent chance of a scare card; 0 keeps the game settings' chance.</summary>
	public float OverrideScareCardAppearingChance;
	public bool LevelSelectDebugMenu;
	public bool StoreDebugMenu;
	public string BurstlyPublisherId;
	public string BurstlyPreGameInterstitialId;
	public string BurstlyMidGameInterstitialId;
	public string BurstlyPostGameInterstitialId;
	public string BurstlyMainMenuBannerId;
	public string BurstlyPauseMenuBannerId;
	public string BurstlyEndLevelMenuBannerId;
}

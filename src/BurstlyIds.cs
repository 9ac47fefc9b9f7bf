/*
 * Holds the Burstly publisher id and one ad zone id per ZoneIdTypes value. These are read from
 * BuildConfig_Data when the lazily created singleton is first used. It also classifies each zone
 * as an interstitial or a banner.
 */
using UnityEngine;

public class BurstlyIds
{
	private string[] _zoneIds;
	private string _publisherId;

	private static BurstlyIds _instance;

	//---------------------------------------------
	/// <summary>
	/// Enumerator for the list of zone ids . .must be in the same order as they appear
	/// in the _zoneIds array in the constructor below.
	/// </summary>
	public enum ZoneIdTypes
	{
		/// <summary>
		/// The values index _zoneIds, so the enum must stay zero-based and contiguous. A new value
		/// also needs an assignment in the constructor, or its slot stays null.
		/// </summary>
		PreGame = 0,
		MidGame,
		PostGame,
		MainMenuBanner,
		PauseMenuBanner,
		EndLevelMenuBanner,
	}

	public string PublisherId
	{
		get { return _publisherId; }
	}

	public BurstlyIds()
	{
		// The array length follows the enum: six names give six slots, indexed 0 to 5.
		_zoneIds = new string[System.Enum.GetNames(typeof(ZoneIdTypes)).Length];

		// Initialize the app and zone Ids
		_publisherId = BuildConfig_Data.Instance.BurstlyPublisherId;

		_zoneIds[(int)ZoneIdTypes.PreGame] = BuildConfig_Data.Instance.BurstlyPreGameInterstitialId;
		_zoneIds[(int)ZoneIdTypes.MidGame] = BuildConfig_Data.Instance.BurstlyMidGameInterstitialId;
		_zoneIds[(int)ZoneIdTypes.PostGame] = BuildConfig_Data.Instance.BurstlyPostGameInterstitialId;
		_zoneIds[(int)ZoneIdTypes.MainMenuBanner] = BuildConfig_Data.Instance.BurstlyMainMenuBannerId;
		_zoneIds[(int)ZoneIdTypes.PauseMenuBanner] = BuildConfig_Data.Instance.BurstlyPauseMenuBannerId;
		_zoneIds[(int)ZoneIdTypes.EndLevelMenuBanner] = BuildConfig_Data.Instance.BurstlyEndLevelMenuBannerId;
	}

	/// <summary>
	/// Singleton instance
	/// </summary>
	public static BurstlyIds Instance
	{
		get
		{
			// The instance is built on first access, so BuildConfig_Data.Instance must already
			// hold its ids by then.
			if (_instance == null)
				_instance = new BurstlyIds();
			return _instance;
		}
	}

	//---------------------------------------------
	public string GetZoneIdString(ZoneIdTypes zoneIdType)
	{
		return _zoneIds[(int)zoneIdType];
	}

	//---------------------------------------------
	public BurstlyPlugin.AdType GetAdType(ZoneIdTypes p_ZoneId)
	{
		switch (p_ZoneId)
		{
			case ZoneIdTypes.PreGame:
			case ZoneIdTypes.MidGame:
			case ZoneIdTypes.PostGame:
				return BurstlyPlugin.AdType.Interstitial;

			case ZoneIdTypes.MainMenuBanner:
			case ZoneIdTypes.PauseMenuBanner:
			case ZoneIdTypes.EndLevelMenuBanner:
			// Any zone not listed above, including a later enum value, is treated as a banner.
			default:
				return BurstlyPlugin.AdType.Banner;
		}
	}
}

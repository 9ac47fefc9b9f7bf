/*
 * Lazily creates a single shared instance on first access, which holds integer counters of
 * interstitial shows for the pre-, mid- and post-game slots, plus show attempts for mid and post;
 * it only stores them.
 */
using GT.Managers;
using UnityEngine;
using com.adsdk.sdk;
using com.adsdk.sdk.mma;
using com.adsdk.sdk.burstly;

	public class AdsManager 
	{
		private static AdsManager _sInstance = null;
		public static AdsManager Instance 	
		{
			get{
				if (_sInstance == null)
				{
					_sInstance = new AdsManager();
				} 			
				return _sInstance;
			}
		}

		public int BurstlyPreGameInterstitialShowCount { get; set;}
		public int BurstlyPostGameInterstitialShowCount { get; set;}
		public int BurstlyPostGameInterstitialShowAttemptCount { get; set;}
		public int BurstlyMidGameInterstitialShowCount { get; set;}
		public int BurstlyMidGameInterstitialShowAttemptCount { get; set;}
}

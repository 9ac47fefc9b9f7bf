// Stand-in for the Burstly ad plug-in. No ad is served here: on the frame after ShowAd, an
// interstitial is reported shown and then dismissed, and a banner reports that it failed to load,
// so the game's flow goes on.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows and hides the ads of a publisher's zones and reports what became of them.
/// </summary>
public class BurstlyPlugin : MonoBehaviour
{
	public enum AdType
	{
		Interstitial,
		Banner
	}

	public event Action<string> OnInterstitialAdDismissedEvent;
	public event Action<string> OnInterstitialAdLoadFailedEvent;
	public event Action<string> OnFailedToDisplayInterstitialAdEvent;
	public event Action<string> OnInterstitialAdPresentedEvent;
	public event Action<string> OnInterstitialAdDClickEvent;
	public event Action<string> OnBannerAdDismissedEvent;
	public event Action<string> OnBannerAdLoadFailedEvent;
	public event Action<string> OnFailedToDisplayBannerAdEvent;

	private static BurstlyPlugin s_instance;
	private readonly List<KeyValuePair<string, AdType>> _asked = new List<KeyValuePair<string, AdType>>();

	public static BurstlyPlugin Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("BurstlyPlugin");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<BurstlyPlugin>();
			}
			return s_instance;
		}
	}

	public static bool IsValid()
	{
		return s_instance != null;
	}

	/// <summary>
	/// Asks for the zone's ad; it is answered on the next frame.
	/// </summary>
	public void ShowAd(string publisherId, string zoneId, AdType type)
	{
		_asked.Add(new KeyValuePair<string, AdType>(zoneId, type));
	}

	/// <summary>
	/// Hides the ad of that type (none is ever on screen).
	/// </summary>
	public void HideAd(AdType type)
	{
	}

	private void Update()
	{
		if (_asked.Count == 0)
			return;
		KeyValuePair<string, AdType>[] asked = _asked.ToArray();
		_asked.Clear();
		foreach (KeyValuePair<string, AdType> ad in asked)
		{
			if (ad.Value == AdType.Interstitial)
			{
				Raise(OnInterstitialAdPresentedEvent, ad.Key);
				Raise(OnInterstitialAdDismissedEvent, ad.Key);
			}
			else
			{
				Raise(OnBannerAdLoadFailedEvent, ad.Key);
			}
		}
	}

	private static void Raise(Action<string> handlers, string zoneId)
	{
		if (handlers != null)
			handlers(zoneId);
	}
}

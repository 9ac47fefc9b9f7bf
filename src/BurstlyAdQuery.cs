/*
 * Shows a Burstly ad for one zone as soon as it is constructed and tracks it as an AdQuery that is
 * not done until the ad ends. The constructor subscribes to interstitial and banner events. Load
 * or display failures call Finish, and dismissal goes through Hide, which hides the ad when the
 * plugin is valid and then finishes. Finish marks the query done and removes the handlers it
 * added, so events for a finished query no longer reach it.
 */
using UnityEngine;

public class BurstlyAdQuery : AdQuery
{
    protected const float CLICK_TIMEOUT_TIME = 3f;
    protected const float QUERY_TIMEOUT_TIME = 10f;

    BurstlyIds.ZoneIdTypes _zone;
    public BurstlyAdQuery(BurstlyIds.ZoneIdTypes zone)
    {
        _zone = zone;

        // The base class starts with _isDone true, so this reset is what makes IsDone report false
        // while the ad is pending.
        _isDone = false;

        BurstlyPlugin.Instance.ShowAd(
                BurstlyIds.Instance.PublisherId,
                BurstlyIds.Instance.GetZoneIdString(_zone),
                BurstlyIds.Instance.GetAdType(_zone));

        BurstlyPlugin.Instance.OnInterstitialAdDismissedEvent += OnAdDismissed;
        BurstlyPlugin.Instance.OnInterstitialAdLoadFailedEvent += OnAdLoadFailed;
        BurstlyPlugin.Instance.OnFailedToDisplayInterstitialAdEvent += OnFailedToDisplayAd;
        BurstlyPlugin.Instance.OnInterstitialAdPresentedEvent += OnAdPresented;
        BurstlyPlugin.Instance.OnInterstitialAdDClickEvent += OnAdClicked;

        BurstlyPlugin.Instance.OnBannerAdDismissedEvent += OnAdDismissed;
        BurstlyPlugin.Instance.OnBannerAdLoadFailedEvent += OnAdLoadFailed;
        BurstlyPlugin.Instance.OnFailedToDisplayBannerAdEvent += OnFailedToDisplayAd;
    }

    void OnAdPresented(string aZoneId)
    {
        Debug.Log("OnAdPresented");
    }

    void OnAdClicked(string aZoneId)
    {
        Debug.Log("OnAdClicked");
    }

    void OnFailedToDisplayAd(string aZoneId)
    {
        Debug.Log("OnFailedToDisplayAd");
        Finish();
    }

    void OnAdLoadFailed(string aZoneId)
    {
        Debug.Log("OnAdLoadFailed");
        Finish();
    }

    void OnAdDismissed(string aZoneId)
    {
        // Dismissal is routed through Hide, so the ad is hidden and the handlers are removed in
        // one path.
        Hide();
    }

    public override void Hide()
    {
        base.Hide();
        if (BurstlyPlugin.IsValid())
        {
            BurstlyPlugin.Instance.HideAd(BurstlyIds.Instance.GetAdType(_zone));
        }
        // Hide already set _isDone through base.Hide; Finish is still needed to detach the event
        // handlers.
        Finish();
    }

    public void CheckTime()
    {
        
    }

    protected override void Finish()
    {
        base.Finish();
        
        BurstlyPlugin.Instance.OnInterstitialAdDismissedEvent -= OnAdDismissed;
        BurstlyPlugin.Instance.OnInterstitialAdLoadFailedEvent -= OnAdLoadFailed;
        BurstlyPlugin.Instance.OnFailedToDisplayInterstitialAdEvent -= OnFailedToDisplayAd;
        
        BurstlyPlugin.Instance.OnBannerAdDismissedEvent -= OnAdDismissed;
        BurstlyPlugin.Instance.OnBannerAdLoadFailedEvent -= OnAdLoadFailed;
        BurstlyPlugin.Instance.OnFailedToDisplayBannerAdEvent -= OnFailedToDisplayAd;
        
        BurstlyPlugin.Instance.OnInterstitialAdPresentedEvent -= OnAdPresented;
        BurstlyPlugin.Instance.OnInterstitialAdDClickEvent -= OnAdClicked;
    }
}

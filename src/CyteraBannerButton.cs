/*
 * Opens the banner's web page when clicked, but only when the network check passes and the parent
 * banner texture has loaded; the page view is logged first.
 */
using UnityEngine;

public class CyteraBannerButton : MonoBehaviour
{
    private void OnClick()
    {
        if (GUIHelper.CheckInternetAvailability(false) && transform.parent.GetComponent<UITexture>().mainTexture != null)
        {
            AnalyticsEvent.SendPageViewLogEvent("Cytera Banner", AssetBundleJSONDataLoader<AdManager_Data>.Instance.CyteraBannerURL);
            AnalyticsEvent.showWebPage("Cytera Banner", AssetBundleJSONDataLoader<AdManager_Data>.Instance.CyteraBannerURL);
        }
    }
}

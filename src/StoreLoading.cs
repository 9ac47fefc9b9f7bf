/*
 * Shows or hides this object together with the native activity indicator, keeping the two in step.
 */
using UnityEngine;

public class StoreLoading : MonoBehaviour
{
    public void SetVisible(bool visible)
    {
        this.gameObject.SetActive(visible);

        if (visible)
            IndicatorPluginBinding.IndicatorShow();
        else
            IndicatorPluginBinding.IndicatorHide();
    }
}

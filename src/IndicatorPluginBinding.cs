/*
 * Static show and hide entry points for a loading indicator. All three bodies are empty, so
 * calling them has no visible effect.
 */
using UnityEngine;

public class IndicatorPluginBinding : MonoBehaviour
{
    public static void IndicatorShow()
    {
    }

    public static void IndicatorShow(float widthRatio, float heightRatio)
    {
    }

    public static void IndicatorHide()
    {
    }
}

/*
 * Sizes and places its UIWidget's transform every frame to fill the screen above a banner strip,
 * in UIRoot.manualHeight units. The banner height in pixels comes from GetBannerHeight. It is zero
 * unless isCyteraBannerEnabled is set, and otherwise it is looked up from the screen width or
 * ForceResolution.
 */
using UnityEngine;

public class LayoutZone : MonoBehaviour {
    public UIRoot UIRoot;
    public int ForceResolution;
    public bool isCyteraBannerEnabled = false;

    private UIWidget _widget;
    private Transform _cachedTransform;

    public void Awake()
    {
        _widget = GetComponent<UIWidget>();
        _cachedTransform = _widget.transform;
    }

    public void Update()
    {
        UpdateSize();
    }

    private void UpdateSize()
    {
        float bannerHeight = GetBannerHeight();
        float bottomSpace = Screen.height - bannerHeight;
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        // Example: a 960x640 screen with the banner on gives bannerHeight 100 and bottomSpace 540;
        // with manualHeight 640 this gives SizeY 540, SizeX 960 and a y offset of 50, lifting the
        // zone by half the banner.
        float SizeY = bottomSpace / Screen.height * UIRoot.manualHeight;
        float SizeX = UIRoot.manualHeight * aspectRatio;

        _cachedTransform.localScale = new Vector3(SizeX, SizeY, 1f);
        _cachedTransform.localPosition = new Vector3(0f, bannerHeight / 2f / Screen.height * UIRoot.manualHeight, 1f);
    }

    public float GetBannerHeight()
    {
        if (!isCyteraBannerEnabled)
            return 0;
        // A nonzero ForceResolution replaces the screen width as the lookup key; widths not listed
        // get 90.
        var resolution = ForceResolution != 0 ? ForceResolution : Screen.width;

        var height = 0f;

        switch (resolution)
        {
            case 480:
                height = 50f;
                break;
            case 960:
                height = 100f;
                break;
            case 1024:
                height = (Screen.height == 600) ? 95f : 90f;
                break;
            case 1136:
                height = 100f;
                break;
            case 2048:
                height = 180f;
                break;
            case 800:
                height = 75;
                break;
            case 854:
                height = 75;
                break;
            case 1280:
                height = (Screen.height == 752) ? 90f : 150f;
                break;
            case 1196:
                height = 150;
                break;
            case 2560:
                height = 150;
                break;
            default:
                height = 90;
                break;
        }

        return height;
    }
}

/*
 * Banner texture loaded from a CDN under a fixed asset name. It stays hidden from Awake and after
 * a failed load, and becomes visible only when Show is called.
 */
using UnityEngine;

public class CyteraBanner : CDNUITexture
{
    public int ForceScreenWidth;

    public override string AssetName
    {
        get
        {
            return "Image_CyteraBanner";
        }
    }

    public override void LoadCurrentAsset(Object obj)
    {
        base.LoadCurrentAsset(obj);
        Texture2D texture = obj as Texture2D;
        if (texture != null)
        {
            // After a successful load, the texture is stretched to the full screen width while
            // keeping its own height.
            _texture.transform.localScale = new Vector3(Screen.width, _texture.mainTexture.height, _texture.transform.localScale.z);
        }
    }

    protected override void LoadFailed()
    {
        Hide();
    }

    protected override void Awake()
    {
        base.Awake();
        Hide();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

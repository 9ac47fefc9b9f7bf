/*
 * Shows a splash image on the UITexture of its own object, set up once on the first Update. A
 * default texture from Resources is displayed at once. If ImageSourceTool returns a splash asset,
 * that asset's FileLoaded is hooked to ImageSourceTool.LoadTextureFromAsset, with this loader's
 * displayTexture as the static callback, so a loaded file can replace the default. A texture is
 * applied only while a camera is assigned.
 */
using UnityEngine;

public class ImageLoader : MonoBehaviour {
    public string FallbackPath = string.Empty;
    public int ForceWidth;
    public Camera camera;
    UITexture _uiTexture;
    /// <summary>
    /// Cleared on the first Update so setup runs once; if the UITexture is missing then, setup is
    /// not tried again.
    /// </summary>
    private bool _mustUpdate = true;
    LocalAssetPathData textureAsset = null;
    Texture texture;

    public void Update()
    {
        if (!_mustUpdate)
            return;
        _mustUpdate = false;
        _uiTexture = this.GetComponent<UITexture>();
               
		if(_uiTexture == null)
        {
            Debug.Log("UITexture is null ---- Image loader --- ");
            return;
        }
        textureAsset = ImageSourceTool.GetSplashImageAsset();

		if(textureAsset != null) {
			ImageSourceTool.displayTexture  = new ImageSourceTool.DisplayTextureDelegate(displayTexture);
			ImageSourceTool.textureAsset = textureAsset;
			textureAsset.FileLoaded += ImageSourceTool.LoadTextureFromAsset;
		}
        DisplayDefaultTexture();
    }

    void DisplayDefaultTexture()
    {
        texture = Resources.Load(ImageSourceTool.GetSplashImageSource(false), typeof(Texture)) as Texture;
        displayTexture(texture);
    }

    public void displayTexture(Texture texture)
    {
        // A null camera blocks the texture even when a valid one is given.
        if (texture != null && camera != null)
        {
            _uiTexture = this.GetComponent<UITexture>();            
            _uiTexture.mainTexture = texture;   
        }
        else
        {
            Debug.Log("Image loader -- Given Texture is["+(texture==null?"null":"not null")+"] and Given camera is ["+ (camera==null?"null":"not null") +"]");
            return;
        }
    }

    public void OnDestroy()
    {
        if (texture != null) 
        {
            Resources.UnloadAsset(texture);
        }

        // A splash asset still pending must not call back into this destroyed loader.
        if (textureAsset != null && ImageSourceTool.displayTexture.Target == (object)this)
        {
            textureAsset.FileLoaded -= ImageSourceTool.LoadTextureFromAsset;
            ImageSourceTool.displayTexture = (t) => { };
        }
    }
}

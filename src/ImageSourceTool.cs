/*
 * Builds localized asset keys of the form name+packCode+size and looks them up in
 * LocalAssetPathManager to find images already on disk. It then reads a found file into a texture.
 * LoadTextureFromAsset works as a FileLoaded handler: it unsubscribes itself from textureAsset,
 * passes the texture (or null) to displayTexture once, then resets that callback to a no-op. A
 * caller must therefore set displayTexture again before each load.
 */
using System.IO;
using UnityEngine;

public class ImageSourceTool
{
    public delegate void DisplayTextureDelegate(Texture texture);

    public static LocalAssetPathData textureAsset;

    /// <summary>
    /// Starts as a no-op, so LoadTextureFromAsset can invoke it without a null check.
    /// </summary>
    public static DisplayTextureDelegate displayTexture = (texture) => { };

    public static string GetSplashImageSource(bool highDef = false)
    {
        string imageSource;

        imageSource = "Image_Splash";
        // Only the high-definition key gets a size suffix. With pack code en, true gives
        // Image_Splash+en+2000x800 and false gives Image_Splash+en.
        imageSource += "+" + SellariaLocalization.Instance.GetCurrentLanguagePackCode() + (highDef ? "+2000x800" : string.Empty);

        return imageSource;
    }

    public static string GetBannerImageSource()
    {
        string imageSource;

        // With pack code "en", the result is "Image_CyteraBanner+en+800x480".
        imageSource = "Image_CyteraBanner";
        imageSource += "+" + SellariaLocalization.Instance.GetCurrentLanguagePackCode();
        imageSource += "+800x480";
        return imageSource;
    }

    public static string GetUpsellImageSource()
    {
        string imageSource;

        imageSource = "Image_Upsell";
        imageSource += "+" + SellariaLocalization.Instance.GetCurrentLanguagePackCode();
        imageSource += "+800x480";
        return imageSource;
    }

    public static string GetLanguagePackName()
    {

        return "LanguagePack_" + SellariaLocalization.Instance.GetCurrentLanguagePackCode();
    }

    public static LocalAssetPathData GetSplashImageAsset()
    {
        string imageSource = GetSplashImageSource(true);

        LocalAssetPathData localAssetPath = ManagerSingleton<LocalAssetPathManager>.Instance.GetLocalAssetPathInfo(imageSource);

        // A result with an empty FilePath becomes null, so callers of these three getters only
        // need to test for null.
        if (!string.IsNullOrEmpty(localAssetPath.FilePath))
        {
            return localAssetPath;
        }

        return null;
    }

    public static LocalAssetPathData GetBannerImageAsset()
    {
        string imageSource = GetBannerImageSource();

        LocalAssetPathData localAssetPath = ManagerSingleton<LocalAssetPathManager>.Instance.GetLocalAssetPathInfo(imageSource);

        if (!string.IsNullOrEmpty(localAssetPath.FilePath))
        {
            return localAssetPath;
        }

        return null;
    }

    public static LocalAssetPathData GetUpsellImageAsset()
    {
        string imageSource = GetUpsellImageSource();

        LocalAssetPathData localAssetPath = ManagerSingleton<LocalAssetPathManager>.Instance.GetLocalAssetPathInfo(imageSource);

        if (!string.IsNullOrEmpty(localAssetPath.FilePath))
        {
            return localAssetPath;
        }

        return null;
    }

    public static void LoadTextureFromAsset(string fileName, string filePath)
    {
        if (textureAsset != null)
        {
            // Removes this handler, so a later FileLoaded event cannot run a second load.
            textureAsset.FileLoaded -= LoadTextureFromAsset;
        }

        Texture texture = null;

        if (File.Exists(filePath))
        {
            // LoadImage resizes the texture to the decoded image, so the initial 4x4 size does not
            // limit the result.
            texture 	    = new Texture2D(4, 4, TextureFormat.RGB24, false);
            using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                var binary 	    = new byte[file.Length];

                file.Read(binary, 0, (int)file.Length);
                ((Texture2D)texture).LoadImage(binary);
            }
            Debug.Log("texture loaded:" + fileName);
        }
        else
        {
            Debug.Log("texture does not exist:" + filePath);
        }

        // Also called when the file is missing, with a null texture, so the receiver must handle
        // null.
        displayTexture(texture);
        displayTexture = (t) => {};
    }
}

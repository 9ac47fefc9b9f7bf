/*
 * Holds a texture that AssetsSceneManager.Unload releases and then clears.
 */
using UnityEngine;
public class BundleTextureReference : MonoBehaviour
{
    public Texture TextureRef;
}

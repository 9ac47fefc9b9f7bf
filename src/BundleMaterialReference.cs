/*
 * Holds a material and a texture that AssetsSceneManager.Unload releases and then clears.
 */
using UnityEngine;

public class BundleMaterialReference : MonoBehaviour
{
    public Material MaterialRef;
    public Texture TextureRef;
}

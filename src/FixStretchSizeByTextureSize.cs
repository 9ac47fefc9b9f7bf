/*
 * Every frame, sets the sibling UIStretch's relative size to the texture's width/height ratio at
 * height 1, so the stretched image keeps the texture's proportions. For example, a 2048x1024
 * texture gives x = 2.0.
 */
using UnityEngine;

public class FixStretchSizeByTextureSize : MonoBehaviour
{
    private UITexture _texture;
    private UIStretch _stretch;

    #region Mono behavior methods

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        _texture = gameObject.GetComponent<UITexture>();
        _stretch = gameObject.GetComponent<UIStretch>();
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        // mainTexture must be non-null. A texture height of zero would give an infinite or NaN
        // width.
        float widthHeightRatio = (float)_texture.mainTexture.width / (float)_texture.mainTexture.height;

        _stretch.relativeSize.y = 1.0f;
        _stretch.relativeSize.x = widthHeightRatio;
    }

    #endregion
}

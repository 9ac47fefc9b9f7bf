/*
 * Every frame, forces the UIStretch on the same object to a relative size of 1.85 wide by 1 high,
 * after optionally overriding its style in Awake.
 */
using UnityEngine;

public class FixStretchSizeByTagName : MonoBehaviour
{
	public UIStretch.Style SetStyle;
	
	private const float k_AndroidMaxWidthHeightRatio = 1.85f;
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

		// None keeps the style already set on the UIStretch.
		if (SetStyle != UIStretch.Style.None)
		{
			_stretch.style = SetStyle;
		}
	}

	void DefaultTextureSize ()
	{
		float widthHeightRatio = (float)Screen.width / (float)Screen.height;
        _stretch.relativeSize.y = 1.0f;
        _stretch.relativeSize.x = widthHeightRatio;
	}

	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		// Rewritten every frame, so any other change to relativeSize is overwritten by the next
		// Update.
		_stretch.relativeSize.y = 1.0f;
        _stretch.relativeSize.x = k_AndroidMaxWidthHeightRatio;
	}

	#endregion
}

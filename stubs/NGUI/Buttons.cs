// Stand-in for the NGUI widget kit (2.x names): the button components. Taps are not read here: the
// Host's `send OBJECT OnClick` delivers the click message that NGUI's UICamera would send.
using UnityEngine;

/// <summary>
/// Tints the button's widget; its default colour is the widget's colour when first asked.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
	private Color _defaultColor = Color.white;
	private bool _defaultColorRead;

	/// <summary>
	/// Colour of the button's widget when it is enabled and idle.
	/// </summary>
	public Color defaultColor
	{
		get
		{
			if (!_defaultColorRead)
			{
				UIWidget widget = GetComponentInChildren<UIWidget>();
				if (widget != null)
					_defaultColor = widget.color;
				_defaultColorRead = true;
			}
			return _defaultColor;
		}
	}
}

/// <summary>
/// A button that can be disabled: a disabled button takes no clicks (its collider is off) and is
/// tinted with <see cref="disabledColor"/>.
/// </summary>
public class UIButton : UIButtonColor
{
	private const float kColorTweenDuration = 0.15f;

	/// <summary>
	/// Tint of the disabled button.
	/// </summary>
	public Color disabledColor = Color.grey;

	private bool _isEnabled = true;

	/// <summary>
	/// Whether the button takes clicks; a change retints it.
	/// </summary>
	public bool isEnabled
	{
		get { return _isEnabled; }
		set
		{
			if (_isEnabled == value)
				return;
			_isEnabled = value;
			Collider col = collider;
			if (col != null)
				col.enabled = value;
			UpdateColor(value, false);
		}
	}

	/// <summary>
	/// Tints the button with its default or its disabled colour, at once or over a short tween.
	/// </summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		// The default colour is read first, before any tint has changed the widget.
		Color normal = defaultColor;
		Color c = shouldBeEnabled ? normal : disabledColor;
		TweenColor tc = TweenColor.Begin(gameObject, kColorTweenDuration, c);
		if (immediate)
		{
			tc.color = c;
			tc.enabled = false;
		}
	}
}

/// <summary>
/// Keyboard and gamepad navigation links of a selectable button.
/// </summary>
public class UIButtonKeys : MonoBehaviour
{
	/// <summary>
	/// Button selected after a click on this one.
	/// </summary>
	public UIButtonKeys selectOnClick;

	/// <summary>
	/// Button selected by Up.
	/// </summary>
	public UIButtonKeys selectOnUp;

	/// <summary>
	/// Button selected by Down.
	/// </summary>
	public UIButtonKeys selectOnDown;
}

/// <summary>
/// Click sound of a button; nothing is heard here, the volume is kept.
/// </summary>
public class UIButtonSound : MonoBehaviour
{
	/// <summary>
	/// Volume of the click sound.
	/// </summary>
	public float volume = 1f;
}

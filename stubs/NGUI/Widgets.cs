// Stand-in for the NGUI widget kit (2.x names): the widgets hold their values (text, colour, sprite
// name, texture, slider value) and nothing is drawn. NGUI 2.x sizes a widget by its transform's scale.
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Base of the laid-out UI elements (NGUI 3.x name; here only a serialized field type).
/// </summary>
public class UIRect : MonoBehaviour
{
}

/// <summary>
/// Base of every drawn element: it keeps its colour. Its size is its transform's local scale,
/// centred on its position.
/// </summary>
public class UIWidget : UIRect
{
	[SerializeField] private Color _color = Color.white;

	/// <summary>
	/// Colour tint of the widget.
	/// </summary>
	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	/// <summary>
	/// Rounds the position and the size to whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(Mathf.Round(scale.x), Mathf.Round(scale.y), 1f);
	}
}

/// <summary>
/// A text widget.
/// </summary>
public class UILabel : UIWidget
{
	[SerializeField] private string _text = "";

	/// <summary>
	/// Font the text is printed with.
	/// </summary>
	public UIFont font;

	/// <summary>
	/// Text shown by the label; null is kept as an empty string.
	/// </summary>
	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}
}

/// <summary>
/// A widget showing one sprite of an atlas, by name.
/// </summary>
public class UISprite : UIWidget
{
	/// <summary>
	/// Name of the sprite shown.
	/// </summary>
	public string spriteName;
}

/// <summary>
/// A widget showing a whole texture.
/// </summary>
public class UITexture : UIWidget
{
	/// <summary>
	/// Texture shown.
	/// </summary>
	public Texture mainTexture;
}

/// <summary>
/// A sprite atlas. A reference atlas can be pointed at another one through <see cref="replacement"/>:
/// every widget that uses the reference then draws from the replacement.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	[SerializeField] private Material _material;
	// Not serialized, so that a reference atlas has no replacement until one is set.
	private UIAtlas _replacement;

	/// <summary>
	/// Material holding the atlas texture; that of the replacement when there is one.
	/// </summary>
	public Material spriteMaterial
	{
		get { return _replacement != null ? _replacement.spriteMaterial : _material; }
		set
		{
			if (_replacement != null)
				_replacement.spriteMaterial = value;
			else
				_material = value;
		}
	}

	/// <summary>
	/// Atlas that this one forwards to. Setting this atlas itself clears it; a pair pointing at
	/// each other is broken so that no loop forms.
	/// </summary>
	public UIAtlas replacement
	{
		get { return _replacement; }
		set
		{
			UIAtlas rep = value == this ? null : value;
			if (rep != null && rep.replacement == this)
				rep.replacement = null;
			_replacement = rep;
		}
	}
}

/// <summary>
/// A bitmap font. No glyph data is loaded here: every character is printed half the line
/// height wide.
/// </summary>
public class UIFont : MonoBehaviour
{
	/// <summary>
	/// How emoticon symbols are printed.
	/// </summary>
	public enum SymbolStyle
	{
		None,
		Uncolored,
		Colored,
	}

	/// <summary>
	/// Line height in pixels.
	/// </summary>
	public int size = 16;

	/// <summary>
	/// Size in pixels of the printed text: the longest line's width and the height of all lines.
	/// With encoding, colour codes such as [ff0000] and [-] take no room.
	/// </summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text))
			return Vector2.zero;
		if (encoding)
			text = Regex.Replace(text, @"\[([0-9a-fA-F]{6}|-)\]", "");
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
			longest = Mathf.Max(longest, line.Length);
		return new Vector2(longest * size * 0.5f, lines.Length * size);
	}
}

/// <summary>
/// Root of a UI: with a manual height, one UI unit is one pixel of a screen that tall.
/// </summary>
public class UIRoot : MonoBehaviour
{
	/// <summary>
	/// Height of the screen in UI units.
	/// </summary>
	public int manualHeight = 720;
}

/// <summary>
/// Stretches its widget (its transform's scale) to a part of the screen each frame.
/// </summary>
public class UIStretch : MonoBehaviour
{
	/// <summary>
	/// Which sides follow the screen.
	/// </summary>
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
		BasedOnHeight,
		FillKeepingRatio,
		FitInternalKeepingRatio,
	}

	/// <summary>
	/// Which sides follow the screen.
	/// </summary>
	public Style style = Style.None;

	/// <summary>
	/// Size as a part of the screen (1 = the whole width or height).
	/// </summary>
	public Vector2 relativeSize = Vector2.one;

	private void Update()
	{
		if (style == Style.None)
			return;

		// Screen pixels in UI units of the root above, when there is one.
		float adjust = 1f;
		UIRoot root = GetComponentInParent<UIRoot>();
		if (root != null && Screen.height > 0)
			adjust = (float)root.manualHeight / Screen.height;
		float width = Screen.width * adjust;
		float height = Screen.height * adjust;

		Vector3 scale = transform.localScale;
		if (style == Style.BasedOnHeight)
		{
			scale.x = relativeSize.x * height;
			scale.y = relativeSize.y * height;
		}
		else
		{
			if (style != Style.Vertical)
				scale.x = relativeSize.x * width;
			if (style != Style.Horizontal)
				scale.y = relativeSize.y * height;
		}
		transform.localScale = scale;
	}
}

/// <summary>
/// A slider (NGUI 2.x): its value runs from 0 to 1. A change is sent to <see cref="onValueChange"/>.
/// </summary>
public class UISlider : MonoBehaviour
{
	/// <summary>
	/// Axis the slider moves along.
	/// </summary>
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	/// <summary>
	/// Called with the new value.
	/// </summary>
	public delegate void OnValueChange(float val);

	/// <summary>
	/// Axis the slider moves along.
	/// </summary>
	public Direction direction = Direction.Horizontal;

	/// <summary>
	/// Listeners of a change.
	/// </summary>
	public OnValueChange onValueChange;

	[SerializeField] private float _rawValue = 1f;

	/// <summary>
	/// Value from 0 to 1; setting a different one notifies the listeners.
	/// </summary>
	public float sliderValue
	{
		get { return _rawValue; }
		set { Set(value, false); }
	}

	private void Start()
	{
		// As NGUI does, the start value is announced once.
		Set(_rawValue, true);
	}

	private void Set(float input, bool force)
	{
		float value = Mathf.Clamp01(input);
		if (value < 0.001f)
			value = 0f;
		if (!force && value == _rawValue)
			return;
		_rawValue = value;
		if (onValueChange != null)
			onValueChange(value);
	}
}

using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Replaces "[n]" markers in the label with runs of spaces and moves sprites[n] over each gap.
/// Layout happens once, in Start.
/// </summary>
public class ImageString : MonoBehaviour
{
	// This is an array of atlas sprites kept in the order of their (debug) symbol numbers
	public List<UISprite> sprites;

	// This is our string of symbol numbers
	private List<int> _symbols;

	// This is NGUI's label object
	private UILabel _label;

	//Fix kerning for our sprites
	public int spacePadding;

	private void Start ()
	{
		_label = GetComponent<UILabel>();

		if (_label == null)
		{
			Debug.LogError("ImageString - UILabel component missing (" + gameObject.name + ")");
			return;
		}

		_symbols = new List<int>();

		// Example: "Get [2] coins [0]" yields symbols 2 then 0, and each number indexes sprites.
		MatchCollection matches = Regex.Matches(_label.text, @"\[[0-9]+\]");
		foreach (Match m in matches)
		{
			_symbols.Add(int.Parse(m.Value.Substring(1, m.Value.Length - 2)));
		}

		PlaceSprites();
	}

	private void PlaceSprites ()
	{
		float spaceWidth = StringWidth(" ");

		// Stores the widths of the string up to a corresponding sprite position
		float[] offsets = new float[_symbols.Count];

		for (int i = 0; i < _symbols.Count; i++)
		{
			// Detect a symbol at the position
			string text = _label.text;
			string search = "[" + (_symbols[i]) + "]";
			// IndexOf finds the first marker left, because earlier ones were already replaced; a
			// repeated number is therefore handled in order.
			int pos = text.IndexOf(search);
			if (pos == -1)
				continue;

			// The original string is separated into a "front" part (the part left of the symbol) and a "back" part (the part right of the symbol)
			string front = text.Substring(0, pos);
			string backOrg = text.Substring(front.Length + search.Length);
			string back = backOrg;

			// The length of our spaces to fit a sprite
			back = new string(' ', Mathf.CeilToInt((sprites[_symbols[i]].transform.localScale.x / spaceWidth)) + spacePadding) + back;

			// Set the now updated label to our label with the string holding the spaces back in it
			_label.text = front + back;

			// Store the width of the string until the sprite position
			offsets[i] = StringWidth(front);
		}

		for (int i = 0; i < _symbols.Count; i++)
		{
			Vector3 pos = transform.localPosition;

			// Move the sprite to the start of the string, then move it along by the calculated width until this position
			pos.x -= StringWidth(_label.text) / 2;
			pos.x += (offsets[i] + sprites[_symbols[i]].transform.localScale.x / 2) + spacePadding * spaceWidth / 2;

			// Set the final position
			sprites[_symbols[i]].transform.localPosition = pos;
		}
	}

	private float StringWidth (string str)
	{
		// Printed width times the label's x scale gives the width in the label's parent space.
		return _label.font.CalculatePrintedSize(str, false, UIFont.SymbolStyle.None).x * _label.transform.localScale.x;
	}
}

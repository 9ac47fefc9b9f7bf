/*
 * Turns a UISlider into an on/off switch display: each value change updates the localized label
 * key, moves the label to one side, recolors the listed labels and swaps the on and off sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class SliderOnOff : MonoBehaviour
{
	[SerializeField] private SellariaLocalize _locOnOff;
	[SerializeField] private string _keyOn;
	[SerializeField] private string _keyOff;
	[SerializeField] private UISprite _spriteOn;
	[SerializeField] private UISprite _spriteOff;
	[SerializeField] private float _offsetText;
	[SerializeField] private UISlider _slider;
	[SerializeField] private bool _invert;
	[SerializeField] private List<UILabel> _labelsChangeColor = new List<UILabel>();
	[SerializeField] private Color _colorOn = Color.black;
	[SerializeField] private Color _colorOff = Color.black;

	// Use this for initialization
	private void Awake()
	{
		DebugTools.Assert(_locOnOff != null, string.Format("_locOnOff is null on {0}", DebugTools.GetHierarchy(gameObject)));
		_slider.onValueChange += ValueChanged;
	}

	// Use this for initialization
	private void Start()
	{

	}

	private void ValueChanged(float value)
	{
		if (!_locOnOff)
		{
			return;
		}
		// Only a value of exactly 1.0 counts as on, so 0.5 shows off; the slider is read directly
		// rather than the argument.
		bool isOn = _slider.sliderValue == 1.0f;
		_locOnOff.Key = isOn ? _keyOn : _keyOff;
		float offsetOwn = _invert ? -_offsetText : _offsetText;
		Vector3 newPos = _locOnOff.transform.localPosition;
		if (_slider.direction == UISlider.Direction.Horizontal)
		{
			// With _offsetText 20 and no invert, on puts the label at 20 and off at -20; _invert
			// swaps the sides.
			newPos.x = _slider.sliderValue == 1.0f ? offsetOwn : -offsetOwn;
		}
		else
		{
			newPos.y = _slider.sliderValue == 1.0f ? offsetOwn : -offsetOwn;
		}
		_locOnOff.transform.localPosition = newPos;

		foreach (UILabel label in _labelsChangeColor)
		{
			label.color = isOn ? _colorOn : _colorOff;
		}

		_spriteOn.gameObject.SetActive(isOn);
		_spriteOff.gameObject.SetActive(!isOn);
	}
}

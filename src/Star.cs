/*
 * Shows a progression clamped to 0..1 as a slider, and swaps the slider for a filled sprite once
 * it reaches 1. SetProgression only touches objects on the first call or when the value changes,
 * and it toggles visibility only when crossing the full mark.
 */
using UnityEngine;

public class Star : MonoBehaviour 
{
	public UISlider Slider
	{
		get { return _slider; }
	}
	
	public GameObject FilledSprite
	{
		get { return _filledSprite; }
	}

	
	[SerializeField]
	private UISlider _slider;
	
	[SerializeField]
	private GameObject _filledSprite;
	
	private float _shownProgression;
	private bool _initialized;
	
	protected virtual void Awake()
	{
		Slider.sliderValue = _shownProgression;
	}

	public void SetProgression(float progression)
	{
		progression = Mathf.Clamp(progression, 0, 1);

		// The first call always applies, so the active objects match the value whatever the scene
		// started with.
		if (!_initialized || _shownProgression != progression)
		{
			if (progression < 1)
			{
				// Switches objects only when leaving the full state; partial-to-partial changes
				// just move the slider.
				if (!_initialized || _shownProgression == 1)
				{
					Slider.gameObject.SetActive(true);
					FilledSprite.SetActive(false);
				}
			}
			else
			{
				if (!_initialized || _shownProgression < 1)
				{
					Slider.gameObject.SetActive(false);
					FilledSprite.SetActive(true);
				}
			}

			_shownProgression = progression;
			Slider.sliderValue = progression;
			_initialized = true;
		}
	}
}

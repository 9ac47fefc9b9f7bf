using UnityEngine;

/// <summary>
/// The balance gauge shown while riding Archie: its needle slides between the gauge's ends as the
/// lean goes from -1 (left) to 1 (right).
/// </summary>
public class UIRideIndicator : MonoBehaviour
{
	[SerializeField] private Transform _needle = null;
	[SerializeField] private float _halfWidth = 100.0f;

	private float _value;

	public void UpdateValue(float value)
	{
		value = Mathf.Clamp(value, -1.0f, 1.0f);
		if (value == _value)
			return;

		_value = value;
		if (_needle != null)
		{
			Vector3 position = _needle.localPosition;
			position.x = _value * _halfWidth;
			_needle.localPosition = position;
		}
	}
}

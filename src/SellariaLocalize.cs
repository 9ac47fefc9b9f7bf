using System;
using UnityEngine;

/// <summary>
/// Label component: the UILabel on the same GameObject shows the localized text of Key, formatted
/// with RuntimeParams when they are set. The text is written again when Key, RuntimeParams or one
/// of its elements changes, and when the label is enabled.
/// </summary>
public class SellariaLocalize : MonoBehaviour
{
	[SerializeField] private string _key;

	/// <summary>
	/// Values for the {0}, {1}... of the localized text.
	/// </summary>
	public object[] RuntimeParams;

	private UILabel _label;
	private object[] _appliedParams;

	public string Key
	{
		get { return _key; }
		set
		{
			_key = value;
			Refresh();
		}
	}

	private void OnEnable()
	{
		Refresh();
	}

	private void Update()
	{
		if (!ParamsAreApplied())
		{
			Refresh();
		}
	}

	private bool ParamsAreApplied()
	{
		if (RuntimeParams == null || _appliedParams == null)
		{
			return RuntimeParams == _appliedParams;
		}
		if (RuntimeParams.Length != _appliedParams.Length)
		{
			return false;
		}
		for (int i = 0; i < RuntimeParams.Length; i++)
		{
			if (!Equals(RuntimeParams[i], _appliedParams[i]))
			{
				return false;
			}
		}
		return true;
	}

	private void Refresh()
	{
		if (_label == null)
		{
			_label = GetComponent<UILabel>();
		}
		if (_label == null || string.IsNullOrEmpty(_key))
		{
			return;
		}

		_appliedParams = RuntimeParams != null ? (object[])RuntimeParams.Clone() : null;
		string text = SellariaLocalization.Instance.GetValue(_key);
		if (RuntimeParams != null && RuntimeParams.Length > 0)
		{
			try
			{
				text = string.Format(text, RuntimeParams);
			}
			catch (FormatException)
			{
				Debug.LogWarning("SellariaLocalize - " + _key + " does not take " + RuntimeParams.Length + " parameters");
			}
		}
		_label.text = text;
	}

	/// <summary>
	/// Brings a label whose text was just set back to its font's pixel size, the size its text
	/// is fitted from.
	/// </summary>
	public static void AutoFitLabel(UILabel label)
	{
		if (label != null)
		{
			label.MakePixelPerfect();
		}
	}
}

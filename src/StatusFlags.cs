using System;
using System.Collections.Generic;

/// <summary>
/// A set of status flags named by an enum (the heroes' eStatusFlags): set, clear and test each one.
/// </summary>
public class StatusFlags<TEnum> where TEnum : struct
{
	private readonly HashSet<TEnum> _flags = new HashSet<TEnum>();

	public bool GetFlag(TEnum flag)
	{
		return _flags.Contains(flag);
	}

	public void SetFlag(TEnum flag)
	{
		_flags.Add(flag);
	}

	public void ClearFlag(TEnum flag)
	{
		_flags.Remove(flag);
	}

	/// <summary>
	/// Clears every flag, as a restart needs.
	/// </summary>
	public void ClearAll()
	{
		_flags.Clear();
	}
}

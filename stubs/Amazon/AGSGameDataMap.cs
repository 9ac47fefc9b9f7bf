// Stand-in for the Amazon Whispersync game data map: named values kept in memory, not set until set.
using System;
using System.Collections.Generic;

/// <summary>
/// Named synced values.
/// </summary>
public class AGSGameDataMap : IDisposable
{
	private readonly Dictionary<string, AGSSyncableString> _strings = new Dictionary<string, AGSSyncableString>();
	private readonly Dictionary<string, AGSSyncableNumber> _numbers = new Dictionary<string, AGSSyncableNumber>();

	/// <summary>
	/// The string named name (created unset on first use).
	/// </summary>
	public AGSSyncableString GetLatestString(string name)
	{
		AGSSyncableString value;
		if (!_strings.TryGetValue(name, out value))
			_strings[name] = value = new AGSSyncableString();
		return value;
	}

	/// <summary>
	/// The number named name (created unset on first use).
	/// </summary>
	public AGSSyncableNumber GetLatestNumber(string name)
	{
		AGSSyncableNumber value;
		if (!_numbers.TryGetValue(name, out value))
			_numbers[name] = value = new AGSSyncableNumber();
		return value;
	}

	/// <summary>
	/// Releases the caller's handle; the values stay.
	/// </summary>
	public void Dispose()
	{
	}
}

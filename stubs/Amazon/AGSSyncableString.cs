// Stand-in for the Amazon Whispersync latest-string value, kept in memory.

/// <summary>
/// A synced string, unset until Set.
/// </summary>
public class AGSSyncableString : AGSSyncableStringElement
{
	private bool _isSet;

	public bool IsSet()
	{
		return _isSet;
	}

	public void Set(string value)
	{
		_value = value;
		_isSet = true;
	}
}

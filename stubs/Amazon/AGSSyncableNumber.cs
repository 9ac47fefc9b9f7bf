// Stand-in for the Amazon Whispersync latest-number value, kept in memory.

/// <summary>
/// A synced number, unset until Set.
/// </summary>
public class AGSSyncableNumber : AGSSyncableNumberElement
{
	private bool _isSet;

	public bool IsSet()
	{
		return _isSet;
	}

	public void Set(double value)
	{
		_value = value;
		_isSet = true;
	}
}

// Stand-in for the Amazon Whispersync string element (a value read from the map).

/// <summary>
/// A synced string's value.
/// </summary>
public class AGSSyncableStringElement
{
	protected string _value;

	public string GetValue()
	{
		return _value;
	}
}

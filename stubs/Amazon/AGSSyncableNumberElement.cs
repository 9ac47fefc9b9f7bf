// Stand-in for the Amazon Whispersync number element (a value read from the map).

/// <summary>
/// A synced number's value.
/// </summary>
public class AGSSyncableNumberElement
{
	protected double _value;

	public double AsDouble()
	{
		return _value;
	}
}

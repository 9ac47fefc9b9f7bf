// Stand-in for the Amazon in-app purchasing plug-in's item data (the store never returns one here).

/// <summary>
/// An item's store data.
/// </summary>
public class AmazonItem
{
	public string sku;
	public string price;
}

// Stand-in for the Google billing plug-in's product data (the store never returns one here).

/// <summary>
/// A Google billing product's store data.
/// </summary>
public class GoogleSkuInfo
{
	public string productId;
	public string price;
}

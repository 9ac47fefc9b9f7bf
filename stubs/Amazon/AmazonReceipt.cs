// Stand-in for the Amazon in-app purchasing plug-in's purchase receipt.

/// <summary>
/// The receipt of a purchase.
/// </summary>
public class AmazonReceipt
{
	public string sku;

	public AmazonReceipt(string sku)
	{
		this.sku = sku;
	}
}

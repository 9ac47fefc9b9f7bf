// Stand-in for the Amazon in-app purchasing plug-in's request calls. This machine has no store: the
// answers (nothing for sale unless a test gave items, every purchase failed) reach the game on the
// next frame through AmazonIAPManager's events, as the native plug-in's callbacks would.

/// <summary>
/// Starts in-app purchasing requests; the answers arrive through AmazonIAPManager.
/// </summary>
public static class AmazonIAP
{
	/// <summary>
	/// Asks for the items' data. Fails, unless a test gave items for some of the skus.
	/// </summary>
	public static void initiateItemDataRequest(string[] items)
	{
		AmazonIAPManager.AnswerItemDataRequest(items);
	}

	/// <summary>
	/// Asks to buy the sku. Answered unpaid: the purchase fails.
	/// </summary>
	public static void initiatePurchaseRequest(string sku)
	{
		AmazonIAPManager.AnswerPurchaseRequest(sku);
	}
}

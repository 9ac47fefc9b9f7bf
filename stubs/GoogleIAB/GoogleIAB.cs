// Stand-in for the Google billing plug-in. This machine has no store: a purchase is refused
// (unpaid) and no callback reports it paid.
using UnityEngine;

/// <summary>
/// Google billing requests.
/// </summary>
public static class GoogleIAB
{
	/// <summary>
	/// Asks to buy the product: refused, nothing is paid.
	/// </summary>
	public static void purchaseProduct(string sku)
	{
		Debug.Log("GoogleIAB stand-in: purchase of " + sku + " refused (no store)");
	}
}

/// <summary>
/// Carries only the item id, with no price or currency data.
/// </summary>
class PurchaseReceipt 
{		
	// item Id that the user is updating
	public string ItemId;
}

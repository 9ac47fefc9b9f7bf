/*
 * Plain data for one store product: its id, price and currency details.
 */
using UnityEngine;

class StoreItem 
{	
	public string itemId;
	public float price;
	public string formattedPrice;
	public string currencyCode;
	public string currencySymbol;
}

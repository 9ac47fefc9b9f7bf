/*
 * Connects the Amazon in-app purchase plugin to the game through a persistent singleton with its
 * own success and failure events. Init makes sure an AmazonIAPManager object exists and subscribes
 * private handlers to its static events, and OnDestroy removes them again. Item data is requested
 * through UpdateItemsInfo, cached in _fetchedItems by the data handler, and then passed out
 * through OnGetItemsSucceeded. PurchaseItem records idToBuy, and the result handlers clear it
 * before raising OnPurchaseSucceeded or OnPurchaseFailed, so one purchase is in flight at a time.
 */
using System.Collections.Generic;
using UnityEngine;

class InAppPurchasesManager : ManagerSingleton<InAppPurchasesManager> 
{
	public delegate void OnGetItemsFailedHandler();
	public delegate void OnGetItemsSucceededHandler(Dictionary<string, StoreItem> items);
	public delegate void OnPurchaseFailedHandler(string itemId);
	public delegate void OnPurchaseSucceededHandler(PurchaseReceipt receipt);

	/// <summary>
	/// Each public event starts with an empty handler, so it has a target even before anyone
	/// subscribes.
	/// </summary>
	public event OnPurchaseSucceededHandler OnPurchaseSucceeded = delegate {};
	public event OnPurchaseFailedHandler OnPurchaseFailed = delegate {};
	public event OnGetItemsSucceededHandler OnGetItemsSucceeded = delegate {};
	public event OnGetItemsFailedHandler OnGetItemsFailed = delegate {};

	/// <summary>
	/// Id of the purchase in progress. While it is set, PurchaseItem refuses new requests.
	/// </summary>
	private string idToBuy;
	List<string> idsToConsume = new List<string>();

	/// <summary>
	/// Fetched store items keyed by id. Once it has entries, UpdateItemsInfo answers from it
	/// without a new request.
	/// </summary>
	private Dictionary<string, StoreItem> _fetchedItems = new Dictionary<string, StoreItem>();

    private HashSet<string> _entitledContent = new HashSet<string>();

    private bool _sdkAvailable = false;

    private List<string> _realMoneyStoreItemsFromMigs; // List of all real money items in the store
    private List<string> _realMoneyPermanentStoreItemsFromMigs; // List of all real money items of type permanent in the store
    private List<string> _realMoneyPermanentStoreItemsPurchased; // List of all real money items of type permanent in the store already purchased by user
    private bool restoringPurchases = false;
    private List<AmazonItem> appStoreSkus;

    /// <summary>
    /// Creates the AmazonIAPManager object only when none is found by that name, so a repeated Init
    /// does not add a second one.
    /// </summary>
    private void setupAmazonIAPMAnagerGameObject()
    {
        if (GameObject.Find("AmazonIAPManager") == null)
        {
            var go = new GameObject("AmazonIAPManager");
            go.AddComponent<AmazonIAPManager>();
        }
    }

	protected override void Init()
	{
		Debug.Log("InAppPurchasesManager:Init");
		base.Init();
		
		// Kept across scene loads so the plugin's callbacks still reach this instance.
		DontDestroyOnLoad(gameObject);

        setupAmazonIAPMAnagerGameObject();

        // This event is fired once `AmazonIAP.initiateItemDataRequest` completes.
        AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
        // This event is fired once `AmazonIAP.initiateItemDataRequest` completes.
        AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
        // This event is fired once `AmazonIAP.initiatePurchaseRequest` completes.
        AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
        // This event is fired once `AmazonIAP.initiatePurchaseRequest` completes.
        AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
        // This event is fired once `AmazonIAP.initiatePurchaseUpdatesRequest` completes.
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
        // This event is fired once `AmazonIAP.initiatePurchaseUpdatesRequest` completes.
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
        // This event is fired once `AmazonIAP.initiateUserIdRequest` completes.
        AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
        AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
    }

    /// <summary>
    /// A call made while another purchase is pending, or while ids await consumption, is logged and
    /// dropped. The log shows -1 when no id is set.
    /// </summary>
    public void PurchaseItem(string itemId)
    {
        if (idToBuy == null && idsToConsume.Count == 0)
        {
            Debug.Log("AmazonSDK Starting the buy sequence for <" + itemId + ">");
            idToBuy = itemId;
            AmazonIAP.initiatePurchaseRequest(itemId);
        }
        else
        {
            Debug.Log("AmazonSDK Refused the buy sequence for <" + itemId + "> because the sequence of <" + (idToBuy == null ? "-1" : idToBuy) + "> is in progress ");
        }
    }

    /// <summary>
    /// The plugin events are static, so the handlers must be removed, or they would keep calling
    /// into this destroyed object. The base singleton's instance is cleared so that a new one can
    /// be created.
    /// </summary>
    private void OnDestroy()
    {
        // Remove all the event handlers from the AmazonIAPManager.
        AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
        AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
        AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;

        _instance = null;
    }
	
	/// <summary>
	/// When the cache has entries, raises OnGetItemsSucceeded at once with the whole cache,
	/// whatever ids were asked for. Otherwise it asks the SDK, and the reply arrives in
	/// itemDataRequestFinishedEvent.
	/// </summary>
	public void UpdateItemsInfo(List<string> itemsId)
	{
		string test = "";
		foreach(string id in itemsId)
		{
			test += "\n"+id;
		}
		Debug.Log("AmazonSDK InAppPurchasesManager:UpdateItemsInfo:"+test);
		if(_fetchedItems.Count > 0)
		{
			if(OnGetItemsSucceeded != null)
				OnGetItemsSucceeded(_fetchedItems);
		}
		else
		{
			AmazonIAP.initiateItemDataRequest(itemsId.ToArray());
		}
	}
		
	// Helper methods
	public StoreItem GetItemInfo( string itemId )
	{
		StoreItem item;
		if(_fetchedItems.TryGetValue(itemId, out item))
		{
			return item;
		}
		// Ids that are not in the cache give null.
		return null;
	}

    #region IAPAmazonManager.cs
    private void onSdkAvailableEvent(bool isTestMode)
    {
        _sdkAvailable = true;
    }

    /// <summary>
    /// Turns each SKU into a StoreItem. The price is parsed as currency with the current culture
    /// and stays 0 if parsing fails, while formattedPrice keeps the SDK string. An entry with the
    /// same id is replaced.
    /// </summary>
    private void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> skus)
    {        
        foreach (var sku in skus)
        {
            StoreItem item = new StoreItem();
            item.itemId = sku.sku;
            float.TryParse(sku.price, System.Globalization.NumberStyles.Currency, null, out item.price);
            item.formattedPrice = sku.price;

            _fetchedItems[item.itemId] = item;
        }

        if (OnGetItemsSucceeded != null)
            OnGetItemsSucceeded(_fetchedItems);
    }

    private void itemDataRequestFailedEvent()
    {
        Debug.Log("AmazonSDK  InAppPurchasesManager:queryInventoryFailedEvent :: ");
        if (OnGetItemsFailed != null)
            OnGetItemsFailed();
    }

    /* This event is fired once we received the reply from the Amazon IAP
     * which tells us that the purchase request is complete.
     */
    private void purchaseSuccessfulEvent(AmazonReceipt receipt)
    {    
        Debug.Log("AmazonSDK IAPAmazonManager.purchaseSucceededEvent: " + receipt.sku);   

        // Clearing the pending id lets PurchaseItem accept the next request.
        if (idToBuy != null)
        {
            idToBuy = null;
        }

        PurchaseReceipt iap = new PurchaseReceipt();
        iap.ItemId = receipt.sku;
        
        // A subscriber's exception is logged here instead of escaping into the SDK callback.
        try
        {
            if (OnPurchaseSucceeded != null) 
                OnPurchaseSucceeded(iap);
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }

    }

    /// <summary>
    /// Reported as a purchase failure with the fixed id "error".
    /// </summary>
    private void purchaseUpdatesRequestFailedEvent()
    {
        Debug.Log("AmazonSDK InAppPurchasesManager:purchaseFailedEvent:");
        if (OnPurchaseFailed != null)
            OnPurchaseFailed("error");
    }

    private void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts)
    {
        Debug.Log("AmazonSDK Consume success + we have a pending buy to do");
    }

    private void onGetUserIdResponseEvent(string userId)
    {
        Debug.Log("AmazonSDK IAPAmazonManager.onGetUserIdResponseEvent: " + userId);
    }
    #endregion

    #region GoogleIABManager.cs
    void billingSupportedEvent(){}
	void billingNotSupportedEvent(string error){Debug.Log("----------------------------- ::: "+error);}
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		foreach(GoogleSkuInfo sku in skus)
		{
			StoreItem item = new StoreItem();
			item.itemId = sku.productId;
			float.TryParse(sku.price, System.Globalization.NumberStyles.Currency, null, out item.price);
			item.formattedPrice = sku.price;
			
			_fetchedItems[item.itemId] = item;
		}
		
		if(OnGetItemsSucceeded != null)
			OnGetItemsSucceeded(_fetchedItems);
	}
	
	void queryInventoryFailedEvent(string error)
	{
		Debug.Log("AmazonSDK InAppPurchasesManager:queryInventoryFailedEvent :: "+ error);
		if(OnGetItemsFailed != null)
			OnGetItemsFailed();
	}
	
	void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
	{
	}

    /// <summary>
    /// The pending id is cleared before subscribers are notified, so they can start a new purchase
    /// right away.
    /// </summary>
    void purchaseFailedEvent(string error)
	{		
		if (idToBuy != null)
        {
            idToBuy = null;
        }

        Debug.Log("AmazonSDK InAppPurchasesManager:purchaseFailedEvent:" +  error);
		if(OnPurchaseFailed != null)
			OnPurchaseFailed(error);
	}
	
	void consumePurchaseSucceededEvent(GooglePurchase purchase)
	{
		// If there is item to buy ... do so
		if (idToBuy != null)
        {
			// The id is cleared before GoogleIAB.purchaseProduct is called.
			string idTmpToBuy = idToBuy;
			idToBuy = null;
			GoogleIAB.purchaseProduct(idTmpToBuy);
		}
    }
	
	void consumePurchaseFailedEvent(string error)
	{		
		// IF fail, retry :/
		// until we get a proper error handling...
		// because of this issue, we force the purchase ... even in the worth case !!

		if (idToBuy != null)
        {
           string idTmpToBuy = idToBuy;
			idToBuy = null;
			GoogleIAB.purchaseProduct(idTmpToBuy);
		}
    }
    #endregion
}

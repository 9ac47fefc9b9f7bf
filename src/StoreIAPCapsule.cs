/*
 * Store entry for a real-money coin pack. It subscribes to the purchase manager's success and
 * failure events from Start to OnDestroy. OnBuyClicked shows a popup when guided access is on or
 * the internet is unreachable; otherwise it shows the loading indicator and starts a purchase. Any
 * result event hides the indicator, but only a receipt for this entry's store id grants coins,
 * saves, raises OnBuy and reports the payment.
 */
using UnityEngine;
using System;

public class StoreIAPCapsule : StoreGenericCapsule
{
	public Store_Data.JSONTabIAP.JSONItem Data
	{
		get { return _data; }
	}
	
	public StoreLoading StoreLoading
	{
		get { return _storeLoading; }
		set { _storeLoading = value; }
	}
	
	private Store_Data.JSONTabIAP.JSONItem _data;
	private float _price;
	private string _formattedPrice;
	private StoreLoading _storeLoading;
	
	private void Start()
	{
		ManagerSingleton<InAppPurchasesManager>.Instance.OnPurchaseSucceeded += OnPurchaseSucceeded;
		ManagerSingleton<InAppPurchasesManager>.Instance.OnPurchaseFailed += OnPurchaseFailed;
	}
	
	private void OnDestroy()
	{
		ManagerSingleton<InAppPurchasesManager>.Instance.OnPurchaseSucceeded -= OnPurchaseSucceeded;
		ManagerSingleton<InAppPurchasesManager>.Instance.OnPurchaseFailed -= OnPurchaseFailed;
	}
	
	private void OnPurchaseFailed(string id)
	{
		_storeLoading.SetVisible(false);
	}
	
	private void OnPurchaseSucceeded(PurchaseReceipt receipt)
	{
		_storeLoading.SetVisible(false);
		
		// Every capsule receives each success event, so this id check keeps other packs' purchases
		// from granting this pack's coins.
		if (receipt.ItemId == _data.StoreId)
		{
			GameData.Instance.AddCoins(_data.CoinsQuantity, true);
			GameData.Save();

			Buy();
			AnalyticsEvent.SendPaymentAction(_price, _data.StoreId);
		}
	}

    public override void SetValues(object CapsuleData, int level, StoreMenu menu)
    {
        base.SetValues(CapsuleData, level, menu);

        _data = CapsuleData as Store_Data.JSONTabIAP.JSONItem;

        UpdateInterface();
    }

    public override void UpdateInterface()
    {
        base.UpdateInterface();

        LabelTitle.text = SellariaLocalization.Instance.GetValue(_data.TitleStringKey);
        SellariaLocalize.AutoFitLabel(LabelTitle);

        LabelQuantity.text = String.Format("{0}", SellariaLocalization.Instance.GetFormattedInt(_data.CoinsQuantity));

        SpriteIcon.spriteName = _data.Icon;

		// When the manager has no item info, the previous price and formatted price stay as they
		// were.
		UpdateValuesFromInAppPurchaseManager();

		// Fallback order: the store's formatted text, then the numeric price, then the data
		// default; an empty formatted price with price 4.99 shows "$4.99".
		if (!string.IsNullOrEmpty(_formattedPrice))
		{
			LabelPrice.text = _formattedPrice;
		}
		else if (_price != 0)
		{
			LabelPrice.text = String.Format("${0}", _price);
		}
		else // error case
		{
			LabelPrice.text = String.Format("${0}", _data.DefaultPrice);
		}
    }

	public void UpdateValuesFromInAppPurchaseManager()
	{
		StoreItem iapItem = ManagerSingleton<InAppPurchasesManager>.Instance.GetItemInfo(_data.StoreId);

		if (iapItem != null)
		{
			_price = iapItem.price;
			_formattedPrice = iapItem.formattedPrice;
		}
	}

	public override void OnBuyClicked()
	{
		base.OnBuyClicked();
		
		// base.OnBuyClicked has already raised OnClick, even when a popup blocks the purchase.
		if (SellariaGuidedAccessDetector.IsGuidedAccessEnabled())
		{
			_menu.canSweep = false;
			PopupMenu.ShowPopup("Purchased failed", "In-App Purchases are not enabled on this device", onOneButtonPopupClosed);
		} 
		else if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			_menu.canSweep = false;
			PopupMenu.ShowPopup("Purchased failed", "Internet is not available", onOneButtonPopupClosed);
		}
		else
		{
			_storeLoading.SetVisible(true);
			// The indicator stays visible until a success or failure event arrives.
			ManagerSingleton<InAppPurchasesManager>.Instance.PurchaseItem(_data.StoreId);
		}
	}
}

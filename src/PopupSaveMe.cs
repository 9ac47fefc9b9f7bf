/*
 * Runs the "save me" offer: a countdown in which the player can use a second chance and, if none
 * are owned, steps to buy one with coins and then to buy a coin pack through in-app purchase.
 * ShowPopup stores the accept and decline handlers, starts the timer and opens the Timer layout;
 * button handlers switch _layoutType and call InitInterface to swap layouts, and each outcome
 * calls Accept or Decline and then closes. Update drives the countdown through UpdateInterface and
 * sends a queued coin-pack purchase once the store has returned the pack's details. Open
 * subscribes to the purchase manager's events; Close unsubscribes and drops the handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using Sellaria.UnityExtensions;

public class PopupSaveMe : UIWindow
{
    public const float TimeToRespond = 5.0f;

    private const string kPopupResourcePath = "UIWindow/PopupSaveMe";
    public UILabel LabelTimerContent;
    public UILabel LabelTimer;
    public UILabel LabelSecondChanceContent;
    public UILabel LabelSecondChanceCost;
    public UILabel LabelCoinPackContent;
    public UILabel LabelCoinQuantity;
    public UILabel LabelCoinPrice;
    public StoreLoading StoreLoading;
    public GameObject LayoutTimer;
    public GameObject LayoutBuySecondChance;
    public GameObject LayoutBuyCoinPack;
    public bool DeactivateCoinPackOption = false;

    protected static PopupSaveMe _instance = null;
    public static PopupSaveMe Instance
    { 
		get
		{
			if ( _instance == null )
			{
                // The prefab is loaded and instantiated directly; local transform values are saved
                // and restored because reparenting keeps the world pose.
                PopupSaveMe instanceObject = Resources.Load( kPopupResourcePath, typeof( PopupSaveMe ) ) as PopupSaveMe;
                _instance = Instantiate( instanceObject ) as PopupSaveMe;
                _instance.name = "PopupSaveMeSingleton";
                Vector3 localPosition = _instance.transform.localPosition;
                Quaternion localRotation = _instance.transform.localRotation;
                Vector3 localScale = _instance.transform.localScale;
                _instance.transform.parent = ManagerSingleton<UIManager>.Instance.transform;
                _instance.transform.localPosition = localPosition;
                _instance.transform.localRotation = localRotation;
                _instance.transform.localScale = localScale;
			}

			return _instance;
		}
    }

    private static bool _popupActive = false;
    public static bool PopupActive { get { return _popupActive; } }

    private SystemTimer _timer = new SystemTimer();

    private AcceptSavesMeHandler    _onAcceptSavesMe;
    private DeclineSavesMeHandler   _onDeclineSavesMe;

    /// <summary>
    /// Last whole second shown in LabelTimer, compared each frame so the label text is only rebuilt
    /// when the number changes.
    /// </summary>
    private int                 _lastTimerTextValue     = 0;

    private LayoutType          _layoutType;

    private Store_Data.JSONTabItems.JSONItem    _oneSecondChanceData    = null;
    private Store_Data.JSONTabIAP.JSONItem      _firstCoinPackData      = null;

    /// <summary>
    /// The coin-pack purchase starts only when both are true: _readyToBuy once the store has
    /// returned the pack's details, _waitingToBuy once the player has pressed buy.
    /// </summary>
    private bool                _readyToBuy             = false;
    private bool                _waitingToBuy           = false;
    private float               _coinPackPrice          = 0;

    public static bool IsValid()
    {
        return _instance != null;
    }

    public static void ShowPopup( float timeout, AcceptSavesMeHandler onAccept, DeclineSavesMeHandler onDecline )
    {
        Instance._onAcceptSavesMe   = onAccept;
        Instance._onDeclineSavesMe  = onDecline;

        Instance._timer.Start( timeout );

        Instance._layoutType        = LayoutType.Timer;

        Instance.InitInterface();
        Instance.Open();
    }

    public void InitInterface()
    {
        // Both purchase flags are reset on every layout change, so a buy request or store result
        // from an earlier layout does not carry over.
        _readyToBuy     = false;
        _waitingToBuy   = false;

        switch( _layoutType )
        {
            case LayoutType.Timer:
            {
                LabelTimerContent.text  = SellariaLocalization.Instance.GetValue("Popup_SaveMe_ContentTimer");
                // -1 marks the label as stale so the next UpdateInterface writes the current
                // second.
                _lastTimerTextValue     = -1;
            }
            break;

            case LayoutType.BuySecondChance:
            {
                LabelSecondChanceContent.text = SellariaLocalization.Instance.GetValue( "Popup_SaveMe_BuySecondChance" );
                LabelSecondChanceCost.text    = string.Format( "{0}", SellariaLocalization.Instance.GetFormattedInt( _oneSecondChanceData.CoinCost ) );
            }
            break;

            case LayoutType.BuyCoinPack:
            {
                LabelCoinPackContent.text   = SellariaLocalization.Instance.GetValue( "GotoStoreToBuyCoinPack" );
                LabelCoinQuantity.text      = string.Format( "{0}", SellariaLocalization.Instance.GetFormattedInt( _firstCoinPackData.CoinsQuantity ) );
                // The price first shows as "$" plus the default price; the request below asks the
                // store for live details, and OnGetItemsSucceeded replaces it with the store's
                // formatted price.
                LabelCoinPrice.text         = string.Format( "${0}", _firstCoinPackData.DefaultPrice );

                ManagerSingleton<InAppPurchasesManager>.Instance.UpdateItemsInfo(new List<string> { _firstCoinPackData.StoreId });
            }
            break;

            default:
                break;
        }

        // Only the layout root matching _layoutType is left active.
        LayoutTimer.SetActive( _layoutType == LayoutType.Timer );
        LayoutBuySecondChance.SetActive( _layoutType == LayoutType.BuySecondChance );
        LayoutBuyCoinPack.SetActive( _layoutType == LayoutType.BuyCoinPack );
    }

    public void UpdateInterface()
    {
        // Only the Timer layout has a countdown; in the buy layouts the timer is not checked, so
        // they stay open until the player chooses.
        switch( _layoutType )
        {
            case LayoutType.Timer:
            {
                if ( _timer.IsDone() )
                {
                    Decline();
                    Dispose( false );
                }
                else
                {
                    // Rounding up shows the second currently running, e.g. 4.3 seconds left shows
                    // 5 and exactly 4.0 shows 4.
                    int currentTimerTextValue   = Mathf.CeilToInt( _timer.GetTimeLeft() );

                    if ( currentTimerTextValue != _lastTimerTextValue )
                    {
                        _lastTimerTextValue = currentTimerTextValue;
                        LabelTimer.text     = _lastTimerTextValue.ToString();
                    }
                }
            }
            break;

            default:
                break;
        }
    }

    private void OnSaveMeClicked()
    {
        // With a second chance already owned it is accepted at once; the count is not changed
        // here.
        if( GameData.Instance.CurrentPlayerData.SecondChanceCount > 0 )
        {
            Accept();
            Dispose( false );
        }
        else
        {
            // Otherwise looks for the store item that sells exactly one second chance; the first
            // match in list order is kept for the buy layout.
            foreach( Store_Data.JSONTabItems.JSONItem item in AssetBundleJSONDataLoader<Store_Data>.Instance.TabItems.Items )
            {
                if ( item.TypeName == StoreItemCapsule.ItemType.SecondChance.ToString()
                     && 
                     item.ItemQuantity == 1 )
                {
                    _oneSecondChanceData = item;
                    break;
                }
            }

            _layoutType = LayoutType.BuySecondChance;
            InitInterface();
        }
    }

    private void OnBuySecondChanceClicked()
    {
        // BuySecondChance succeeds only if the player's coins cover the cost, in which case it
        // adds the chance, spends the coins and logs analytics.
        if ( BuySecondChance() )
        {
            Accept();
            Dispose( false );
        }
        else
        {
            _layoutType = LayoutType.BuyCoinPack;

            foreach( Store_Data.JSONTabIAP.JSONItem item in AssetBundleJSONDataLoader<Store_Data>.Instance.TabIAP.Items )
            {
                // Picks the first pack, in list order, that brings the balance up to the cost:
                // with 30 coins, a cost of 100 and packs of 50, 100 and 500 coins, 80 falls short
                // and the 100-coin pack (130) is chosen.
                if ( item.CoinsQuantity + GameData.Instance.CurrentPlayerData.Coins >= _oneSecondChanceData.CoinCost )
                {
                    _firstCoinPackData = item;
                    break;
                }
            }

            InitInterface();
        }
    }

    private void OnBuySecondChanceDeclineClicked()
    {
        Decline();
        Dispose( false );
    }

    private void OnBuyCoinPackOKClicked()
    {
        Decline();
        Dispose( false );
    }

    private void OnBuyCoinPackClicked()
    {
        // Only queues the purchase; Update sends it once the pack details have arrived.
        _waitingToBuy = true;
    }

    private void OnBuyCoinPackDeclineClicked()
    {
        Decline();
        Dispose( false );
    }

    private void Accept()
    {
        // Handlers are optional; a null handler is skipped.
        if ( Instance._onAcceptSavesMe != null )
        {
            Instance._onAcceptSavesMe();
        }
    }

    private void Decline()
    {
        if ( Instance._onDeclineSavesMe != null )
        {
            Instance._onDeclineSavesMe();
        }
    }

    private void OnGetItemsSucceeded(Dictionary<string, StoreItem> items)
    {
        StoreLoading.SetVisible(false);

        // The price and ready flag are only set if the store returned this pack's id; otherwise a
        // queued buy request is not sent.
        if ( items.ContainsKey( _firstCoinPackData.StoreId ) )
        {
            _readyToBuy             = true;
            _coinPackPrice          = items[_firstCoinPackData.StoreId].price;
            LabelCoinPrice.text     = items[_firstCoinPackData.StoreId].formattedPrice;
        }
    }

    private void OnGetItemsFailed()
    {
        StoreLoading.SetVisible(false);
    }

    private void OnPurchaseSucceeded(PurchaseReceipt receipt)
    {
        StoreLoading.SetVisible(false);

        // Receipts for other items are ignored. On a match the pack's coins are credited and
        // saved, then the same coin check as the buy button runs; if it still falls short the
        // popup stays on the coin-pack layout.
        if ( receipt.ItemId == _firstCoinPackData.StoreId )
        {
            GameData.Instance.AddCoins( _firstCoinPackData.CoinsQuantity, false );
            GameData.Save();

            AnalyticsEvent.SendPaymentAction( _coinPackPrice, _firstCoinPackData.StoreId );

            if ( BuySecondChance() )
            {
                Accept();
                Dispose( false );
            }
        }
    }

    private void OnPurchaseFailed(string itemId)
    {
        StoreLoading.SetVisible(false);
    }

    private bool BuySecondChance()
    {
        if ( GameData.Instance.CurrentPlayerData.Coins >= _oneSecondChanceData.CoinCost )
        {
            GameData.Instance.AddSecondChances( _oneSecondChanceData.ItemQuantity );
            GameData.Instance.SpendCoins( _oneSecondChanceData.CoinCost );

            AnalyticsEvent.SendInAppCurrencyAction( _oneSecondChanceData.CoinCost, "saves purchase", _oneSecondChanceData.TypeName.ToString(), 1, GameData.Instance.CurrentPlayerData.Coins, "SavesMePopup", 0 );

            return true;
        }
        else
        {
            return false;
        }
    }

    public override void Open()
    {
        base.Open();

        _popupActive = true;

        // Subscribed on every Open and removed in Close, so Open and Close must stay paired or the
        // handlers would be added twice.
        ManagerSingleton<InAppPurchasesManager>.Instance.OnPurchaseSucceeded  += OnPurchaseSucceeded;
        ManagerSingleton<InAppPurchasesManager>.Instance.OnPurchaseFailed     += OnPurchaseFailed;
        ManagerSingleton<InAppPurchasesManager>.Instance.OnGetItemsSucceeded  += OnGetItemsSucceeded;
        ManagerSingleton<InAppPurchasesManager>.Instance.OnGetItemsFailed     += OnGetItemsFailed;
    }

    public override void Close()
    {
        base.Close();

        _popupActive = false;

        _onAcceptSavesMe        = null;
        _onDeclineSavesMe       = null;

        ManagerSingleton<InAppPurchasesManager>.Instance.OnPurchaseSucceeded -= OnPurchaseSucceeded;
        ManagerSingleton<InAppPurchasesManager>.Instance.OnPurchaseFailed    -= OnPurchaseFailed;
        ManagerSingleton<InAppPurchasesManager>.Instance.OnGetItemsSucceeded -= OnGetItemsSucceeded;
        ManagerSingleton<InAppPurchasesManager>.Instance.OnGetItemsFailed    -= OnGetItemsFailed;
    }

    private void Dispose()
    {
        Dispose( false );
    }

    /// <summary>
    /// Closing does not call either handler; callers run Accept or Decline first.
    /// </summary>
    private void Dispose( bool clickResult )
    {
        Close();
    }

    protected override void Update()
    {
        base.Update();

        UpdateInterface();

        // Sends the purchase once and clears the request flag so the next frame does not send it
        // again; the loading indicator stays visible until a purchase result arrives.
        if ( _readyToBuy && _waitingToBuy )
        {
            StoreLoading.SetVisible(true);
            ManagerSingleton<InAppPurchasesManager>.Instance.PurchaseItem(_firstCoinPackData.StoreId);
            _waitingToBuy = false;
        }
    }

    public delegate void AcceptSavesMeHandler();
    public delegate void DeclineSavesMeHandler();

    private enum LayoutType
    {
        Timer,
        BuySecondChance,
        BuyCoinPack
    }
}

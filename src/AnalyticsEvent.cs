using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// All members are static. They build ELVOFENParams lists and pass them to ELVOFENAnalytics, with every
/// value sent as a string.
/// </summary>
public class AnalyticsEvent : MonoBehaviour 
{
	/// <summary>
	/// Pairs an event id with its parameter list for later sending. The list is kept by reference,
	/// so caller changes made after queuing are what gets sent.
	/// </summary>
	public class AccumulateLogEvent
	{
		private string mEventId;
		private List<ELVOFENParams> mELVOFENParamsList;
		
		public AccumulateLogEvent( string eventId, List<ELVOFENParams> elvofenParamsList )
		{
			mEventId = eventId;
			mELVOFENParamsList = elvofenParamsList;
		}
		
		public string EventId
		{
			get { return mEventId ; }
		}
		
		public List<ELVOFENParams> ELVOFENParamsList
		{
			get { return mELVOFENParamsList ; }
		}
	}
	
	/// <summary>
	/// Set to true only by SendPageViewLogEvent. CanSendFirstPlayerInfoLogEvent returns its
	/// inverse.
	/// </summary>
	public static bool isPlayerInfoLogEventSent = false;
	
	/// <summary>
	/// The starting capacity matches MaxAccumulateLogEvent, but the list can still grow past it.
	/// </summary>
	private static List<AccumulateLogEvent> EventList = new List<AccumulateLogEvent>(50);
	
	public static int MaxAccumulateLogEvent = 50;
	
    /// <summary>
    /// Gets a value indicating whether ProcessGameAction is first business. (title frame shopping needed player data)
    /// </summary>
    /// <returns><c>true</c> if this instance can send first player info log event; otherwise, <c>false</c>.</returns>
    public static bool CanSendFirstPlayerInfoLogEvent()
    {
        return !isPlayerInfoLogEventSent;
    }
	
	/// <summary>
	/// Empty body, so every message passed here is discarded.
	/// </summary>
	public static void DebugLog( string s )
	{
	}
	
    /// <summary>
    /// Sends the game action.
    /// </summary>
    /// <param name="context">Where the event occured.</param>
    /// <param name="action">What happened (throw apple, hit target, etc.)</param>
    /// <param name="type">Type of object in play. (throw object, target type)</param>
    /// <param name="message">More detail.</param>
    /// <param name="level">Which level the action occured in.</param>
    public static void SendGameAction(string context, string action, string type, string message, int level)
	{
		List<ELVOFENParams> elvofenParamsList = new List<ELVOFENParams>();
		
		elvofenParamsList.Add( new ELVOFENParams("player_id", GetPlayerID()) );
		elvofenParamsList.Add( new ELVOFENParams("context", context) );
		elvofenParamsList.Add( new ELVOFENParams("action", action) );
		elvofenParamsList.Add( new ELVOFENParams("type", type) );
		elvofenParamsList.Add( new ELVOFENParams("message", message) );
		elvofenParamsList.Add( new ELVOFENParams("level", level.ToString()) );
		
		ELVOFENAnalytics.Instance.LogEvent("game_action", elvofenParamsList);
	}
	
    /// <summary>
    /// Sends the ad action.
    /// </summary>
    /// <param name="creative">Creative number.</param>
    /// <param name="placement">Placement on ELVOFEN network (usually an ID).</param>
    /// <param name="type">Redirect, view ad, close.</param>
    /// <param name="url">URL accounted for this.</param>
    /// <param name="referralStoreVersion">Referral store version.</param>
	public static void SendAdAction(string creative, string placement, string type, string url, string referralStoreVersion)
	{
		List<ELVOFENParams> elvofenParamsList = new List<ELVOFENParams>();
		
		elvofenParamsList.Add( new ELVOFENParams("method", "ad_action") );
		elvofenParamsList.Add( new ELVOFENParams("placement", placement) );
		elvofenParamsList.Add( new ELVOFENParams("locale", SellariaLocalization.Instance.GetISO1LanguageCode()) );
		elvofenParamsList.Add( new ELVOFENParams("type", type) );
		// Keys with no value are still sent as empty strings, so the event always carries the same
		// set of keys.
		elvofenParamsList.Add( new ELVOFENParams("gross_revenue", string.Empty) );
		elvofenParamsList.Add( new ELVOFENParams("url", url) );
		elvofenParamsList.Add( new ELVOFENParams("referralstore_version", referralStoreVersion) );
		elvofenParamsList.Add( new ELVOFENParams("device_id", string.Empty ) );
		// player_id is the device unique identifier, as GetPlayerID shows.
		elvofenParamsList.Add( new ELVOFENParams("player_id", GetPlayerID()) );
		elvofenParamsList.Add( new ELVOFENParams("currency", string.Empty) );
		elvofenParamsList.Add( new ELVOFENParams("creative", creative ) );
		elvofenParamsList.Add( new ELVOFENParams("message", string.Empty) );
		elvofenParamsList.Add( new ELVOFENParams("page_URL", string.Empty) );
		elvofenParamsList.Add( new ELVOFENParams("offer", string.Empty) );

		ELVOFENAnalytics.Instance.LogEvent("ad_action", elvofenParamsList);
	}
	
    /// <summary>
    /// Sends the app end.
    /// </summary>
	public static void SendAppEnd()
	{
		ELVOFENAnalytics.Instance.LogSimpleEvent("app_end");
	}
	
    /// <summary>
    /// Sends the navigation option.
    /// </summary>
    /// <param name="button_pressed">Button pressed to navigate.</param>
    /// <param name="from_location">Location you came from (eg: Main Menu).</param>
    /// <param name="to_location">Where you've moved to (eg: Pause Menu).</param>
    /// <param name="target_url">Target URL.</param>
	public static void SendNavigationOption(string button_pressed, string from_location, string to_location, string target_url)
	{
		List<ELVOFENParams> elvofenParamsList = new List<ELVOFENParams>();
		
		elvofenParamsList.Add( new ELVOFENParams("player_id", GetPlayerID()) );
		elvofenParamsList.Add( new ELVOFENParams("button_pressed", button_pressed) );
		elvofenParamsList.Add( new ELVOFENParams("from_location", from_location) );
		elvofenParamsList.Add( new ELVOFENParams("to_location", to_location) );
		elvofenParamsList.Add( new ELVOFENParams("target_url", target_url) );
		
		ELVOFENAnalytics.Instance.LogEvent("navigation_option", elvofenParamsList);
	}
	
    /// <summary>
    /// Sends the timing action.
    /// </summary>
    /// <param name="location">Location of interest. (enter item shop, exit item shop).</param>
    /// <param name="elapsedTime">Seconds elapsed time.</param>
	public static void SendTimingAction(string location, float elapsedTime)
	{
		List<ELVOFENParams> elvofenParamsList = new List<ELVOFENParams>();
		
		elvofenParamsList.Add( new ELVOFENParams("player_id", GetPlayerID()) );
		elvofenParamsList.Add( new ELVOFENParams("location", location) );
		elvofenParamsList.Add( new ELVOFENParams("elapsed_time", elapsedTime.ToString(System.Globalization.CultureInfo.InvariantCulture)) );
		
		ELVOFENAnalytics.Instance.LogEvent("timing", elvofenParamsList);
	}
	
    /// <summary>
    /// Sends the user info.
    /// </summary>
    /// <param name="user_id">User identifier.</param>
    /// <param name="user_id_domain">User identifier domain. Domain type. Use “pub” for device ID.</param>
	public static void SendUserInfo(string user_id, string user_id_domain)
	{
		List<ELVOFENParams> elvofenParamsList = new List<ELVOFENParams>();
		
		elvofenParamsList.Add( new ELVOFENParams("method", "user_info") );
		elvofenParamsList.Add( new ELVOFENParams("player_id", GetPlayerID() ) );
		elvofenParamsList.Add( new ELVOFENParams("user_id", user_id) );
		elvofenParamsList.Add( new ELVOFENParams("user_id_domain", user_id_domain) );
		elvofenParamsList.Add( new ELVOFENParams("user_profile", string.Empty) );
		
		ELVOFENAnalytics.Instance.LogEvent("user_info", elvofenParamsList);
	}
	
    /// <summary>
    /// Sends the payment action.
    /// </summary>
    /// <param name="price">Price of item.</param>
    /// <param name="itemId">Item identifier.</param>
	public static void SendPaymentAction(float price, string itemId)
	{
		StoreItem storeItem = ManagerSingleton<InAppPurchasesManager>.Instance.GetItemInfo(itemId);
		string currencyCode = storeItem != null && storeItem.currencyCode!=null ? storeItem.currencyCode : "NULL";
		
		currencyCode = SellariaLocalization.Instance.GetCurrencyCode();
		
		List<ELVOFENParams> elvofenParamsList = new List<ELVOFENParams>();
		
		elvofenParamsList.Add( new ELVOFENParams("method", "payment_action") );
		elvofenParamsList.Add( new ELVOFENParams("locale", SellariaLocalization.Instance.GetCurrentLanguageCode() + "_" + SellariaLocalization.Instance.GetLocaleCountry()) );
		// The price is negated: 0.99 is sent as "-0.99".
		elvofenParamsList.Add( new ELVOFENParams("amount_paid", (-price).ToString(System.Globalization.CultureInfo.InvariantCulture)) );
		elvofenParamsList.Add( new ELVOFENParams("player_id", GetPlayerID() ) );
		elvofenParamsList.Add( new ELVOFENParams("currency", currencyCode  ) );
		// item is JSON text with item_count fixed at "1", for example {"item_id":"x",
		// "item_count":"1"}.
		elvofenParamsList.Add( new ELVOFENParams("item", "{\"item_id\":\"" + itemId + "\", \"item_count\":\"1\"}") );
		elvofenParamsList.Add( new ELVOFENParams("type", "Pack of coins") );
		elvofenParamsList.Add( new ELVOFENParams("subtype", "Coins") );
		
		ELVOFENAnalytics.Instance.LogEvent("payment_action", elvofenParamsList);
	}
	
    /// <summary>
    /// Sends the in app currency action.
    /// </summary>
    /// <param name="price">Price of item.</param>
    /// <param name="type">Type of item.</param>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="itemCount">Item count.</param>
    /// <param name="balance">Balance of currency.</param>
    /// <param name="context">Context (e.g. "claim non-repeatable perk reward").</param>
    /// <param name="level">Level.</param>
	public static void SendInAppCurrencyAction(int price, string type, string itemId, int itemCount, int balance, string context, int level)
	{
		List<ELVOFENParams> elvofenParamsList = new List<ELVOFENParams>();
		
		elvofenParamsList.Add( new ELVOFENParams("method", "in_app_currency_action") );
		elvofenParamsList.Add( new ELVOFENParams("player_id", GetPlayerID()) );
		// Negated, then formatted as a float: a price of 50 is sent as "-50".
		elvofenParamsList.Add( new ELVOFENParams("amount", ((float)(-price)).ToString()) );
		elvofenParamsList.Add( new ELVOFENParams("type", type) );
		elvofenParamsList.Add( new ELVOFENParams("subtype", "consumable") );
		// Unlike payment_action, item_count here comes from the itemCount argument.
		elvofenParamsList.Add( new ELVOFENParams("item", "{\"item_id\":\"" + itemId + "\", \"item_count\":\"" + itemCount + "\"}") );
		elvofenParamsList.Add( new ELVOFENParams("context", context) );
		elvofenParamsList.Add( new ELVOFENParams("balance", balance.ToString()) );
		elvofenParamsList.Add( new ELVOFENParams("level", level.ToString()) );
		elvofenParamsList.Add( new ELVOFENParams("currency", "Coins") );
		
		ELVOFENAnalytics.Instance.LogEvent("in_app_currency_action", elvofenParamsList);
	}
	
    /// <summary>
    /// Gets the device I.
    /// </summary>
    /// <returns>The device I.</returns>
	public static string GetDeviceID()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
	
    /// <summary>
    /// Gets the player identifier.
    /// </summary>
    /// <returns>The player I.</returns>
	public static string GetPlayerID()
    {
        // Returns the same value as GetDeviceID, so player id and device id are always identical.
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// Processes to send accumulate log event.
    /// </summary>
	public static void ProcessToSendAccumulateLogEvent()
	{
		DebugLog("AnalyticsEvent - ProcessToSendAccumulateLogEvent count:"+EventList.Count);
		
		foreach(AccumulateLogEvent eventInfo in EventList)
		{
			// Events are sent in queue order. Clear runs only after the whole loop, so if LogEvent
			// throws, every queued event stays queued, including ones already sent.
			ELVOFENAnalytics.Instance.LogEvent( eventInfo.EventId, eventInfo.ELVOFENParamsList);
		}
		
		EventList.Clear();
	}
	
    /// <summary>
    /// Sends the or accumulate log event for later.
    /// 
	/// Notes: We may get more than one game_start event if user
	/// 	Tries launching another game exe if one was already running
	/// 	Tries launching another instance of the exe (on PC only)
	/// 	Pressed launch again before the game came up (before one could actually process an event by just clicking play again)
	///		We get the whichdownload event on Android with filter package download
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="elvofenParamsList">Elvofen parameters list.</param>
	public static void SendOrAccumulateLogEventForLater(string eventId, List<ELVOFENParams> elvofenParamsList)
	{
		//Start Execution flow check
		bool canSend = true;
		
		//Store event
		if( EventList.Count < MaxAccumulateLogEvent || canSend )
		{
			// canSend is always true here, so every event is queued and then flushed straight
			// away, and the count check never rejects one.
			EventList.Add( new AccumulateLogEvent( eventId, elvofenParamsList ) );
		}
		else
		{
			DebugLog("SendOrAccumulateLogEventForLater - Error");
		}
		
		//End execution flow check
		if( canSend )
		{
			//Try to send it
			ProcessToSendAccumulateLogEvent();
		}
	}
	
    /// <summary>
    /// Sends the page view log event.
    /// </summary>
    /// <param name="location">Location.</param>
    /// <param name="pageUrl">Page URL.</param>
    public static void SendPageViewLogEvent(string location, string pageUrl)
    {
        List<ELVOFENParams> elvofenParamsList = new List<ELVOFENParams>();

        elvofenParamsList.Add( new ELVOFENParams("player_id", GetPlayerID()) );
        elvofenParamsList.Add( new ELVOFENParams("location", location) );
        elvofenParamsList.Add( new ELVOFENParams("page_url", pageUrl) );

        ELVOFENAnalytics.Instance.LogEvent("page_view", elvofenParamsList);
		
		// From the first page view on, CanSendFirstPlayerInfoLogEvent returns false.
		isPlayerInfoLogEventSent	= true;
    }
	
    public static void showWebPage(string title, string url)
    {
		// The page view is logged before the page is asked to open.
		SendPageViewLogEvent(title, url);
		ManagerSingleton<WebManager>.Instance.ShowWebpage(url);
    }
}

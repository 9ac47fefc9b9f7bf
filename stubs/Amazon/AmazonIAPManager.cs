// Stand-in for the Amazon in-app purchasing plug-in's callback receiver (the MonoBehaviour the
// native side messages). It delivers AmazonIAP's answers on the next frame. Billing answers
// unpaid: nothing is for sale (item data requests fail) and purchases fail. Only a test's own
// call gives it items (SimulateItems) or makes a purchase succeed (SimulatePurchaseSucceeded).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raises the in-app purchasing events on the frame after the request.
/// </summary>
public class AmazonIAPManager : MonoBehaviour
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;

	private static AmazonIAPManager s_receiver;
	private static readonly Dictionary<string, AmazonItem> s_testItems = new Dictionary<string, AmazonItem>();
	private readonly Queue<Action> _answers = new Queue<Action>();

	// Answers item data: the items a test gave for the asked skus, else the request fails.
	internal static void AnswerItemDataRequest(string[] skus)
	{
		List<string> unavailable = new List<string>();
		List<AmazonItem> items = new List<AmazonItem>();
		foreach (string sku in skus ?? new string[0])
		{
			AmazonItem item;
			if (s_testItems.TryGetValue(sku, out item))
				items.Add(item);
			else
				unavailable.Add(sku);
		}
		Answer(() =>
		{
			if (items.Count == 0)
			{
				if (itemDataRequestFailedEvent != null)
					itemDataRequestFailedEvent();
			}
			else if (itemDataRequestFinishedEvent != null)
				itemDataRequestFinishedEvent(unavailable, items);
		});
	}

	internal static void AnswerPurchaseRequest(string sku)
	{
		Answer(() =>
		{
			if (purchaseFailedEvent != null)
				purchaseFailedEvent(sku);
		});
	}

	// Without a receiver the answer is lost, as a native message to a missing GameObject is.
	private static void Answer(Action answer)
	{
		if (s_receiver != null)
			s_receiver._answers.Enqueue(answer);
	}

	/// <summary>
	/// For tests only (no start, setting or game code calls it): later item data requests for
	/// these items' skus answer them (price e.g. "$0.99") instead of failing.
	/// </summary>
	public static void SimulateItems(params AmazonItem[] items)
	{
		foreach (AmazonItem item in items)
			s_testItems[item.sku] = item;
	}

	/// <summary>
	/// For tests only: forgets the items given by SimulateItems.
	/// </summary>
	public static void ClearSimulated()
	{
		s_testItems.Clear();
	}

	/// <summary>
	/// For tests only (no start, setting or game code calls it): raises purchaseSuccessfulEvent
	/// for the sku at once, as if the store had been paid.
	/// </summary>
	public static void SimulatePurchaseSucceeded(string sku)
	{
		if (purchaseSuccessfulEvent != null)
			purchaseSuccessfulEvent(new AmazonReceipt(sku));
	}

	private void Awake()
	{
		s_receiver = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Update()
	{
		int count = _answers.Count;
		for (int i = 0; i < count; i++)
			_answers.Dequeue()();
	}
}

// Stand-in for the Amazon in-app purchasing plug-in's callback receiver (the MonoBehaviour the
// native side messages). It delivers AmazonIAP's answers on the next frame. Billing answers
// unpaid; only a test may make a purchase succeed, through SimulatePurchaseSucceeded.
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
	private readonly Queue<Action> _answers = new Queue<Action>();

	internal static void AnswerItemDataRequest(string[] skus)
	{
		List<string> unavailable = new List<string>(skus ?? new string[0]);
		Answer(() =>
		{
			if (itemDataRequestFinishedEvent != null)
				itemDataRequestFinishedEvent(unavailable, new List<AmazonItem>());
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

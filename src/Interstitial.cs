using UnityEngine;


/// <summary>
/// Subclasses assign _query in CreateAdQuery. A null _query means no ad is running and IsDone is
/// true.
/// </summary>
public abstract class Interstitial : MonoBehaviour
{
	public delegate void OnStartHandler ();
	public delegate void OnEndHandler ();

	public event OnStartHandler OnStart;
	public event OnEndHandler OnEnd;

	protected AdQuery _query;

	private OnStartHandler _onStart;
	private OnEndHandler _onEnd;
	public bool IsDone {
		 get {
			return _query == null;
		}
	}
	
	protected abstract void CreateAdQuery ();

	private void Awake ()
	{
		// Starts inactive unless a query exists, so Update polls only while an ad is up.
		if (_query == null)
		{
			gameObject.SetActive(false);
		}
	}

	private void OnDestroy ()
	{
		// Hides an ad that is still showing.
		if (_query != null)
			InternalHideAd();
	}

	private void Update ()
	{
		// End clears _query, so it runs once per ad.
		if (_query != null && _query.IsDone)
		{
			End();
		}

		// Dirty Burstly patch: Detect timeouts
		if (_query != null && _query is BurstlyAdQuery)
		{
			((BurstlyAdQuery)_query).CheckTime();
		}
	}

	private void End ()
	{
		// State is cleared before callbacks, so IsDone is already true inside them.
		_query = null;
		gameObject.SetActive(false);
		
		// Hide activity indicator just in case something happens or we forget to call
		Handheld.StopActivityIndicator();
		Handheld.SetActivityIndicatorStyle((AndroidActivityIndicatorStyle)(-1));

		// Trigger OnEnd
		if (_onEnd != null)
			_onEnd();

		if (OnEnd != null)
			OnEnd();
	}

	/// <summary>
	/// Each overload sets both stored callbacks, and one not passed is cleared rather than kept.
	/// </summary>
	public void ShowAd (OnStartHandler onStart)
	{
		_onStart = onStart;
		_onEnd = null;

		InternalShowAd();
	}

	public void ShowAd (OnEndHandler onEnd)
	{
		_onStart = null;
		_onEnd = onEnd;

		InternalShowAd();
	}

	public void ShowAd (OnStartHandler onStart, OnEndHandler onEnd)
	{
		_onStart = onStart;
		_onEnd = onEnd;

		InternalShowAd();
	}

	public void ShowAd ()
	{
		_onStart = null;
		_onEnd = null;
		
		InternalShowAd();
	}

	private void InternalShowAd ()
	{
		// Start callbacks fire before the query exists, even when no ad ends up shown.
		if (_onStart != null)
			_onStart();
		
		if (OnStart != null)
			OnStart();
		
		// Display view
		CreateAdQuery();
		// Activated before the IsDone check, so an immediately finished query still ends inactive.
		gameObject.SetActive(true);

		// Trigger end right away (no ad will be shown)
		if (_query.IsDone)
		{
			End();
		}
	}

	private void InternalHideAd ()
	{
		// Hide activity indicator just in case something happens or we forget to call
		Handheld.StopActivityIndicator();
		Handheld.SetActivityIndicatorStyle((AndroidActivityIndicatorStyle)(-1));

		// Hide ad
		_query.Hide();
	}
}

// Stand-in for the Prime31 Etcetera Android callback receiver: the GameObject "EtceteraAndroidManager"
// that the native side messages. The Host's `send EtceteraAndroidManager alertButtonClicked TEXT`
// or `send EtceteraAndroidManager alertCancelled` answers the alert.
using System;
using UnityEngine;

/// <summary>
/// Turns the native alert's answer into static events.
/// </summary>
public class EtceteraAndroidManager : MonoBehaviour
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;

	private static EtceteraAndroidManager s_receiver;

	internal static void EnsureReceiver()
	{
		if (s_receiver == null)
		{
			GameObject go = new GameObject("EtceteraAndroidManager");
			DontDestroyOnLoad(go);
			s_receiver = go.AddComponent<EtceteraAndroidManager>();
		}
	}

	/// <summary>
	/// Native callback: the alert's button (its text) was pressed.
	/// </summary>
	public void alertButtonClicked(string button)
	{
		EtceteraAndroid.IsAlertShowing = false;
		if (alertButtonClickedEvent != null)
			alertButtonClickedEvent(button);
	}

	/// <summary>
	/// Native callback: the alert was dismissed without a button.
	/// </summary>
	public void alertCancelled()
	{
		EtceteraAndroid.IsAlertShowing = false;
		if (alertCancelledEvent != null)
			alertCancelledEvent();
	}
}

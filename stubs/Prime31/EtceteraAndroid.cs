// Stand-in for the Prime31 Etcetera Android plug-in (native alert, inline web view, mail composer).
// Nothing is drawn: the calls keep the state below and log what they were asked. The alert's
// answer is a native callback: the Host delivers it with `send EtceteraAndroidManager
// alertButtonClicked TEXT` (or alertCancelled), as UnitySendMessage would.
using UnityEngine;

/// <summary>
/// Native dialogs and views of the device.
/// </summary>
public static class EtceteraAndroid
{
	/// <summary>True from showAlert until the alert is answered.</summary>
	public static bool IsAlertShowing { get; internal set; }

	/// <summary>True while the inline web view is open.</summary>
	public static bool IsWebViewOpen { get; private set; }
	public static string WebViewUrl { get; private set; }

	/// <summary>The subject of the last mail the composer was opened with.</summary>
	public static string MailSubject { get; private set; }

	/// <summary>
	/// Shows an alert with one button; its answer comes later through EtceteraAndroidManager.
	/// </summary>
	public static void showAlert(string title, string message, string buttonMsg)
	{
		IsAlertShowing = true;
		EtceteraAndroidManager.EnsureReceiver();
		Debug.Log("EtceteraAndroid stand-in: alert '" + title + "': " + message + " [" + buttonMsg + "]");
	}

	/// <summary>
	/// Opens the inline web view on url (the frame is not kept: nothing is drawn).
	/// </summary>
	public static void inlineWebViewShow(string url, int x, int y, int width, int height)
	{
		WebViewUrl = url;
		IsWebViewOpen = true;
		Debug.Log("EtceteraAndroid stand-in: web view opened on " + url);
	}

	/// <summary>
	/// Points the inline web view at url.
	/// </summary>
	public static void inlineWebViewSetUrl(string url)
	{
		WebViewUrl = url;
	}

	/// <summary>
	/// Closes the inline web view.
	/// </summary>
	public static void inlineWebViewClose()
	{
		IsWebViewOpen = false;
	}

	/// <summary>
	/// Opens the mail composer filled in; nobody sends it.
	/// </summary>
	public static void showEmailComposer(string to, string subject, string body, bool isHTML)
	{
		MailSubject = subject;
		Debug.Log("EtceteraAndroid stand-in: mail composer to " + to + ": " + subject);
	}
}

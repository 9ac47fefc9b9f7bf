/*
 * Checks network reachability and, unless silent, shows a localized native alert when the network
 * is unreachable. IsActive becomes true on each non-silent call and turns false when the alert is
 * dismissed or cancelled, or when the network proves reachable.
 */
using UnityEngine;

public class GUIHelper : MonoBehaviour
{
	private static bool _initialized;
	public static bool CheckInternetAvailability(bool silent = false)
	{
		// Handle native alert close events
		if(!silent)
		{
			// The alert handlers are subscribed only on the first non-silent call, so repeated
			// checks do not stack them.
			if(!_initialized)
			{
				EtceteraAndroidManager.alertButtonClickedEvent += (str) =>
				{
					_isActive = false;
				};
				
				EtceteraAndroidManager.alertCancelledEvent += () =>
				{
					_isActive = false;
				};
				
				_initialized = true;
			}
			
			
			_isActive = true;
			
		}
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			// A silent check that finds no network returns without showing anything and leaves
			// IsActive as it was.
			if(silent)
			{
				return false;
			}
			
			bool retValue;
			
			string title = SellariaLocalization.Instance.GetValue("Popup_NoInternetTitle", out retValue);
			string message = SellariaLocalization.Instance.GetValue("Popup_NoInternet", out retValue);
			string buttonMsg = SellariaLocalization.Instance.GetValue("Popup_ButtonOk", out retValue);
			EtceteraAndroid.showAlert(title, message,buttonMsg);
			return false;
		}
		
		_isActive = false;
		
		return true;
	}
	
	private static bool _isActive = false;
	public static bool IsActive{get{return _isActive;}}
}

/*
 * Converts a status-bar visibility string with Convert.ToBoolean and raises the static
 * OnStatusBarVisibilityChanged event, doing nothing when nobody is subscribed.
 */
using System;
using UnityEngine;

public class AndroidSettingsListener : MonoBehaviour
{
	
	public void StatusBarVisibilityChanged(string data)
	{
		if (AndroidSettingsListener.OnStatusBarVisibilityChanged != null)
		{
			AndroidSettingsListener.OnStatusBarVisibilityChanged(Convert.ToBoolean(data));
		}
	}

	public static event Action<bool> OnStatusBarVisibilityChanged;
	
}

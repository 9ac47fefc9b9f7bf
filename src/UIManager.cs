using UnityEngine;

/// <summary>
/// Root of the scene's UI: popups are parented to its transform, and the windows under it are
/// shown and hidden by GameObject name. It belongs to its scene (no DontDestroyOnLoad), so the
/// popups parented to it go with the scene.
/// </summary>
public class UIManager : ManagerSingleton<UIManager>
{
	public void ShowWindow(string windowName)
	{
		UIWindow window = FindWindow(windowName);
		if (window != null)
		{
			window.Open();
		}
	}

	public void HideWindow(string windowName)
	{
		UIWindow window = FindWindow(windowName);
		if (window != null)
		{
			window.Close();
		}
	}

	/// <summary>
	/// The window of that name among this manager's children, active or not.
	/// </summary>
	protected UIWindow FindWindow(string windowName)
	{
		foreach (UIWindow window in GetComponentsInChildren<UIWindow>(true))
		{
			if (window.gameObject.name == windowName)
			{
				return window;
			}
		}
		Debug.LogError("UIManager - no window named " + windowName + " under " + gameObject.name);
		return null;
	}
}

/*
 * Reads device rotation settings from a native Android helper object and passes status-bar
 * visibility changes on to game code. ApplySettings also runs again whenever the app resumes. It
 * reads the auto-rotate flag and the current rotation. With auto-rotate off, the screen is pinned
 * to landscape when the device sits at 90 or 270 degrees; with it on, Unity auto-rotation is
 * enabled. Start adds an AndroidSettingsListener to this GameObject, subscribes to its static
 * event and asks the native object to register its listener. Each bool that arrives is forwarded
 * to the StatusBarVisibilityChanged delegate. Both paths create the native object lazily, so
 * either may run first.
 */
using System;
using UnityEngine;

public class AndroidSettingsManager : ManagerSingleton<AndroidSettingsManager>
{
	
	/// <summary>
	/// Values run from 0 to 3 in this order, so the int from getScreenOrientation casts straight to
	/// them; for example, 1 becomes Rotation_90.
	/// </summary>
	public enum DisplayRotation
	{
		Rotation_0,
		Rotation_90,
		Rotation_180,
		Rotation_270
	}

	private AndroidJavaObject _androidSettings;

	private AndroidSettingsManager.DisplayRotation _displayRotationAtStartup;

	private bool _autoRotateOn;
	
	public AndroidSettingsManager.StatusBarVisibilityDelegate StatusBarVisibilityChanged;

	public bool StatusBarTriggeredOutsideGameplay;
	
	public bool IsAutoRotateOn
	{
		get
		{
			return this._autoRotateOn;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		UnityEngine.Object.DontDestroyOnLoad(this);
	}
	
	protected virtual void Start()
	{
		this.SetOnSystemUiVisibilityChangeListener();
	}
	
	public void ApplySettings()
	{
		if (this._androidSettings == null)
		{
			this._androidSettings = new AndroidJavaObject("com.sellaria.androidsettings.AndroidSettings", new object[0]);
		}
		this._autoRotateOn = (this._androidSettings.Call<int>("isAutoRotateOn", new object[0]) == 1);
		this._displayRotationAtStartup = (AndroidSettingsManager.DisplayRotation)this._androidSettings.Call<int>("getScreenOrientation", new object[0]);
		if (!this._autoRotateOn)
		{
			this.FixOrientation();
		}
		else
		{
			Screen.orientation = ScreenOrientation.AutoRotation;
		}
	}

	/// <summary>
	/// Rotation_0 and Rotation_180 fall through both tests and leave Screen.orientation unchanged.
	/// </summary>
	private void FixOrientation()
	{
		if (this._displayRotationAtStartup == AndroidSettingsManager.DisplayRotation.Rotation_90)
		{
			Screen.orientation = ScreenOrientation.LandscapeLeft;
		}
		else if (this._displayRotationAtStartup == AndroidSettingsManager.DisplayRotation.Rotation_270)
		{
			Screen.orientation = ScreenOrientation.LandscapeRight;
		}
	}
	
	private void SetOnSystemUiVisibilityChangeListener()
	{
		if (this._androidSettings == null)
		{
			this._androidSettings = new AndroidJavaObject("com.sellaria.androidsettings.AndroidSettings", new object[0]);
		}
		
		base.gameObject.AddComponent<AndroidSettingsListener>();
		
		AndroidSettingsListener.OnStatusBarVisibilityChanged += this.OnStatusBarVisibilityChanged;
		
		this._androidSettings.Call("setOnSystemUiVisibilityChangeListener", new object[0]);
	}

	//Callback used when Status Bar visibility changes
	private void OnStatusBarVisibilityChanged(bool visibility)
	{
		Debug.Log("Callback OnStatusBarVisibilityChanged - visibility=" + visibility);
		
		if (this.StatusBarVisibilityChanged != null)
		{
			this.StatusBarVisibilityChanged(visibility);
		}
		else
		{
			Debug.Log("Nobody is subscribed to the StatusBarVisibilityChanged event: it will not be handled");
		}
	}
	
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			return;
		}
		this.ApplySettings();
	}
	
	public delegate void StatusBarVisibilityDelegate(bool visibility);
}

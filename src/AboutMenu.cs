/*
 * Runs the About screen. Start puts the running Unity version into the localized "created with
 * Unity" text. Update sends Escape or joystick button 1 to the same back handler as the on-screen
 * button and keeps a UI selection in place. The two link handlers check connectivity before
 * opening a page through AnalyticsEvent.showWebPage.
 */
using UnityEngine;

public class AboutMenu : UIWindow
{
    public SellariaLocalize createdWithUnityText;

    /// <summary>
    /// OnBackClicked returns early while this is true, so back input is dropped while a web page or
    /// a GUIHelper popup is up.
    /// </summary>
    public bool IsBusy
    {
        get { return ManagerSingleton<WebManager>.Instance.IsActive() || GUIHelper.IsActive; }
    }

    protected override void Start()
    {
        if(createdWithUnityText != null)
        {
            // The localized text gets a one-element parameter array, and the engine version string
            // fills that slot.
            createdWithUnityText.RuntimeParams    = new object[1];
            createdWithUnityText.RuntimeParams[0] = Application.unityVersion;
        }
    }

    protected override void Update()
	{
		base.Update();

        if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
        {
            OnBackClicked();
        }

        // Keeps an object selected for keyboard or controller navigation. If Button_Back is not in
        // the scene, Find returns null and the lookup repeats next frame.
        if (UICamera.selectedObject == null)
        {
            // Setting selectedObject to Button_Back
			UICamera.selectedObject = GameObject.Find("Button_Back");
        }
	}

	public void OnBackClicked()
	{
        if (IsBusy)
        {
            return;
        }

		GameFlowManager.LoadScene("Settings", "LoadingScreen_Black");
	}

    public void OnClickCustomerSupport()
    {
        if(!GUIHelper.CheckInternetAvailability(false))
            return;

        if (Debug.isDebugBuild)
            Debug.Log("Customer Support");

        AnalyticsEvent.showWebPage("Customer Support", "http://support.example/");
    }

    public void OnClickVisitUs()
    {
        if(!GUIHelper.CheckInternetAvailability(false))
            return;

        if (Debug.isDebugBuild)
            Debug.Log("Visit Us");

        AnalyticsEvent.showWebPage("Visit Us", "http://home.example/index");
    }
}

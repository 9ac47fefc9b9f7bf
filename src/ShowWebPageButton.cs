/*
 * On click, opens the page set in the inspector through WebManager if the internet is reachable.
 * Unlike AnalyticsEvent.showWebPage, it logs no page view.
 */
using UnityEngine;

public class ShowWebPageButton : MonoBehaviour 
{
	[SerializeField]
	public string _webPage;
	[SerializeField]
	public bool _isButtonActivated = true;

	void OnClick()
	{

		if(!GUIHelper.CheckInternetAvailability(false))
			return;
		ManagerSingleton<WebManager>.Instance.ShowWebpage( _webPage );
	}
}

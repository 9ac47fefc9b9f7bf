using UnityEngine;

public class SharePopup : UIWindow
{
	private const string kPopupResourcePath = "UIWindow/ShareDialog";

	protected static SharePopup _instance;
	private static bool _isBusy = false;
	private static bool _justReturnedFromEmail = false;

	private static SellariaFacebookWrapper.ExecutionCompleteDelegate _socialCommandComplete;
	private static SellariaTwitterWrapper.TwitterDelegate _twitterCommandComplete;
	private static EnterTextPopup.PopupMenuClickDelegate _twitterSendTextCallback;
	
	private static event SharePopupClickDelegate _clickEvent;

	public bool IsBusy { get { return _isBusy || GUIHelper.IsActive; } }

	public static SharePopup Instance
	{ 
		get
		{
			if ( _instance == null )
			{
                _instance = GameObjectTools.InstanciateFromRessource<SharePopup>(kPopupResourcePath);
                _instance.name = "PopupShare";
				Vector3 localPosition       = _instance.transform.localPosition;
				Quaternion localRotation    = _instance.transform.localRotation;
				Vector3 localScale          = _instance.transform.localScale;
				_instance.transform.parent  = ManagerSingleton<UIManager>.Instance.transform;
				_instance.transform.localPosition = localPosition;
				_instance.transform.localRotation = localRotation;
				_instance.transform.localScale    = localScale;

				_socialCommandComplete = new SellariaFacebookWrapper.ExecutionCompleteDelegate( SocialCommandComplete );
				_twitterCommandComplete = new SellariaTwitterWrapper.TwitterDelegate( TwitterCommandComplete );
				_twitterSendTextCallback = new EnterTextPopup.PopupMenuClickDelegate( TwitterSendTextCallback );
			}
			
			return _instance;
		}
	}

	public static bool IsValid()
	{
		return _instance != null;
	}

	protected virtual void Init()
	{
		_isBusy = false;
	}

	public static void ShowPopup(SharePopupClickDelegate delegateEvent)
	{
		if (delegateEvent != null)
		{
			_clickEvent += delegateEvent;
		}

		Instance.Init();
		Instance.Open();		
	}

	protected override void Update()
	{
		base.Update();

		if (!IsInTransition) 
		{
			if ( Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1) )
			{
				if (!ManagerSingleton<WebManager>.Instance.IsActive())
				{
					ClickClose();
				}
			}
			
			if (_justReturnedFromEmail)
			{
				_justReturnedFromEmail = false;
			}
		}
	}
	
	private void ClickFacebook()
	{
		if (!IsBusy && !_justReturnedFromEmail && GUIHelper.CheckInternetAvailability(false))
		{
			_isBusy = true;
			
			SellariaFacebookWrapper.FB_Command_PostScore.Title	  = GameManager.GetHighScoreMessageTitle(GameManager.CurrentMinigame, GameData.Instance.CurrentRunData.TotalScore);
	        SellariaFacebookWrapper.FB_Command_PostScore.Message  = GameManager.GetHighScoreMessage(GameManager.CurrentMinigame, GameData.Instance.CurrentRunData.TotalScore, GameManager.SelectedDifficulty, string.Empty);
			
			string facebookLinkUrl = string.Empty;
            
			facebookLinkUrl = "http://store.example/app";
			
			SellariaFacebookWrapper.FB_Command_PostScore.Link	  = facebookLinkUrl;
			
			StartCoroutine( SellariaFacebookWrapper.CommandPostScore.Execute( _socialCommandComplete ) );
 		}
 	}

	private void ClickEmail() 
	{	
		if (!IsBusy && GUIHelper.CheckInternetAvailability(false))
		{
			bool validEmailUrl = false;
			string emailUrl = string.Empty;

			#if UNITY_ANDROID
			validEmailUrl = true;
			emailUrl = AssetBundleJSONDataLoader<ChaseArchieGameManager_Data>.Instance.AndroidAppUrlEmail;
            #else
            validEmailUrl = true;
            emailUrl = AssetBundleJSONDataLoader<ChaseArchieGameManager_Data>.Instance.iOSAppUrlEmail;
            #endif

			if (validEmailUrl)
			{
				EtceteraAndroid.showEmailComposer(string.Empty, GameManager.GetHighScoreMessageTitle(GameManager.CurrentMinigame, GameData.Instance.CurrentRunData.TotalScore), 
			                                      GameManager.GetHighScoreMessage(GameManager.CurrentMinigame, GameData.Instance.CurrentRunData.TotalScore, 
				                                           						  GameManager.SelectedDifficulty, emailUrl), false);
			}
			else
			{
				PopupMenu.ShowPopup("Popup_InvalidEmailTitle", "Popup_InvalidEmail");
				Dispose(false);
			}
			
			_justReturnedFromEmail = true;
		}	
	}

	private void ClickTwitter()
	{
		if (!IsBusy && !_justReturnedFromEmail && GUIHelper.CheckInternetAvailability(false))
		{
			_isBusy = true;

			string twitterLinkUrl = string.Empty;

			twitterLinkUrl = "http://store.example/app";

			if (ManagerSingleton<SellariaTwitterWrapper>.Instance.CanUseTweetSheet())
			{
				ManagerSingleton<SellariaTwitterWrapper>.Instance.PostStatusUpdate(GameManager.GetShortHighScoreMessage(GameManager.CurrentMinigame, 
				                                GameData.Instance.CurrentRunData.TotalScore, 
				                                GameManager.SelectedDifficulty, twitterLinkUrl), _twitterCommandComplete);
			}
			else
			{
				EnterTextPopup.ShowPopup("TwitterPopup_Header",
				                         GameManager.GetShortHighScoreMessage(GameManager.CurrentMinigame, 
				                                GameData.Instance.CurrentRunData.TotalScore, 
				                                GameManager.SelectedDifficulty, twitterLinkUrl), 
				                         "ButtonSend", "ButtonCancel", _twitterSendTextCallback);	
			}
		}
	}

	public static void TwitterSendTextCallback(bool isYes, string text)
	{
		if (isYes && GUIHelper.CheckInternetAvailability(false))
		{
			if (text.Length > 139)
			{
				PopupMenu.ShowPopup("TwitterPopup_Header", "TwitterMessageLengthError");
				_twitterCommandComplete(false, string.Empty);
				return;
			}
			ManagerSingleton<SellariaTwitterWrapper>.Instance.PostStatusUpdate(text, _twitterCommandComplete);
		}
		else
		{
			_isBusy = false;
		}		
	}
	
	private void ClickClose()
	{
		if (!IsBusy && !_justReturnedFromEmail)
		{
			Dispose(false);
		}
	}
	
	public override void Open()
	{	
		base.Open();
		UICamera.selectedObject = GameObject.Find("ButtonClose");
	}
	
	public override void Close()
	{
		base.Close();
		_clickEvent = null;
	}
	
	protected void Dispose()
	{
		Dispose(false);
	}
	
	protected void Dispose(bool clickResult)
	{	
		if (!IsBusy)
		{
			if (_clickEvent != null)
			{
				_clickEvent();
			}
		
			_clickEvent = null;
			Close();		
		}
	}
	
	public static void SocialCommandComplete() 
	{
		Debug.Log("SocialCommandComplete!\n");
		_isBusy = false;
	}
	
	public static void TwitterCommandComplete(bool success, string error) 
	{
		Debug.Log("TwitterCommandComplete!\n");
		_isBusy = false;
	}

	public static void CloseInvalidEmailPopupDelegate(bool isYes)
	{
	}
		
	public delegate void SharePopupClickDelegate();
}

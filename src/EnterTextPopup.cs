/*
 * Shows a lazily created, single shared popup with a localized title and message and either one OK
 * button or Yes/No buttons, and reports the choice through static callbacks. A caller uses a
 * ShowPopup overload, which adds its delegate to a static event, fills the labels through Init and
 * opens the window. A button or the back key then routes to Dispose, which invokes and clears both
 * events with the content label's text before closing. Popup state and handlers are static, so one
 * request is served at a time.
 */
using UnityEngine;

public class EnterTextPopup : UIWindow
{
	#region variables
	private const string kPopupResourcePath = "UIWindow/EnterTextPopup";

	[SerializeField]
	private UILabel			_titleLabel;
	[SerializeField]
	private UILabel			_contentLabel;

	[SerializeField]
	private GameObject		_yesButton;
	[SerializeField]
	private UILabel			_yesButtonLabel;

	[SerializeField]
	private GameObject		_noButton;
	[SerializeField]
	private UILabel			_noButtonLabel;

	[SerializeField]
	private GameObject		_okButton;
	[SerializeField]
	private UILabel			_okButtonLabel;

	protected static EnterTextPopup _instance;
	private static bool _popupActive = false;

	private static event PopupMenuClickDelegate _clickEvent;
	private static event PopupMenuOkDelegate _clickOkEvent;

	public static bool PopupActive { get { return _popupActive; } }

	public static EnterTextPopup Instance
	{ 
		get
		{
			if (_instance == null)
			{
				Debug.Log(string.Format("kPopupResourcePath {0}\n", kPopupResourcePath));
				_instance = GameObjectTools.InstanciateFromRessource<EnterTextPopup>( kPopupResourcePath );
                _instance.name = "EnterTextPopup";
				// Setting transform.parent keeps the world pose, so the prefab's local position,
				// rotation and scale are saved here and written back after reparenting under the
				// UI manager.
				Vector3 localPosition = _instance.transform.localPosition;
				Quaternion localRotation = _instance.transform.localRotation;
				Vector3 localScale = _instance.transform.localScale;
				_instance.transform.parent = ManagerSingleton<UIManager>.Instance.transform;
				_instance.transform.localPosition = localPosition;
				_instance.transform.localRotation = localRotation;
				_instance.transform.localScale = localScale;
			}

			return _instance;
		}
	}
	#endregion

	public static bool IsValid()
	{
		return _instance != null;
	}

	#region methods

	private void Init(string titleKey,  string contentKey, string yesOrOkButtonText, string noButtonTextIfApplicable, bool oneButtonMode) 
	{	
		bool isMissing;
		// Every text argument is a localization key; the missing flag is never read, so whatever
		// GetValue returns for an unknown key is shown.
		_contentLabel.text					= SellariaLocalization.Instance.GetValue( contentKey, out isMissing );
		_titleLabel.text					= SellariaLocalization.Instance.GetValue( titleKey, out isMissing );

		if ( oneButtonMode )
		{
			_yesButton.SetActive(false);
			_noButton.SetActive(false);
			_okButton.SetActive(true);
			
			_okButtonLabel.text					= SellariaLocalization.Instance.GetValue( yesOrOkButtonText, out isMissing );
			SellariaLocalize.AutoFitLabel(_okButtonLabel);
		}
		else
		{
			_yesButton.SetActive(true);
			
			_yesButtonLabel.text				= SellariaLocalization.Instance.GetValue( yesOrOkButtonText, out isMissing );
			SellariaLocalize.AutoFitLabel(_yesButtonLabel);

			_noButton.SetActive(true);
			_noButtonLabel.text					= SellariaLocalization.Instance.GetValue( noButtonTextIfApplicable, out isMissing );
			SellariaLocalize.AutoFitLabel(_noButtonLabel);
			
			_okButton.SetActive(false);
		}
	}

	protected override void Update()
	{
        base.Update();

		// Escape or joystick button 1 counts as No, but only outside open/close transitions and
		// while the web manager is inactive; in one-button mode the same path closes the popup and
		// fires the OK event.
		if (!IsInTransition) 
		{
			if ( Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1) )
            {
				if (!ManagerSingleton<WebManager>.Instance.IsActive())
				{
					ClickOnNo();
				}
            }
		}
	}

	public static void ShowPopup(string title, string content, string okButtonText, PopupMenuOkDelegate delegateEvent)
	{
		bool oneButtonMode = true;

		if (delegateEvent != null)
		{
			// Handlers are added with +=, so a second ShowPopup before the popup closes adds
			// another handler and both run on the next click.
			_clickOkEvent += delegateEvent;
		}


		Instance.Init(title, content, okButtonText, string.Empty, oneButtonMode);
		Instance.Open();
	}

	public static void ShowPopup(string title, string content, string yesButtonText, string noButtonText, PopupMenuClickDelegate delegateEvent)
	{	
		bool oneButtonMode = false;

		if (delegateEvent != null)
		{
			_clickEvent += delegateEvent;
			oneButtonMode = false;
		}


		Instance.Init(title, content, yesButtonText, noButtonText, oneButtonMode);
		Instance.Open();
	}

	private void ClickOnYes()
	{
		Dispose( true );
	}

	private void ClickOnNo()
	{
		Dispose( false );
	}

	private void ClickOnOk()
	{
		Dispose( false );
	}

	public override void Open()
	{	
		base.Open();
		_popupActive = true;
	}

	public override void Close()
	{
		base.Close();

		_popupActive = false;
		_clickEvent = null;
	}

	private void Dispose()
	{
		Dispose(false);
	}

	/// <summary>
	/// Callbacks run before Close, and each event is set to null right after it fires so its
	/// handlers are not kept for the next showing.
	/// </summary>
	private void Dispose(bool clickResult)
	{	
		if (_clickEvent != null)
		{
			_clickEvent(clickResult, _contentLabel.text);
		}

		_clickEvent = null;

		if (_clickOkEvent != null)
		{
			_clickOkEvent(_contentLabel.text);
		}
		
		_clickOkEvent = null;

		Close();
	}
	#endregion

	public delegate void PopupMenuClickDelegate(bool isYes, string text);
	public delegate void PopupMenuOkDelegate(string text);
}

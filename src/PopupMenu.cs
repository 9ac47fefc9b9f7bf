/*
 * Shows one shared message dialog built from a resource, with either a single OK button or Yes and
 * No buttons. Callers pass localization keys for title and content to ShowPopup; Init sets the
 * keys and the button mode, and Open selects the default button for keyboard or joystick use. Yes,
 * No, OK and Escape all end in Dispose, which clears the selection, runs the yes/no listeners and
 * then the OK listeners, and closes the window. The instance, the open flag and both listener
 * lists are static and shared by every caller.
 */
using UnityEngine;

public class PopupMenu : UIWindow
{
	private const string kPopupResourcePath = "UIWindow/PopupDialog";

	[SerializeField] private SellariaLocalize _titleLabel;
	[SerializeField] private SellariaLocalize _contentLabel;
	[SerializeField] private GameObject _twoButtonParent;
	[SerializeField] private GameObject _oneButtonParent;
	/// <summary>
	/// Read by Open to pick the default button, so Init must run before Open.
	/// </summary>
	private bool _oneButtonMode = false;

	protected static PopupMenu _instance;
	private static bool _popupActive = false;
	public delegate void PopupMenuClickDelegate(bool isYes);
	public delegate void PopupMenuOkDelegate( );

	private static event PopupMenuClickDelegate _clickEvent;
	private static event PopupMenuOkDelegate _clickOkEvent;

	public static bool PopupActive
	{
		get { return _popupActive; }
	}

	public static PopupMenu Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObjectTools.InstanciateFromRessource<PopupMenu>(kPopupResourcePath);
				_instance.name = "PopupMenuSingleton";

				Vector3 pos = _instance.transform.localPosition;
				Quaternion rot = _instance.transform.localRotation;
				Vector3 scale = _instance.transform.localScale;

				// A parent change keeps the world pose; the saved local values are restored to
				// keep the prefab's layout.
				_instance.transform.parent = ManagerSingleton<UIManager>.Instance.transform;
				_instance.transform.localPosition = pos;
				_instance.transform.localRotation = rot;
				_instance.transform.localScale = scale;
			}
			return _instance;
		}
	}

	public static bool IsValid()
	{
		return _instance != null;
	}

	private void Init( string title, string content, bool oneButtonMode )
	{
		// Keys are set on SellariaLocalize, which resolves the displayed text.
		_contentLabel.Key = content;
		_titleLabel.Key = title;
		_twoButtonParent.SetActive( !oneButtonMode);
		_oneButtonParent.SetActive(oneButtonMode);
		_oneButtonMode = oneButtonMode;
	}

	override protected void Update()
	{
		base.Update();
		if (!IsInTransition)
		{
			if ( Input.GetKeyUp( KeyCode.Escape ) || Input.GetKeyUp( KeyCode.JoystickButton1 ) )
			{
				// Added to make sure escape doesn't close both popup and web browser
				bool isWebOpen = ManagerSingleton<WebManager>.Instance.IsActive();
				if (!isWebOpen)
				{
					ClickOnNo();
				}
			}
		}
	}

	/// <summary>
	/// Works on this instance and always shows Yes and No.
	/// </summary>
	public void Reopen(string title, string content, PopupMenuClickDelegate delegateEvent)
	{
		bool oneButtonMode = false;
		Init(title, content, oneButtonMode);
		Open();
    }
	
	public static void ShowPopup(string title, string content)
	{
		bool oneButtonMode = true;
		Instance.Init( title, content, oneButtonMode );
		Instance.Open();
	}

	public static void ShowPopup(string title, string content, PopupMenuOkDelegate delegateEvent)
	{
		bool oneButtonMode = true;

		if ( delegateEvent != null )
		{
			_clickOkEvent += delegateEvent;
		}

		Instance.Init( title, content, oneButtonMode );
		Instance.Open();
	}

	public static void ShowPopup(string title, string content, PopupMenuClickDelegate delegateEvent)
	{
		bool oneButtonMode = true;
		

		if (delegateEvent != null)
		{
			_clickEvent += delegateEvent;
			// Yes and No appear only when a listener is given; a null delegate gives the OK-only
			// dialog.
			oneButtonMode = false;
		}

		Instance.Init(title, content, oneButtonMode);
		Instance.Open();
	}

	private void ClickOnYes()
	{
		Dispose(true);
	}

	private void ClickOnNo()
	{
		Dispose(false);
	}

	private void ClickOnOk()
	{
		// OK reports false to any yes/no listener, the same as No.
		Dispose(false);
	}

	public override void Open()
	{
		base.Open();
		_popupActive = true;

		// The selected button becomes the keyboard and joystick focus: OK in one-button mode, Yes
		// otherwise.
		if (_oneButtonMode)
		{
			UICamera.selectedObject = _oneButtonParent.transform.Find("ButtonOk").gameObject;
        }
		else
		{
			UICamera.selectedObject = _twoButtonParent.transform.Find("ButtonYes").gameObject;
		}

	}

	public override void Close()
	{
		
		base.Close();
		_popupActive = false;
		_clickEvent = null;
	}

	private void Dispose()
	{
		Dispose( false );
	}

	private void Dispose(bool clickResult)
	{
		// Cleared first so the closing dialog's button no longer holds UI focus.
		UICamera.selectedObject = null;
		if ( _clickEvent != null )
		{
			_clickEvent.Invoke(clickResult);
		}

		_clickEvent = null;

		if ( _clickOkEvent != null )
		{
			_clickOkEvent.Invoke();
        }

		_clickOkEvent = null;
		
		Close();
	}
	/// <summary>
	/// Shifts the title, content and both button groups along z by inc, e.g. z -1 with inc 0.5
	/// becomes -0.5; repeated calls add up.
	/// </summary>
	public void incrementZCoordinates(float inc) {
		Vector3 labelPos = _titleLabel.transform.localPosition;
		labelPos.z = labelPos.z + inc;
		_titleLabel.transform.localPosition = labelPos;

		labelPos = _contentLabel.transform.localPosition;
		labelPos.z = labelPos.z + inc;
		_contentLabel.transform.localPosition = labelPos;

		labelPos = _twoButtonParent.transform.localPosition;
		labelPos.z = labelPos.z + inc;
		_twoButtonParent.transform.localPosition = labelPos;

		labelPos = _oneButtonParent.transform.localPosition;
		labelPos.z = labelPos.z + inc;
		_oneButtonParent.transform.localPosition = labelPos;
    }
}

/*
 * Shows one shared message popup whose text is a localized, formatted string, closed by the back
 * key, by CloseCurrentPopup or, for the timed variant, when a countdown ends. Each close runs the
 * static no-argument click event and then clears it.
 */
using UnityEngine;

public class MessagePopup : UIWindow
{
	private const string kPopupResourcePath = "UIWindow/MessageDialog";

	[SerializeField]
	private UILabel _contentLabel;

	protected static MessagePopup _instance = null;

    private Timer _timer;
    private bool _autoClose;

	private static event MessagePopupClickDelegate _clickEvent;

	public static MessagePopup Instance
	{ 
		get
		{
			if ( _instance == null )
			{
                _instance = GameObjectTools.InstanciateFromRessource<MessagePopup>(kPopupResourcePath);
                _instance.name = "PopupMessage";
				Vector3 localPosition       = _instance.transform.localPosition;
				Quaternion localRotation    = _instance.transform.localRotation;
				Vector3 localScale          = _instance.transform.localScale;
				_instance.transform.parent  = ManagerSingleton<UIManager>.Instance.transform;
				_instance.transform.localPosition = localPosition;
				_instance.transform.localRotation = localRotation;
				_instance.transform.localScale    = localScale;

                // The popup is created inactive with its own timer, which only the timed ShowPopup
                // starts.
                _instance._timer = new Timer();

                _instance.gameObject.SetActive(false);
			}
			
			return _instance;
		}
	}

	public static bool IsValid()
	{
		return _instance != null;
	}

	protected virtual void Init(string contentKey, params object[] args)
	{
		bool isMissing;
        var messageContent = SellariaLocalization.Instance.GetValue(contentKey, out isMissing);
		// On a missing key the error is logged and the label keeps whatever text it had before.
		if (isMissing) {
			Debug.LogError(string.Format("MessagePopup - key {0} not found in {1}", contentKey, SellariaLocalization.Instance.CurrentLanguage));
			return;
		}
		// Placeholders are filled from args, for example "{0} coins" with args 5 gives "5 coins".
		_contentLabel.text = string.Format(messageContent, args);
	}

    public static void ShowPopup(string message, float timeToShow, MessagePopupClickDelegate delegateEvent)
    {
        // StartPopup goes through Instance, so _instance exists by the time the timer is started
        // here.
        StartPopup(message, delegateEvent);

        _instance._timer.Start(timeToShow);
        _instance._autoClose = true;
    }

    public static void ShowPopup(string messageKey, MessagePopupClickDelegate delegateEvent, params object[] args)
	{
        StartPopup(messageKey, delegateEvent, args);

        // Clears auto-close so a popup shown after a timed one is not closed by the old countdown.
        _instance._autoClose = false;
    }

    private static void StartPopup(string messageKey, MessagePopupClickDelegate delegateEvent, params object[] args)
    {
        if (delegateEvent != null)
        {
            _clickEvent += delegateEvent;
        }
    
        Instance.Init(messageKey, args);
        Instance.Open();
    }

    public static void CloseCurrentPopup()
    {
        // Does nothing if the popup was never created.
        if(_instance != null)
        {
            _instance.Dispose(false);
        }
    }

	protected override void Update()
	{
		base.Update();

		if (!IsInTransition) 
		{
            // The timer advances only while auto-close is on and no transition is running; when it
            // finishes the popup closes by the same path as the back key.
            if (_instance._autoClose)
            {
                _timer.Update(Time.deltaTime);

                if (_timer.IsDone())
                {
                    Dispose(false);
                }
            }

			if ( Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1) )
			{
				if (!ManagerSingleton<WebManager>.Instance.IsActive())
				{
					ClickClose();
				}
			}
		}
	}

	private void ClickClose()
	{
		Dispose(false);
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
		if (_clickEvent != null)
		{
			_clickEvent();
		}
		
		_clickEvent = null;
		Close();
	}
	
	public delegate void MessagePopupClickDelegate();  
}

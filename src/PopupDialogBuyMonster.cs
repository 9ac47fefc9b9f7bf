/*
 * Shows one shared purchase dialog for a monster character, built from its own resource on first
 * use and parented under the UI manager. ShowPopup adds the caller's listener to a static event,
 * sets the buttons and price through InitYesNo or InitOk, fills the texts in InitMore, then opens
 * the window. Dispose closes the window and then calls the listeners with true for OK or Yes and
 * false for No or Escape. The instance, the open flag and the listeners are static and shared by
 * every caller.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PopupDialogBuyMonster : UIWindow
{
	private const string kPopupResourcePath = "UIWindow/PopupDialogBuyMonster";

	public UILabel LabelTitle;
	public UILabel LabelContent;
	public UILabel LabelItemCost;
	public Transform CashTransform;

	public UIButton ButtonOk;
	public UIButton ButtonYes;
	public UIButton ButtonNo;

	protected static PopupDialogBuyMonster _instance;
	private static bool _popupActive = false;
	public delegate void PopupMenuClickDelegate(bool isYes);
	/// <summary>
	/// Listeners accumulate across ShowPopup calls until Close or Dispose sets the event to null.
	/// </summary>
	private static event PopupMenuClickDelegate _clickEvent;

	public static bool PopupActive
	{
		get { return _popupActive; }
	}

	public static PopupDialogBuyMonster Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObjectTools.InstanciateFromRessource<PopupDialogBuyMonster>(kPopupResourcePath);
				_instance.name = "PopupMenuBuyMonsterSingleton";

				Vector3 pos = _instance.transform.localPosition;
				Quaternion rot = _instance.transform.localRotation;
				Vector3 scale = _instance.transform.localScale;

				// Reparenting keeps the world pose, so the saved local values are written back to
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

	
	private void InitOk(string title, GameManager.Characters monster, string content)
	{
		ButtonOk.gameObject.SetActive(true);
		ButtonYes.gameObject.SetActive(false);
		ButtonNo.gameObject.SetActive(false);
		// OK mode shows no price, so the cash row is hidden.
		CashTransform.gameObject.SetActive(false);
		InitMore(title, monster, content);
	}

	private void InitYesNo(string title, GameManager.Characters monster, string content, string labelCost)
	{
		ButtonOk.gameObject.SetActive(false);
		ButtonYes.gameObject.SetActive(true);
		ButtonNo.gameObject.SetActive(true);
		CashTransform.gameObject.SetActive(true);
		LabelItemCost.text = labelCost;
		InitMore(title, monster, content );
	}

	private void InitMore(string title, GameManager.Characters monster, string content)
	{
		LabelTitle.text = title;
		LabelContent.text = content;
		// Only the content label is auto-fitted; the title keeps its prefab size.
		SellariaLocalize.AutoFitLabel(LabelContent);
	}

	protected override void Update()
	{
		base.Update();
		if (!IsInTransition)
		{
			// Escape or joystick button 1 acts as No, and only when no open or close transition is
			// running.
			if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.JoystickButton1))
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

	public static void ShowPopup(string title, GameManager.Characters monster, string content, string labelCost, PopupMenuClickDelegate delegateEvent)
	{
		if (delegateEvent != null)
		{
			_clickEvent += delegateEvent;
		}

		Instance.InitYesNo(title, monster, content, labelCost);
		Instance.Open();
	}

	public static void ShowPopup(string title, GameManager.Characters monster, string content, PopupMenuClickDelegate delegateEvent)
	{
		if (delegateEvent != null)
		{
			_clickEvent += delegateEvent;
		}

		Instance.InitOk(title, monster, content);
		Instance.Open();
	}

	private void ClickOnOk()
	{
		Dispose(true);
	}

	private void ClickOnYes()
	{
		Dispose(true);
	}

	private void ClickOnNo()
	{
		Dispose(false);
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
		// Clearing here drops listeners whichever path closes the window, so a later ShowPopup
		// starts with only its own.
		_clickEvent = null;
	}

	private void Dispose()
	{
		Dispose( false );
	}

	private void Dispose(bool clickResult)
	{
		// Listeners run after Close, so one that shows the dialog again keeps it open.
		PopupMenuClickDelegate clickEvent = _clickEvent;
		// Cleared before Close; the local copy still holds this answer's listeners.
		_clickEvent = null;
		
		Close();

		if (clickEvent != null)
		{
			clickEvent(clickResult);
		}
	}
}

/*
 * Shows one shared purchase dialog for a powerup, created from a resource on first use and
 * parented under the UI manager. ShowPopup registers the caller's listener on a static event, sets
 * the buttons and cost through InitYesNo or InitOk, fills the texts and icon in InitMore, and
 * opens the window. OK, Yes, No and Escape all end in Dispose, which closes the window and passes
 * true for OK or Yes and false for No. The instance, the open flag and the listeners are static,
 * so every caller shares one dialog.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PopupDialogBuy : UIWindow
{
	private const string kPopupResourcePath = "UIWindow/PopupDialogBuy";

	public UILabel LabelTitle;
	public UILabel LabelContent;
	public UILabel LabelItemCost;
	public UISprite SpriteItemIcon;
	public Transform CashTransform;

	public UIButton ButtonOk;
	public UIButton ButtonYes;
	public UIButton ButtonNo;

	protected static PopupDialogBuy _instance;
	private static bool _popupActive = false;
	public delegate void PopupMenuClickDelegate(bool isYes);
	/// <summary>
	/// Static and added to with +=, so each ShowPopup before a close adds another listener, and all
	/// of them run on the next answer.
	/// </summary>
	private static event PopupMenuClickDelegate _clickEvent;

	public static bool PopupActive
	{
		get { return _popupActive; }
	}

	public static PopupDialogBuy Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObjectTools.InstanciateFromRessource<PopupDialogBuy>(kPopupResourcePath);
				_instance.name = "PopupMenuBuySingleton";

				// Setting Transform.parent keeps the world pose, so the local position, rotation
				// and scale are saved first and restored after reparenting to keep the prefab's
				// layout under the UI manager.
				Vector3 pos = _instance.transform.localPosition;
				Quaternion rot = _instance.transform.localRotation;
				Vector3 scale = _instance.transform.localScale;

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

	
	private void InitOk(string title, PowerupType powerup, string content)
	{
		ButtonOk.gameObject.SetActive(true);
		ButtonYes.gameObject.SetActive(false);
		ButtonNo.gameObject.SetActive(false);
		CashTransform.gameObject.SetActive(false);
		InitMore(title, powerup, content);
	}

	private void InitYesNo(string title, PowerupType powerup, string content, string labelCost)
	{
		ButtonOk.gameObject.SetActive(false);
		ButtonYes.gameObject.SetActive(true);
		ButtonNo.gameObject.SetActive(true);
		// The price row appears only in yes/no mode; InitOk hides it.
		CashTransform.gameObject.SetActive(true);
		LabelItemCost.text = labelCost;
		InitMore(title, powerup, content );
	}

	private void InitMore(string title, PowerupType powerup, string content)
	{
		LabelTitle.text = title;
		LabelContent.text = content;
		SellariaLocalize.AutoFitLabel(LabelTitle);
		SellariaLocalize.AutoFitLabel(LabelContent);
		
		// Re-enabled first because the default case hides it, so an earlier popup without an icon
		// does not leave it hidden.
		SpriteItemIcon.gameObject.SetActive(true);
		switch( powerup)
		{
			case PowerupType.Magnet: SpriteItemIcon.spriteName = "TallyBox_Magnet"; break;
			case PowerupType.Invulnerability:SpriteItemIcon.spriteName = "TallyBox_Invulnerability"; break;
			case PowerupType.BigCoin:SpriteItemIcon.spriteName = "Icon_Big_Coin"; break;
			case PowerupType.TimeBonus:SpriteItemIcon.spriteName = "TallyBox_Time"; break;
			case PowerupType.CoinMultiplier:SpriteItemIcon.spriteName = "TallyBox_2X"; break;
			case PowerupType.SpeedBoost:SpriteItemIcon.spriteName = "TallyBox_Speed"; break;
			default:SpriteItemIcon.gameObject.SetActive(false); break;
		}
	}

	protected override void Update()
	{
		base.Update();
		if (!IsInTransition)
		{
			// Escape or joystick button 1 answers No, but only outside open and close transitions.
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

	public static void ShowPopup(string title, PowerupType powerup, string content, string labelCost, PopupMenuClickDelegate delegateEvent)
	{
		if (delegateEvent != null)
		{
			_clickEvent += delegateEvent;
		}

		// Instance builds the dialog on first use, so ShowPopup needs no prior setup.
		Instance.InitYesNo(title, powerup, content, labelCost);
		Instance.Open();
	}

	public static void ShowPopup(string title, PowerupType powerup, string content, PopupMenuClickDelegate delegateEvent)
	{
		if (delegateEvent != null)
		{
			_clickEvent += delegateEvent;
		}

		Instance.InitOk(title, powerup, content);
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
		// Cleared before Close so the local copy is the only holder of the listeners that answer
		// this click.
		_clickEvent = null;
		
		Close();

		if (clickEvent != null)
		{
			clickEvent(clickResult);
		}
	}
}

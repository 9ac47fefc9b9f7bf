/*
 * Base for store entries. It keeps the owning menu from SetValues, raises OnClick when buy is
 * pressed and OnBuy from Buy, and turns menu sweeping back on when a one-button popup closes.
 */
using UnityEngine;


public class StoreCapsule : MonoBehaviour {
	
	public StoreMenu.TabType TabType{
		get { return _tabType; }
		set { _tabType = value; }
	}
	
	public event OnClickHandler OnClick;	
	public event OnBuyHandler OnBuy;
	
	StoreMenu.TabType 	_tabType;
	
	protected StoreMenu _menu;
	
	public virtual void SetValues(object CapsuleData, int level, StoreMenu menu)
	{
		_menu = menu;
	}
	
	public delegate void OnClickHandler(StoreCapsule storeCapsule);
	public delegate void OnBuyHandler(StoreCapsule storeCapsule);

	
	public virtual void UpdateInterface(){}
	
	public virtual void OnBuyClicked(){
		if(OnClick != null) OnClick(this);
	}
	
	protected void Buy(){
		if(OnBuy != null) OnBuy(this);
	}
	
	
	/// <summary>
	/// Subclasses turn canSweep off before showing a popup that uses this callback.
	/// </summary>
	public void onOneButtonPopupClosed(){
		_menu.canSweep = true;
	}
	
}

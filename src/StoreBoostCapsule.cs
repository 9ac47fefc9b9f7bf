/*
 * Store entry for one level of a boost. SetValues stores the item data and level, parses the boost
 * type from the data's type name, and then calls UpdateInterface. UpdateInterface derives a lock
 * state from player data, shows the matching state object, fills the labels and clears this
 * level's new mark. OnBuyClicked acts only in the coins-locked state: it charges the level's
 * price, or it shows a not-enough-coins popup that blocks menu sweeping until the popup is closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreBoostCapsule : StoreCapsule {
	
	// Objects states handling
	public GameObject LockedPlayerLevelObject;
	public GameObject LockedItemLevelObject;
	public GameObject LockedCoinsObject;
	public GameObject UnlockedObject;

	// New banner
	public GameObject NewBannerObject;	

	// Objects interface
	public SellariaLocalize  LabelUnlockLevel;
	public UILabel  	 LabelUnlockBoost;
	public UILabel		 LabelTitle;
	public SellariaLocalize  LabelDescription;
	public UILabel		 LabelPrice;
	
	// Boost type
	public PowerupType BoostType{
		get { return _boostType; }
	}
	
	// The boost state
	public enum LockStateType {
		LockedPlayerLevel,
		LockedItemLevel,
		LockedByCoins,
		Unlocked
	}
	public LockStateType LockState{
		set { _lockState = value; }
		get { return _lockState; }
	}

	// Icon
	public UISprite SpriteIcon;
	
	// Private
	PowerupType						_boostType;
	LockStateType					_lockState;
	int								_level;
	Store_Data.JSONTabBoost.JSONItem	_data;
	
	public override void SetValues(object capsuleData, int level, StoreMenu menu)
	{
		base.SetValues(capsuleData, level, menu);

		_data = capsuleData as Store_Data.JSONTabBoost.JSONItem;
		_level = level;
		// Enum.Parse throws when TypeName names no PowerupType member; this call sits outside
		// UpdateInterface's try.
		_boostType = (PowerupType)System.Enum.Parse(typeof(PowerupType),_data.TypeName);
		UpdateInterface();
	}	

	public override void UpdateInterface(){
		try{
		
			// States are checked in order. For example, with _level 3 and the player level
			// allowing boost level 5: an unlock level of 1 gives LockedItemLevel (1 < 2), 2 gives
			// LockedByCoins, and 3 or more gives Unlocked. Only the level right after the owned
			// one can be bought.
			int playerBoostUnlockLevel         = GameData.Instance.CurrentPlayerData.BoostUnlockLevel[(int)_boostType];
			int playerBoostLevelForPlayerLevel = ManagerSingleton<GameManager>.Instance.GetPowerupLevelForPlayerLevel(_boostType, GameData.Instance.PlayerLevel);

			// Change the current state
			if(playerBoostLevelForPlayerLevel < _level)
				_lockState = LockStateType.LockedPlayerLevel;
			else if(playerBoostUnlockLevel < _level-1)
				_lockState = LockStateType.LockedItemLevel;
			else if(playerBoostUnlockLevel < _level)
				_lockState = LockStateType.LockedByCoins;
			else _lockState = LockStateType.Unlocked;
			
			// Show the state corresponding objects
			LockedPlayerLevelObject.SetActive(false);
			LockedItemLevelObject.SetActive(false);
			LockedCoinsObject.SetActive(false);
			UnlockedObject.SetActive(false);
			
			// All four state objects were switched off just above, so only the current state's
			// object ends up active.
			switch(_lockState){
			case LockStateType.LockedPlayerLevel:
				LockedPlayerLevelObject.SetActive(true);
				break;
			case LockStateType.LockedItemLevel:
				LockedItemLevelObject.SetActive(true);
				break;
			case LockStateType.LockedByCoins:
				LockedCoinsObject.SetActive(true);
				break;
			case LockStateType.Unlocked:
				UnlockedObject.SetActive(true);
				break;
			}
			
			// New banner
			string newBoostLevel = ((int)_boostType)+"_"+_level;
			// Key joins the boost type number and the level, for example "2_3". It is removed from
			// the list further down in this method, so the banner shows until the next
			// UpdateInterface.
			NewBannerObject.SetActive(GameData.Instance.CurrentPlayerData.NewUnlockedBoostLevel.Contains(newBoostLevel));
			
			// Texts
			LabelUnlockLevel.RuntimeParams = new object[]{ManagerSingleton<GameManager>.Instance.GetPowerupUnlockLevel(_boostType, _level)+1};
			// The parameter is the unlock level plus one, and it is set before Key.
			LabelUnlockLevel.Key = "BoostCapsuleUnlockedAt";
			
			LabelUnlockBoost.text = SellariaLocalization.Instance.GetValue("BoostCapsuleUnlock")+SellariaLocalization.Instance.GetValue(_data.Levels[_level].TitleKey)+" "+_level.ToString();
			SellariaLocalize.AutoFitLabel(LabelUnlockBoost);
			
			// The title shows _level + 1, while the unlock label above shows _level itself.
			LabelTitle.text = SellariaLocalization.Instance.GetValue(_data.Levels[_level].TitleKey)+" "+((_level+1).ToString());
			SellariaLocalize.AutoFitLabel(LabelTitle);
			
			
			LabelDescription.Key = _data.Levels[_level].DescriptionKey;
			
			// A price shows only when the level can be bought with coins; every other state shows
			// the maxed text.
			if(_lockState == LockStateType.LockedByCoins)
				LabelPrice.text = SellariaLocalization.Instance.GetFormattedInt(_data.Levels[_level].Price);
			else LabelPrice.text = SellariaLocalization.Instance.GetValue("IAP_AllreadyMaxed");
			
			SellariaLocalize.AutoFitLabel(LabelPrice);
			
			// The boost has been seen
			GameData.Instance.CurrentPlayerData.NewUnlockedBoostLevel.Remove(newBoostLevel);
			
			SpriteIcon.spriteName = _data.Icon;
			SpriteIcon.MakePixelPerfect();
						
		}catch(System.Exception e){
			// Any exception, such as a missing level in _data.Levels, is logged, and the steps
			// after it are skipped.
			Debug.Log(GetType().ToString()+" error :"+e.Message);
		}
	}

	public override void OnBuyClicked(){
		if(_lockState != LockStateType.LockedByCoins){
			return;
		}
		
		// Raises OnClick before the coin check, so listeners hear the click even when coins fall
		// short.
		base.OnBuyClicked();
		int price = _data.Levels[_level].Price;
		if(GameData.Instance.CurrentPlayerData.Coins >= price){
			// Raises the item level before spending coins, then raises OnBuy and reports the
			// purchase with the remaining coin balance.
			GameData.Instance.IncreaseBoostItemLevel(_boostType, _level);
			GameData.Instance.SpendCoins(price);
			Buy();
			AnalyticsEvent.SendInAppCurrencyAction(price,"boost purchase",_boostType.ToString(),1,GameData.Instance.CurrentPlayerData.Coins,"Store",_level);
		}
		else{ 
			// Sweeping stays off until the popup calls onOneButtonPopupClosed.
			_menu.canSweep = false;
			PopupMenu.ShowPopup("StoreNoEnoughCoinTitle","StoreNoEnoughCoinDescription", onOneButtonPopupClosed);
		}
		
	}
}
